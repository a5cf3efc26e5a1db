/*
 * Places a blocker at one of its map piece's four door nodes and drives a set of door meshes
 * between an active pose and a disabled pose. Process snaps every door to its pose at once.
 * ActivateBlocker, DeactivateBlocker and DeactivateSingle only flip each door's doorActivation
 * flag and play sounds; Update then moves the meshes toward the flagged pose each frame, but only
 * while isVisualDoor is set. Update also colours letter objects to show how much of the game's
 * typed text matches them from the start. The isActive flag guards the whole-blocker toggles, so a
 * repeated call plays no sound twice.
 */
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
 
public class Blockers : MonoBehaviour
{
    /// <summary>
    /// One door mesh with its active and disabled poses and, optionally, the letter objects whose
    /// colours follow typed text.
    /// </summary>
    [Serializable]
    public class SubText
    {
        public string subName;

        public bool doorActivation;
        public GameObject doorMesh;
        public Vector3 basePos;
        public Vector3 baseRot;
        /// <summary>
        /// The offset is added to basePos, while disabledDoorRot replaces baseRot outright instead
        /// of adding to it.
        /// </summary>
        public Vector3 disabledDoorOffset;
        public Vector3 disabledDoorRot;

        public bool isTrackingText;
        /// <summary>
        /// Each entry's text is compared as a whole with one typed character, so an object holding
        /// more than one character never matches.
        /// </summary>
        public List<TextMeshPro> allTextObjs = new List<TextMeshPro>();
        public Color trackingHighlightColor;
        public Color trackedUnhighlightedColor;
    }
    public List<Animator> objectAnimator = new List<Animator>();
    public int blockDirection;

    public bool isActive;

    public List<SubText> allSubDoorObjs = new List<SubText>();

    public MapPiece myMapPiece;

    public bool isVisualDoor;
    public float doorLerpSpeed;
    public string blockerID;

    public string activeClip;
    public string deactiveClip;
    public string activeClipPool;
    public string deactiveClipPool;
    public GameManager myGameManager;
    public AudioSource myAudioSource;
    public bool doesHaveGlow;

    /// <summary>
    /// Snaps the blocker and every door to their final poses without animation and records the
    /// state; the toggle methods below only set flags and leave the movement to Update.
    /// </summary>
    public void Process(bool _isActive)
    {
        Vector3 myPos = Vector3.zero;
        Vector3 myRotation = Vector3.zero;

        // Direction codes come from the map piece's node, not from blockDirection: 0 right, 1
        // down, 2 left, 3 up. With no map piece or any other code, position and rotation stay
        // zero, which puts the blocker at the world origin.
        if (myMapPiece != null)
        {
            switch (myMapPiece.myNode.blockerDirection)
            {
                //north
                case 3:
                    myPos = myMapPiece.upDoorNode.transform.position;
                    myRotation = myMapPiece.upDoorNode.transform.eulerAngles;
                    break;

                //south
                case 1:
                    myPos = myMapPiece.downDoorNode.transform.position;
                    myRotation = myMapPiece.downDoorNode.transform.eulerAngles;
                    break;

                //west
                case 2:
                    myPos = myMapPiece.leftDoorNode.transform.position;
                    myRotation = myMapPiece.leftDoorNode.transform.eulerAngles;
                    break;

                //east
                case 0:
                    myPos = myMapPiece.rightDoorNode.transform.position;
                    myRotation = myMapPiece.rightDoorNode.transform.eulerAngles;
                    break;
            }
        }

        transform.position = myPos;
        transform.eulerAngles = myRotation;

        // Every door gets the same state; with _isActive false, a door with basePos (0,0,0) and
        // offset (0,3,0) lands at local (0,3,0).
        foreach(SubText myText in allSubDoorObjs)
        {
            myText.doorActivation = _isActive;

            if (myText.doorActivation)
            {
                
                myText.doorMesh.transform.localPosition = myText.basePos;
                myText.doorMesh.transform.localRotation = Quaternion.Euler(myText.baseRot);
            }
            else
            {
                
                myText.doorMesh.transform.localPosition = myText.basePos + myText.disabledDoorOffset;
                myText.doorMesh.transform.localRotation = Quaternion.Euler(myText.disabledDoorRot);
            }
        }
        
        

        isActive = _isActive;
    }

