/*
 * Controls a world container that can be opened, toppled, closed or reset. Process places it on
 * one of its map piece's four item nodes. The first call, with _isLooping false, records the
 * mesh's local transform, and later calls with true restore it. Opened plays the "Opened"
 * animation once and swaps the hide and show object sets, unless the container is toppleable.
 * ToppleContainer instead scales the mesh out in Update, stops related world audio and plays its
 * topple pools. hasOpened is shared state: Opened and ToppleContainer check it, while
 * DeactivateVisuals and Close set it.
 */
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using HighlightingSystem;
using Rewired;

public class CollectionContainer : MonoBehaviour
{
    [Header("Main")]
    public List<WorldAudio> allWorldAudio = new List<WorldAudio>();
    public GameManager myGameManager;
    public List<TextMeshPro> allTranslatableText = new List<TextMeshPro>();

    public MapPiece myMapPiece;
    public string containerBaseName;
    public int containerID;

    public Vector3 additionalRotation;

    public GameObject textMountObject;

    public Animator myAnimator;
    public GameObject myMesh;

    public Spirit mySpirit;

    public Highlighter myHighlighter;

    public bool neverRemoveHighlight;

    [Header("Variables")]
    public Vector3 CMHoldOffset;
    public float additionCMScaler;
    public string openClip;
    public List<GameObject> allHideObjs = new List<GameObject>();
    public List<GameObject> allShowObjs = new List<GameObject>();

    public bool blocksCMSparklePFX;
    public bool flagBlockHidesMeshOnly;
    public bool canBeOpened;

    public bool doesPlayAnim;

    public bool hasOpened;

    public bool doesBlockContainerRespawn;
    public string extBlockFlagName;

    [Header("Movement")]
    public GameObject subMesh;
    public Vector3 rotAmount;

    public bool isScalingOut;
    public float scaleOutSpeed;

    [Header("FlyCamera")]
    public bool isFlyCameraStartNode;
    public bool isFlyCameraTarget;
    public int flyCameraMoveID;

    [Header("Topple")]
    public bool canBeToppled;
    public List<string> toppleAudioPools = new List<string>();

    [Header("Respawning")]
    public bool doesRespawnMesh;
    public string respawnAnimationState;
    /// <summary>
    /// Base mesh transform captured by Process(false) and restored by Process(true).
    /// </summary>
    Vector3 meshBaseRot;
    Vector3 meshBaseScale;
    Vector3 meshBasePos;

    [Header("Climbing")]
    public GameObject climbingMountNode;

    [Header("Boulder")]
    public Boulder myBoulder;

    [Header("Rare Fish")]
    public FishController myFishController;
    public int fishSpawnChance;

    public void DeactivateVisuals()
    {
        // With neverRemoveHighlight set, the highlight stays on even after deactivation.
        if (myHighlighter && !neverRemoveHighlight)
        {
            myHighlighter.enabled = false;
        }

        if (myAnimator)
        {
            // Puts the animator straight into the respawn state instead of playing the open
            // animation.
            myAnimator.Play(respawnAnimationState);
        }

        foreach (GameObject g in allHideObjs)
        {
            g.SetActive(false);
        }

        // The show objects are turned off too, so after deactivation neither set is visible.
        foreach (GameObject g in allShowObjs)
        {
            g.SetActive(false);
        }

        // Marking it opened stops Opened and ToppleContainer from playing the open animation
        // again.
        hasOpened = true;
    }

    void Update()
    {
        if (subMesh)
        {
            // Multiplying on the right turns the mesh around its own local axes, by rotAmount
            // degrees per second.
            subMesh.transform.rotation = subMesh.transform.rotation * Quaternion.Euler(rotAmount * Time.deltaTime);
        }

        if(myMesh)
        {
            if(isScalingOut == true)
            {
                // With no end condition here, the mesh shrinks toward zero for as long as
                // isScalingOut stays set.
                myMesh.transform.localScale = Vector3.Lerp(myMesh.transform.localScale, Vector3.zero, Time.deltaTime * scaleOutSpeed);
            }
        }
    }

