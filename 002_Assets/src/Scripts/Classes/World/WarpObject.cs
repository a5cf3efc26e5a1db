/*
 * Animates a warp marker in three ways. A bone wanders toward random rotations, a material glow
 * eases on or off with isActive, and the scale grows to upscaler or shrinks almost to nothing with
 * isGrowing. Start can look up the game manager, take the map piece from myMapWall and apply the
 * centre texture. It then schedules SlowLoop every half second to pick a new rotation target,
 * which Update chases each frame.
 */
using System.Collections.Generic;
using UnityEngine.Scripting;
using UnityEngine;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System;
using System.Net.NetworkInformation;
using UnityEngine.EventSystems;
using UnityEngine.XR;
using Valve.VR.InteractionSystem;
using Valve.VR;

public class WarpObject : MonoBehaviour
{
    public OverworldNode myOverworldNode;
    public Renderer myRend;
    public Texture2D myWarpCenterTex;
    public GameManager myGameManager;
    public MapPiece myMapPiece;
    public MapWall myMapWall;
    public AudioSource myAudioSource;
    public int spawnDir;
    public GameObject warpBone;
    public Vector3 warpRotTarg;
    public Vector3 baseRot;
    public float glowTarg;
    public bool isActive;
    public Animator myAnimator;
    public Vector3 upscaler = new Vector3(2, 2, 1);
    public bool isGrowing;
    public CoverDoor myCoverDoor;
    public bool isActualWarp;

    public bool doesAutoProcess;
    public string myAutoOverworldNode;

    public List<ParticleSystem> allParticles = new List<ParticleSystem>();

    void Start()
    {
        if (doesAutoProcess == true)
        {
            // With doesAutoProcess set, myMapWall must already be assigned, because its map piece
            // is read right after the lookup.
            myGameManager = GameObject.Find("GAME_MANAGER").GetComponent<GameManager>();
            if (myGameManager != null)
            {
                myMapPiece = myMapWall.myMapPiece;
                Process();
            }
        }

        InvokeRepeating("SlowLoop", .5f, .5f);
    }
    void SlowLoop()
    {
        float randomAmount = 25;
        warpRotTarg = new Vector3(UnityEngine.Random.Range(-randomAmount, randomAmount), UnityEngine.Random.Range(-randomAmount, randomAmount), UnityEngine.Random.Range(-randomAmount, randomAmount));
    }

    void Update()
    {
        warpBone.transform.localRotation = Quaternion.Lerp(warpBone.transform.localRotation, Quaternion.Euler(warpRotTarg + baseRot), Time.deltaTime * .1f);
        myRend.material.SetFloat("_glow", glowTarg);
        if (isActive == true)
        {
            glowTarg = Mathf.Lerp(glowTarg, 1, Time.deltaTime * 11);
        }
        else
        {
            glowTarg = Mathf.Lerp(glowTarg, 0, Time.deltaTime * 11);
        }
        
        if (isGrowing == true)
        {
            transform.localScale = Vector3.Lerp(transform.localScale, upscaler, Time.deltaTime * 34);
        }
        else
        {
            // Lerp clamps its factor at 1, so once a frame takes longer than 1/34 s the scale
            // snaps straight to its target. The shrink target is 0.0001 of upscaler, so the scale
            // never reaches zero.
            transform.localScale = Vector3.Lerp(transform.localScale, upscaler * .0001f, Time.deltaTime * 34);
        }
    }

    public void Process()
    {
        if (myWarpCenterTex != null)
        {
            myRend.material.SetTexture("_diffuse", myWarpCenterTex);
        }
    }

}