    void Update()
    {
        if (isVisualDoor)
        {
            // Every letter is reset first and only re-highlighted further down, so the colours
            // reflect only this frame's typed text.
            foreach (SubText mySubText in allSubDoorObjs)
            {
                //highlighting code

                if (mySubText.isTrackingText)
                {
                    //unhighlight them first

                    foreach (TextMeshPro subText in mySubText.allTextObjs)
                    {

                        subText.color = mySubText.trackedUnhighlightedColor;

                    }
                }
            }

            foreach (SubText mySubText in allSubDoorObjs)
            {
                //hide door code

                if (mySubText.doorActivation)
                {
                    // MoveTowards moves at most doorLerpSpeed units per second, so a 3-unit offset
                    // at speed 6 takes half a second; the rotation Lerp instead closes a fraction
                    // deltaTime*doorLerpSpeed of the remaining angle each frame, easing toward the
                    // target and landing on it once that fraction reaches 1.
                    mySubText.doorMesh.transform.localPosition = Vector3.MoveTowards(mySubText.doorMesh.transform.localPosition, mySubText.basePos, Time.deltaTime * doorLerpSpeed);
                    mySubText.doorMesh.transform.localRotation = Quaternion.Lerp(mySubText.doorMesh.transform.localRotation, Quaternion.Euler(mySubText.baseRot), Time.deltaTime * doorLerpSpeed);
                }
                else
                {
                    mySubText.doorMesh.transform.localPosition = Vector3.MoveTowards(mySubText.doorMesh.transform.localPosition, mySubText.basePos + mySubText.disabledDoorOffset, Time.deltaTime * doorLerpSpeed);
                    mySubText.doorMesh.transform.localRotation = Quaternion.Lerp(mySubText.doorMesh.transform.localRotation, Quaternion.Euler(mySubText.disabledDoorRot), Time.deltaTime * doorLerpSpeed);
                }

                //highlighting code part 2
                if (mySubText.isTrackingText && myGameManager.myTextManager)
                {
                    int myIndex = 0;

                    bool wasUnmatched = false;

                    string gameTypedText = myGameManager.myTextManager.savedFullString;

                    // Typed character i is compared case-insensitively with letter object i; the
                    // inner loop counts positions to find that object.
                    for (int i = 0; i < gameTypedText.Length; i++)
                    {
                        char curTextChar = gameTypedText[i];

                        int cycles = 0;
                        foreach (TextMeshPro subText in mySubText.allTextObjs)
                        {
                            if (cycles == myIndex)
                            {
                                if (subText.text.ToLower() == curTextChar.ToString().ToLower())
                                {
                                    //its a match, good
                                    subText.color = mySubText.trackingHighlightColor;
                                }
                                else
                                {
                                    //set all to dark, stop from continue highlight
                                    wasUnmatched = true;
                                }
                            }

                            cycles++;
                        }


                        // This runs after position myIndex is compared, so once typing passes the
                        // last letter the whole word is cleared: with letters O,P,E,N and typed
                        // "openx", index 4 finds no object and this check ends the loop.
                        if(myIndex > mySubText.allTextObjs.Count - 1)
                        {
                            wasUnmatched = true;
                            break;
                        }

                        myIndex++;

                    }

                    // One mismatch anywhere clears every highlight, earlier matches included:
                    // letters O,P,E,N with typed "op" leave O and P highlighted, but "ox" leaves
                    // none.
                    if (wasUnmatched)
                    {
                        foreach (TextMeshPro subText in mySubText.allTextObjs)
                        {

                            subText.color = mySubText.trackedUnhighlightedColor;

                        }
                    }

                }

        
            }
        }
    }

    public void DeactivateBlocker()
    {
        // Repeated calls do nothing while already inactive, so the sound is not replayed.
        if (isActive)
        {
            foreach (SubText mySubText in allSubDoorObjs)
            {
                // Only flags change here; the doors move in Update, so a door without isVisualDoor
                // keeps its current pose.
                mySubText.doorActivation = false;
            }

            if (deactiveClip != "")
            {
                //grab them from game commands
                AudioClip myClip = myGameManager.myAudioManager.ReturnGenericAudio(deactiveClip);

                if (myClip && myAudioSource)
                {
                    myAudioSource.clip = myClip;
                    myAudioSource.Play();
                }
            }

            // If both clips are found, this one is assigned to the same source after the generic
            // clip and replaces it.
            if (deactiveClipPool != "")
            {
                //grab them from game commands
                AudioClip myClip = myGameManager.myAudioManager.ReturnPoolAudio(deactiveClipPool);

                if (myClip && myAudioSource)
                {
                    myAudioSource.clip = myClip;
                    myAudioSource.Play();
                }
            }

            isActive = false;
        }
    }

    public void ActivateBlocker()
    {
        if (!isActive)
        {
            foreach (SubText mySubText in allSubDoorObjs)
            {
                mySubText.doorActivation = true;
            }

            if (activeClip != null)
            {
                AudioClip myClip = myGameManager.myAudioManager.ReturnGenericAudio(activeClip);

                if (myClip && myAudioSource)
                {
                    myAudioSource.clip = myClip;
                    myAudioSource.Play();
                }
            }

            if (activeClipPool != null)
            {
                AudioClip myClip = myGameManager.myAudioManager.ReturnPoolAudio(activeClipPool);

                if (myClip && myAudioSource)
                {
                    myAudioSource.clip = myClip;
                    myAudioSource.Play();
                }
            }

            // Set last, after the sounds, so the guard above blocks further calls until
            // DeactivateBlocker runs.
            isActive = true;
        }
        
    }

    /// <summary>
    /// Disables only the first door whose subName matches case-insensitively and leaves isActive
    /// unchanged, so while isActive is still true ActivateBlocker is skipped and does not re-enable
    /// this door.
    /// </summary>
    public void DeactivateSingle(string _subDoorName)
    {
        print("deactivating single door " + _subDoorName);

        foreach (SubText myText in allSubDoorObjs)
        {
            if(myText.subName.ToLower() == _subDoorName.ToLower())
            {
                myText.doorActivation = false;


                // No state guard applies here, so the sound plays on each call even if the door
                // was already disabled.
                if (deactiveClip != "")
                {
                    //grab them from game commands
                    AudioClip myClip = myGameManager.myAudioManager.ReturnGenericAudio(deactiveClip);

                    if (myClip && myAudioSource)
                    {
                        myAudioSource.clip = myClip;
                        myAudioSource.Play();
                    }
                }

                if (deactiveClipPool != "")
                {
                    //grab them from game commands
                    AudioClip myClip = myGameManager.myAudioManager.ReturnPoolAudio(deactiveClipPool);

                    if (myClip && myAudioSource)
                    {
                        myAudioSource.clip = myClip;
                        myAudioSource.Play();
                    }
                }

                break;
            }
        }
    }
}
