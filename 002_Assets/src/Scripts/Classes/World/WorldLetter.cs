/*
 * Keeps a letter object anchored to the pose it had at Start. Start records world position, world
 * rotation and local scale, and sets the renderer's _TexBlend and _Fader to 1. While isLerpingIn
 * is false, Update pulls all three back toward that pose every frame.
 */
using UnityEngine.Scripting;
using UnityEngine;
using System.Runtime.CompilerServices;
using System;
using System.Net.NetworkInformation;
using UnityEngine.EventSystems;
using UnityEngine.XR;
using Valve.VR.InteractionSystem;
using Valve.VR;
using System.Diagnostics;
using Debug = UnityEngine.Debug;
using Toggle = UnityEngine.UI.Toggle;
using Random = System.Random;
using Transform = UnityEngine.Transform;
using UnityEngine.SceneManagement;

public class WorldLetter : MonoBehaviour
{
    public GameManager myGameManager;
    public bool hasBeenCollected;
    public string storedLetter;
    public Vector3 startPos;
    public Vector3 startRot;
    public Vector3 startScale;
    public bool isLerpingIn;
    public Renderer myRend;
    public CryptmasterScript myCryptScript;

    public bool hasProcessedScript;

    public bool hasBeenRaycasted;

    // Start is called before the first frame update
    void Start()
    {
        myGameManager = GameObject.Find("GAME_MANAGER").GetComponent<GameManager>();
        startPos = transform.position;
        startRot = transform.rotation.eulerAngles;
        startScale = transform.localScale;
        if (myRend != null)
        {
            myRend.material.SetFloat("_TexBlend", 1);
            myRend.material.SetFloat("_Fader", 1);
        }
    }

    // Update is called once per frame
    void Update()
    {
        if (isLerpingIn == false)
        {
            // A rate of deltaTime×44 closes about 73% of the gap per frame at 60 fps and snaps
            // fully once a frame exceeds 1/44 s, so any displacement is undone within a few
            // frames.
            transform.position = Vector3.Lerp(transform.position, startPos, Time.deltaTime * 44);
            transform.rotation = Quaternion.Lerp(transform.rotation, Quaternion.Euler(startRot), Time.deltaTime * 44);
            transform.localScale = Vector3.Lerp(transform.localScale, startScale, Time.deltaTime * 44);
        }
    }
}