    /// <summary>
    /// The direction codes map 0 to right, 1 to down, 2 to left and 3 to up. Any other code, or a
    /// missing map piece, leaves the container at the world origin with only additionalRotation
    /// applied.
    /// </summary>
    public void Process(bool _isLooping)
    {
        Vector3 targetPos = Vector3.zero;
        Vector3 targetRot = Vector3.zero;

        if (myMapPiece != null)
        {
            if (myMapPiece.myNode.containerDirection == 0)
            {
                targetPos = myMapPiece.rightItemNode.transform.position;
                targetRot = myMapPiece.rightItemNode.transform.eulerAngles;
            }
            else if (myMapPiece.myNode.containerDirection == 1)
            {
                targetPos = myMapPiece.downItemNode.transform.position;
                targetRot = myMapPiece.downItemNode.transform.eulerAngles;
            }
            else if (myMapPiece.myNode.containerDirection == 2)
            {
                targetPos = myMapPiece.leftItemNode.transform.position;
                targetRot = myMapPiece.leftItemNode.transform.eulerAngles;
            }
            else if (myMapPiece.myNode.containerDirection == 3)
            {
                targetPos = myMapPiece.upItemNode.transform.position;
                targetRot = myMapPiece.upItemNode.transform.eulerAngles;
            }
        }

        gameObject.transform.position = targetPos;
        gameObject.transform.eulerAngles = targetRot + additionalRotation;

        if (myMesh)
        {
            // A first placement stores the mesh's local transform, and a looping call puts it
            // back. Restoring needs an earlier Process(false) so the stored values are set.
            if (_isLooping == false)
            {
                meshBasePos = myMesh.transform.localPosition;
                meshBaseScale = myMesh.transform.localScale;
                meshBaseRot = myMesh.transform.localEulerAngles;
            }
            else
            {
                myMesh.transform.localPosition = meshBasePos;
                myMesh.transform.localScale = meshBaseScale;
                myMesh.transform.localEulerAngles = meshBaseRot;
            }
        }
    }

    public void Opened()
    {
        // Only containers that can't be toppled run the open animation and swap objects here;
        // toppleable ones just lose their highlight.
        if (canBeToppled == false)
        {
            // hasOpened keeps the animation to one play until Close resets it.
            if (doesPlayAnim == true && myAnimator != null && hasOpened == false)
            {
                myAnimator.SetBool("Opened", true);
                hasOpened = true;
            }

            if (myHighlighter != null)
            {
                myHighlighter.enabled = false;
            }

            foreach (GameObject g in allHideObjs)
            {
                g.SetActive(false);
            }

            foreach (GameObject g in allShowObjs)
            {
                g.SetActive(true);
            }
        }
        else
        {
            if (myHighlighter != null)
            {
                myHighlighter.enabled = false;
            }
        }
    }

    public void ToppleContainer()
    {
        if(canBeToppled == true)
        {
            // Toppling sets the same "Opened" animator flag and hides the same objects, but leaves
            // allShowObjs untouched.
            if (doesPlayAnim == true && myAnimator != null && hasOpened == false)
            {
                myAnimator.SetBool("Opened", true);
                hasOpened = true;
            }

            if (myHighlighter != null)
            {
                myHighlighter.enabled = false;
            }

            foreach (GameObject g in allHideObjs)
            {
                g.SetActive(false);
            }

            // Update picks this up and shrinks myMesh at scaleOutSpeed.
            isScalingOut = true;


            if(allWorldAudio.Count > 0)
            {
                foreach(WorldAudio wa in allWorldAudio)
                {
                    wa.StopAudio();
                }
            }

            if(mySpirit != null)
            {
                if (mySpirit.myWorldAudio)
                {
                    mySpirit.myWorldAudio.StopAudio();
                    // Turning off dynamic audio keeps the spirit's sound from resuming on its own
                    // after the stop.
                    mySpirit.myWorldAudio.doesUseDynamicAudio = false;
                }
            }

            foreach (string s in toppleAudioPools)
            {
                // Every listed pool plays at once, and myGameManager must be assigned.
                myGameManager.myAudioManager.PlayPoolOrGeneric(s);
            }

        }

    }

    public void Close()
    {
        // Clears both the animator flag and hasOpened, so Opened or ToppleContainer can animate
        // again. Needs myAnimator assigned.
        myAnimator.SetBool("Opened", false);
        hasOpened = false;
    }

    public void ResetPosition()
    {
        // Moves the mesh hierarchy back to the Default layer, then restores its stored transform
        // and placement via Process(true).
        myGameManager.ChangeLayersRecursively(myMesh.transform, "Default");
        Process(true);

    }
}
