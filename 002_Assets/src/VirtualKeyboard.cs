/*
 * Builds and drives an on-screen keyboard for joypad and mouse text entry. SpawnKeys lays out
 * letter rows from the saved language's key lists, then adds an Enter key and a row of six skill
 * keys that show predicted phrases; ReturnWallType tags each key with a positionType from its grid
 * slot. Process must run first and spawns everything once; after that, UnhideKeys and HideAllKeys
 * toggle visibility and the isActiveDetecting flag that gates input. UpdateJoypad scales its work
 * by Time.deltaTime, so it expects one call per frame; it moves the selection either with a
 * physics pointer pushed by the analog stick and resolved by RaycastHover, or one cell at a time
 * through MoveDpad. The selected key is held in myLastVKey, with lastVkPos and fingerTarg kept in
 * step by MoveFinger, ResetCursor and the raycast methods, while UpdateSkillKeys filters
 * save-manager phrase lists against the typed text and MovePredictive pages through the results.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using TMPro;
using System;
using HighlightingSystem;

public class VirtualKeyboard : MonoBehaviour
{
    public bool doesTrackMouse;
    public bool doesUseAZERTY;
    /// <summary>
    /// Never read in the shown code.
    /// </summary>
    public bool doesRecenterJoypad;
    /// <summary>
    /// True while the keyboard is shown. UpdateJoypad only processes input while this is set, and
    /// RaycastHover only selects keys while it is set; UnhideKeys sets it and HideAllKeys clears
    /// it.
    /// </summary>
    public bool isActiveDetecting;
    public GameObject keyPrefab;
    public GameObject keyPrefabEnter;
    public GameObject keyPrefabSkill;
    public GameManager myGameManager;

    /// <summary>
    /// Grid pitch in world units that SpawnKeys multiplies column and row indices by. Rows use 0.95
    /// of it, and the skill row uses 1.65 of it across and 0.6 of it down.
    /// </summary>
    public float spacer;
    /// <summary>
    /// Multiplier on the stick impulse that UpdateJoypad applies to myRigidPointer.
    /// </summary>
    public float rigidSpeed;
    /// <summary>
    /// Records whether the last movement came from the stick (true) or the d-pad (false). It
    /// decides whether RaycastHover picks the key under the pointer or the pointer snaps to the
    /// selected key.
    /// </summary>
    bool lastUsedJoystickControl;
    /// <summary>
    /// Added to the finger's local position, with local z zeroed, when the finger follows the rigid
    /// pointer.
    /// </summary>
    public Vector3 rigidOffset;
    public Rigidbody2D myRigidPointer;
    /// <summary>
    /// Added to the pointer position to aim the joystick ray in RaycastHover.
    /// </summary>
    public Vector3 rigidRaycastOffset;



    [System.Serializable]
    public class LanguageKeyboard
    {
        public string language;
        public List<RowList> allRows = new List<RowList>();
        /// <summary>
        /// Not read by the shown code.
        /// </summary>
        public int midControlOffset;
        /// <summary>
        /// Half of this, in spacer units, shifts the second row to the right; the default 0.25
        /// gives an eighth of a key.
        /// </summary>
        public float secondRowOffset = 0.25f;
        /// <summary>
        /// The same shift for the third row. The Enter key reuses whichever offset was last in
        /// force.
        /// </summary>
        public float thirdRowOffset = 3f;
        /// <summary>
        /// Uniform scale applied to the whole container once all keys have been placed, so the
        /// layout shrinks or grows about the container origin.
        /// </summary>
        public float containerScale = 0.089f;
    }
    [System.Serializable]
    public class RowList
    {
        /// <summary>
        /// Parallel QWERTY and AZERTY key labels for one row. doesUseAZERTY selects which list
        /// SpawnKeys uses.
        /// </summary>
        public List<string> allKeyNamesRow = new List<string>();
        public List<string> allKeyNamesAzertyRow = new List<string>();
    }
    public GameObject enterIcon;
    /// <summary>
    /// If the rigid pointer drifts farther than this from the selected key, UpdateJoypad calls
    /// ResetCursor to snap it back.
    /// </summary>
    public float maxResetDistance;
    public LanguageKeyboard currentLanguageKeyBoard;
    public Material keyMat;
    public GameObject myFinger;
    /// <summary>
    /// The currently selected key. Every selection path writes here, and Enter, label and movement
    /// logic all read it.
    /// </summary>
    public VirtualKey myLastVKey;
    public Vector3 fingerOffset;
    /// <summary>
    /// Target local position of the finger minus offsetPos. The d-pad path lerps the finger to
    /// fingerTarg + offsetPos, which lands on lastVkPos; raycast hits instead store a world hit
    /// point here.
    /// </summary>
    public Vector3 fingerTarg;
    public Vector3 actualMouseHit;
    public float trackSpeed;
    public Vector3 activeRotation;

    /// <summary>
    /// Every spawned key, skill keys included. allVSkillKeys holds only the six skill-row keys, in
    /// spawn order from left to right.
    /// </summary>
    public List<VirtualKey> allVKeys = new List<VirtualKey>();
    public List<VirtualKey> allVSkillKeys = new List<VirtualKey>();
    public List<LanguageKeyboard> allLanguageKeyboards = new List<LanguageKeyboard>();

    public List<MiniJoypad> myMiniJoypads = new List<MiniJoypad>();

    public TextMeshPro myText;
    public Vector3 upperFingerOffset;
    public GameObject vkIcon;
    /// <summary>
    /// Vertical clamp range for fingerTarg, applied in UpdateJoypad; the width pair below clamps x
    /// the same way.
    /// </summary>
    public float minFingerTarg;
    public float maxFingerTarg;
    public Vector3 vkSkillOffset;
    public float vkSkillScale;

    public float minFingerTargWidth;
    public float maxFingerTargWidth;
    public Vector3 extraBasePos;
    public Vector3 offsetPos;
    public bool hasJoypadStopped;

    /// <summary>
    /// Local position of the selected key, stored whenever the selection changes.
    /// </summary>
    public Vector3 lastVkPos;

    public Vector3 joypadUpperOffset;
    public float horizontal;
    public float vertical;

    /// <summary>
    /// Countdown in seconds times four. UpdateJoypad sets it to 1 on a menu Enter and subtracts 4
    /// per second, so EnterSingle is ignored for about 0.25 s.
    /// </summary>
    public float blockEnter;

    public bool hasEntered;

    public float dpadX;
    public float dpadY;
    public int storedDpadX;
    public int storedDpadY;
    public float storedHeldEnterAmount;

    public bool hasProcessed;

    public Highlighter myHighlighter;

    /// <summary>
    /// Random extra scale for vkIcon, between 0 and 0.2, rerolled every 0.5 s by FastLoop so the
    /// icon pulses irregularly.
    /// </summary>
    float iconSizer;



    public float xboxLeftShoulder;
    public float xboxRightShoulder;
    public GameObject joypadBrainHelper;
    public GameObject rigidPointerPrefab;
    public Vector3 minijoyOffset;
    /// <summary>
    /// Index into the filtered prediction list of the phrase shown on the first skill key.
    /// MovePredictive moves it by 5, and UpdateSkillKeys wraps it into range.
    /// </summary>
    public int currPredictionView;
    public GameObject leftSkillTab;
    public GameObject rightSkillTab;

    public Vector3 additionalSkillOffset;

    /// <summary>
    /// Target scale for both skill tabs. While active it copies skillButtonScalerLerp; otherwise it
    /// is 0, and the tabs lerp toward it every call.
    /// </summary>
    public float skillButtonScaler;
    public float skillButtonScalerLerp;

    /// <summary>
    /// Context name returned by the save manager's ReturnVKState. It selects which phrase lists
    /// feed the skill keys.
    /// </summary>
    [Header("Skill Predictions")]
    public string skillState;
    /// <summary>
    /// Starts with the finger, the mini joypads and the skill tabs hidden, and makes sure a pointer
    /// exists before Process or UpdateJoypad reach it.
    /// </summary>
    void Start()
    {
        myFinger.gameObject.SetActive(false);
        foreach (MiniJoypad i in myMiniJoypads)
        {
            i.gameObject.SetActive(false);
        }

        leftSkillTab.SetActive(false);
        rightSkillTab.SetActive(false);
        RebuildPointer();
    }
    /// <summary>
    /// Creates the stick-driven pointer from its prefab when the reference is missing or destroyed
    /// (Unity's null check covers both). It parents the pointer to the keyboard at unit local
    /// scale.
    /// </summary>
    void RebuildPointer()
    {
        if (!myRigidPointer)
        {
            GameObject myRigi = Instantiate(rigidPointerPrefab);
            myRigidPointer = myRigi.GetComponent<Rigidbody2D>();
            myRigi.transform.parent = transform;
            myRigi.transform.localScale = Vector3.one;
        }
    }
    /// <summary>
    /// Can be called repeatedly. trackSpeed and the pointer check run every time, but spawning and
    /// the 0.5 s FastLoop timer happen only on the first call, guarded by hasProcessed.
    /// </summary>
    public void Process()
    {
        trackSpeed = 18f;
        RebuildPointer();
        if (!hasProcessed)
        {
            hasProcessed = true;
            if (myGameManager.myTestBot.useVirtualKeyboard)
            {
                SpawnKeys();
                // Rotation is applied after the keys are spawned, so the whole laid-out grid turns
                // with the container.
                transform.rotation = Quaternion.Euler(activeRotation);

                HideAllKeys();
            }


            // Started even when the virtual keyboard is disabled, so iconSizer keeps changing
            // either way.
            InvokeRepeating("FastLoop", 0.5f, 0.5f);
        }
    }
    void FastLoop()
    {
        iconSizer = UnityEngine.Random.Range(0f, 0.2f);
    }
    /// <summary>
    /// Puts the pointer, finger and selection back onto the key whose label matches the current
    /// selection, or onto "g" when the label is empty. Nothing happens when myLastVKey is null. The
    /// loop does not break, so if several keys share the label, the last one in allVKeys wins.
    /// </summary>
    void ResetCursor()
    {
        string holdLabel = "g";
        if (myLastVKey)
        {
            holdLabel = myLastVKey.myChar;
            if (holdLabel == "")
                holdLabel = "g";

            foreach (VirtualKey i in allVKeys)
            {
                if (i)
                {
                    if (i.myChar == holdLabel)
                    {
                        myLastVKey = i;
                        if (myRigidPointer)
                        {
                            myRigidPointer.transform.position = i.transform.position;
                        }
                        if (myFinger)
                        {
                            // The finger is placed on the pointer's new position before MoveFinger
                            // updates the label. fingerTarg is then recomputed so that the lerp in
                            // UpdateJoypad has no leftover offset.
                            myFinger.transform.position = myRigidPointer.transform.position;
                        }
                        MoveFinger(myLastVKey);
                        lastVkPos = myLastVKey.transform.localPosition;
                        fingerTarg = lastVkPos - offsetPos;
                    }
                }
            }
        }
    }
    /// <summary>
    /// Per-frame input handler. It returns true only when a menu Enter pushed the Enter key with
    /// joypad input in use and EnterReturn was called this frame. When the keyboard is inactive or
    /// the game is paused, it hides the finger and mini joypads and lets the skill tabs shrink.
    /// </summary>
    public bool UpdateJoypad()
    {


        bool canEnter = false;
        blockEnter -= 4f * Time.deltaTime;


        // The icon grows to about 1 + iconSizer while a move word is pending and the keyboard is
        // usable but not shown; otherwise it collapses to nearly zero, faster, at rate 15.
        if (myGameManager.currentMoveWordName != "" && myGameManager.myTestBot.useVirtualKeyboard && !isActiveDetecting)
        {
            vkIcon.transform.localScale = Vector3.Lerp(vkIcon.transform.localScale, Vector3.one * (1f + iconSizer), Time.deltaTime * 4f);
        }
        else
        {
            vkIcon.transform.localScale = Vector3.Lerp(vkIcon.transform.localScale, Vector3.one * 0.00001f, Time.deltaTime * 15f);
        }


        // Keeps the mini joypad beside the Enter key and the skill tabs beside the first and last
        // skill keys. The x part of minijoyOffset is negated for the left tab to mirror the right
        // one.
        foreach (VirtualKey i in allVKeys)
        {

            if (i.isEnter)
            {

                myMiniJoypads[0].transform.position = i.transform.position + new Vector3(0f, minijoyOffset.y, minijoyOffset.z) + new Vector3(minijoyOffset.x, 0f, 0f);

            }

            if (i.positionType == "topleft")
            {
                leftSkillTab.transform.position = i.transform.position + new Vector3(0f, minijoyOffset.y, minijoyOffset.z) + new Vector3(-minijoyOffset.x, 0f, 0f);
            }
            if (i.positionType == "topright")
            {

                rightSkillTab.transform.position = i.transform.position + new Vector3(0f, minijoyOffset.y, minijoyOffset.z) + new Vector3(minijoyOffset.x, 0f, 0f);

            }
        }

        if (isActiveDetecting && !myGameManager.isIngamePaused(""))
        {
            // Keeps the game manager's queued movement direction cleared every frame while the
            // keyboard takes input.
            myGameManager.queMovementDir = -1;




            // Exactly one key, the selected one, has isActive set. While active, a key's minijoy
            // mount overrides the offset placement made above.
            foreach (VirtualKey i in allVKeys)
            {
                if (myLastVKey == i)
                {
                    i.isActive = true;
                }
                else
                {
                    i.isActive = false;
                }

                if (i.isEnter)
                {
                    if (i.myMinijoyMount)
                    {
                        myMiniJoypads[0].transform.position = i.myMinijoyMount.transform.position;
                    }

                }
            }

            skillButtonScaler = skillButtonScalerLerp;


            myFinger.transform.localScale = Vector3.Lerp(myFinger.transform.localScale, Vector3.one * 1.2f, Time.deltaTime * 11f);


            myFinger.gameObject.SetActive(true);

            bool doEnter = false;
            // A menu Enter pushes the first Enter key found, plays the click and arms blockEnter.
            // Submission happens further down and only with joypad input in use.
            if (myGameManager.myControlManager.Enter("menu"))
            {
                blockEnter = 1f;
                foreach (VirtualKey i in allVKeys)
                {
                    if (i.isEnter)
                    {

                        doEnter = true;
                        myGameManager.myAudioManager.PlayPoolOrGeneric("vkjoyclickpool");
                        i.Push();
                        break;
                    }
                }
            }
            // The brain left and right buttons page the predicted phrases by five entries in
            // either direction.
            if (myGameManager.myControlManager.Brainleft())
            {
                MovePredictive(-1);
            }
            if (myGameManager.myControlManager.BrainRight())
            {
                MovePredictive(1);
            }
            if (!myLastVKey)
            {
                ResetCursor();
            }
            if (myLastVKey)
            {
                if (myRigidPointer)
                {
                    if (Vector3.Distance(myRigidPointer.transform.position, myLastVKey.transform.position) > maxResetDistance)
                    {
                        ResetCursor();
                    }
                }


            }


            // The stick moves the pointer only when either axis exceeds the 0.15 dead zone; that
            // also skips the d-pad for this frame. The impulse is scaled by dt*60, so it matches
            // one 60 fps frame. The sensitivity factor is sensitivity/34 + 0.5: sensitivity 17
            // gives 1.0 and sensitivity 0 gives 0.5.
            Vector2 curStickPos = new Vector2(myGameManager.rewiredControl.GetAxis("joypadFreeX"), myGameManager.rewiredControl.GetAxis("joypadFreeY"));


            bool doDpad = true;
            if (myRigidPointer)
            {
                if (curStickPos.x > 0.15f || curStickPos.x < -0.15f || curStickPos.y > 0.15f || curStickPos.y < -0.15f)
                {
                    myRigidPointer.AddForce(curStickPos * rigidSpeed * (myGameManager.mySaveManager.joypadSensitivity / 34f + 0.5f) * 60f * Time.deltaTime, ForceMode2D.Impulse);
                    doDpad = false;
                    lastUsedJoystickControl = true;
                }


            }
            if (myLastVKey.isEnter)
            {
                enterIcon.SetActive(true);
            }
            else
            {
                enterIcon.SetActive(false);
            }

            // Each d-pad step moves one cell, hands control back to the d-pad, and reduces the
            // game manager's blockRot, by 1.5 for vertical steps and 1.7 for horizontal ones.
            if (doDpad)
            {
                if (myGameManager.myControlManager.UpArrow(false, false, "menu"))
                {
                    MoveDpad(0, -1);
                    myGameManager.blockRot = (myGameManager.blockRot / 1.5f);
                    lastUsedJoystickControl = false;
                }
                if (myGameManager.myControlManager.DownArrow(false, false, "menu"))
                {
                    MoveDpad(0, 1);
                    myGameManager.blockRot = (myGameManager.blockRot / 1.5f);
                    lastUsedJoystickControl = false;
                }
                if (myGameManager.myControlManager.LeftArrow(false, false, "menu"))
                {
                    MoveDpad(-1, 0);
                    myGameManager.blockRot = (myGameManager.blockRot / 1.7f);
                    lastUsedJoystickControl = false;
                }
                if (myGameManager.myControlManager.RightArrow(false, false, "menu"))
                {
                    MoveDpad(1, 0);
                    myGameManager.blockRot = (myGameManager.blockRot / 1.7f);
                    lastUsedJoystickControl = false;
                }
            }




            // In stick mode the key under the pointer becomes the selection. In d-pad mode the
            // pointer is snapped onto the selected key, so the next stick push starts from there.
            if (lastUsedJoystickControl)
            {
                RaycastHover("joystick");
            }
            else
            {
                if (myLastVKey && myRigidPointer)
                    myRigidPointer.transform.position = myLastVKey.transform.position;

            }

            if (doEnter && myGameManager.myTestBot.useJoypad)
            {
                myGameManager.EnterReturn();
                canEnter = true;
            }

            // A single Enter press, once blockEnter has run out and no submission happened this
            // frame, clicks whatever the selected key is, after a short delay for skill keys.
            if (myGameManager.myControlManager.EnterSingle("menu") && blockEnter <= 0)
            {
                if (myGameManager.myTestBot.useJoypad)
                {
                    if (!canEnter)
                    {
                        if (myLastVKey)
                            StartCoroutine(EnterButtonDelayed());
                    }


                }
            }

            // Clamps fingerTarg into the min/max rectangle, one axis and bound at a time.
            if (fingerTarg.y > maxFingerTarg)
            {
                fingerTarg = new Vector3(fingerTarg.x, maxFingerTarg, fingerTarg.z);
            }
            if (fingerTarg.y < minFingerTarg)
            {
                fingerTarg = new Vector3(fingerTarg.x, minFingerTarg, fingerTarg.z);
            }

            if (fingerTarg.x > maxFingerTargWidth)
            {
                fingerTarg = new Vector3(maxFingerTargWidth, fingerTarg.y, fingerTarg.z);
            }
            if (fingerTarg.x < minFingerTargWidth)
            {
                fingerTarg = new Vector3(minFingerTargWidth, fingerTarg.y, fingerTarg.z);
            }

            // With horizontal and vertical both within 0.001 of zero: in stick mode the finger
            // sits on the pointer at local z 0 plus rigidOffset. Otherwise it lerps toward the
            // selected key at trackSpeed, with local z pinned to -1.2.
            if (horizontal > -0.001f && horizontal < 0.001f && vertical < 0.001f && vertical > -0.001f)
            {

                if (lastUsedJoystickControl)
                {
                    myFinger.transform.position = myRigidPointer.transform.position;
                    myFinger.transform.localPosition = new Vector3(myFinger.transform.localPosition.x, myFinger.transform.localPosition.y, 0f) + rigidOffset;

                }
                else
                {
                    if (myLastVKey != null)
                    {
                        fingerTarg = lastVkPos - offsetPos;
                    }
                    hasJoypadStopped = true;
                    myFinger.transform.localPosition = Vector3.Lerp(myFinger.transform.localPosition, fingerTarg + offsetPos, Time.deltaTime * trackSpeed);


                    myFinger.transform.localPosition = new Vector3(myFinger.transform.localPosition.x, myFinger.transform.localPosition.y, -1.2f);


                }
            }


            foreach (MiniJoypad i in myMiniJoypads)
            {
                i.gameObject.SetActive(true);

            }

            // Flattens the stored hit point onto z = 0.
            actualMouseHit = new Vector3(actualMouseHit.x, actualMouseHit.y, 0f);


        }
        else
        {
            skillButtonScaler = 0f;
            foreach (MiniJoypad i in myMiniJoypads)
            {
                i.gameObject.SetActive(false);
            }
            myFinger.transform.localScale = Vector3.zero;
            myFinger.gameObject.SetActive(false);
        }

        // Lerps both tab scales toward skillButtonScaler every call, whichever branch ran. This
        // lets the 0.8 shrink from PulseSkillTab ease back out.
        leftSkillTab.transform.localScale = Vector3.Lerp(leftSkillTab.transform.localScale, Vector3.one * skillButtonScaler, Time.deltaTime * 12f);
        rightSkillTab.transform.localScale = Vector3.Lerp(rightSkillTab.transform.localScale, Vector3.one * skillButtonScaler, Time.deltaTime * 12f);
        return canEnter;
    }
    /// <summary>
    /// Skill keys wait 0.03 s before RaycastClick("joypad"); every other key clicks right away.
    /// </summary>
    IEnumerator EnterButtonDelayed()
    {
        if (allVSkillKeys.Contains(myLastVKey))
        {
            yield return new WaitForSeconds(0.03f);
            myGameManager.RaycastClick("joypad");
        }
        else
        {
            myGameManager.RaycastClick("joypad");
        }
    }
    /// <summary>
    /// Moves the selection one grid cell. _yPos -1 means up, toward row 0, and row -1 is the skill
    /// row above it. A few edge cells have fixed jumps. hasOverriden ensures at most one jump
    /// applies, since each later check reads the possibly updated myLastVKey. If no key exists at
    /// the target cell, the selection stays put. Label and finger target are refreshed only when
    /// the key changes.
    /// </summary>
    public void MoveDpad(int _xPos, int _yPos)
    {
        VirtualKey startingKey = myLastVKey;
        bool hasOverriden = false;

        // Up from row 1 at column 8 or beyond goes to the non-skill "o" key; down from row 0 at
        // column 8 or beyond goes to the non-skill "l" key.
        if (myLastVKey.yPos == 1 && myLastVKey.xPos >= 8)
        {
            if (_yPos == -1)
            {
                if (!hasOverriden)
                {
                    foreach (VirtualKey i in allVKeys)
                    {
                        if (i.myChar.ToLower() == "o" && !allVSkillKeys.Contains(i))
                        {
                            myLastVKey = i;
                            hasOverriden = true;
                            break;
                        }
                    }
                }
            }
        }

        if (myLastVKey.yPos == 0 && myLastVKey.xPos >= 8)
        {
            if (_yPos == 1)
            {
                if (!hasOverriden)
                {
                    foreach (VirtualKey i in allVKeys)
                    {
                        if (i.myChar.ToLower() == "l" && !allVSkillKeys.Contains(i))
                        {
                            myLastVKey = i;
                            hasOverriden = true;
                            break;
                        }
                    }
                }
            }
        }

        // Down from row 1 at column 7 or beyond goes to the Enter key, which sits at column 7 of
        // row 2.
        if (myLastVKey.yPos == 1 && myLastVKey.xPos >= 7)
        {
            if (_yPos == 1)
            {
                if (!hasOverriden)
                {
                    foreach (VirtualKey i in allVKeys)
                    {
                        if (i.isEnter)
                        {
                            myLastVKey = i;
                            hasOverriden = true;
                            break;
                        }
                    }
                }
            }
        }

        if (myLastVKey.yPos == 0)
        {
            if (_yPos == -1)
            {
                if (!hasOverriden)
                {
                    // Maps ten letter columns onto the six skill keys. The cast applies before the
                    // integer division, so column 4 gives 5/2 = 2 and column 9 gives 10/2 = 5.
                    int curPosX = (int)((float)myLastVKey.xPos + 1f) / 2;
                    print(curPosX);
                    foreach (VirtualKey i in allVKeys)
                    {
                        if (i.xPos == curPosX && i.yPos == -1)
                        {
                            myLastVKey = i;
                            hasOverriden = true;
                            break;
                        }
                    }
                }
            }
        }


        if (myLastVKey.yPos == -1)
        {
            if (_yPos == 1)
            {
                if (!hasOverriden)
                {
                    // Down from the skill row doubles the column and clamps it to 0..9: skill key
                    // 3 goes to letter column 6, and skill key 5 gives 10, clamped to 9.
                    int curPosX = (int)((float)myLastVKey.xPos * 2f);
                    curPosX = Mathf.Clamp(curPosX, 0, 9);
                    print(curPosX);
                    foreach (VirtualKey i in allVKeys)
                    {
                        if (i.xPos == curPosX && i.yPos == 0)
                        {
                            myLastVKey = i;
                            hasOverriden = true;
                            break;
                        }
                    }
                }
            }
        }

        // The plain case: take the first key at the offset cell.
        if (!hasOverriden)
        {
            foreach (VirtualKey i in allVKeys)
            {
                if (i.xPos == myLastVKey.xPos + _xPos && i.yPos == myLastVKey.yPos + _yPos)
                {
                    myLastVKey = i;
                    break;
                }
            }
        }

        if (startingKey != myLastVKey)
        {
            MoveFinger(myLastVKey);
            lastVkPos = myLastVKey.transform.localPosition;
            fingerTarg = lastVkPos - offsetPos;
        }
    }
    /// <summary>
    /// Only acts when the virtual keyboard is enabled. It hides each key's renderer, label and sub
    /// mesh and gives each key a random targetPos spread about 17 units sideways and centred 10
    /// units below its current world position. It also hides the tabs and stops input detection.
    /// </summary>
    public void HideAllKeys()
    {
        if (myGameManager.myTestBot.useVirtualKeyboard)
        {
            foreach (VirtualKey i in allVKeys)
            {
                i.myRend.enabled = false;
                i.myText.gameObject.SetActive(false);
                if (i.mySubMesh)
                {
                    i.mySubMesh.SetActive(false);
                }
                int xCent = -10;
                i.targetPos = new Vector3(i.transform.position.x + UnityEngine.Random.Range(-17f, 17f), i.transform.position.y + UnityEngine.Random.Range(-5f, 5f) + xCent, i.transform.position.z + UnityEngine.Random.Range(-0.2f, 0.2f));
            }

            leftSkillTab.SetActive(false);
            rightSkillTab.SetActive(false);

            isActiveDetecting = false;
        }
    }
    /// <summary>
    /// Refreshes the skill labels before anything is shown. The tabs are enabled even when the
    /// virtual keyboard is off; keys are shown, targetPos is reset to zero and detection is
    /// re-enabled only when it is on.
    /// </summary>
    public void UnhideKeys()
    {
        UpdateSkillKeys();
        leftSkillTab.SetActive(true);
        rightSkillTab.SetActive(true);
        if (myGameManager.myTestBot.useVirtualKeyboard)
        {
            foreach (VirtualKey i in allVKeys)
            {
                i.myRend.enabled = true;
                i.myText.gameObject.SetActive(true);
                if (i.mySubMesh)
                {
                    i.mySubMesh.SetActive(true);
                }
                i.targetPos = Vector3.zero;
            }

            isActiveDetecting = true;
        }
    }
    /// <summary>
    /// Makes the given key the selection and shows its label in upper case on the finger text;
    /// callers update lastVkPos and fingerTarg themselves.
    /// </summary>
    void MoveFinger(VirtualKey _hitKey)
    {
        myLastVKey = _hitKey;
        myText.text = _hitKey.myChar.ToUpper();

    }


    /// <summary>
    /// "dpad" aims from the text camera at the finger, "joystick" aims at the pointer plus
    /// rigidRaycastOffset, and any other value uses the mouse position. Hits within 150 units are
    /// sorted nearest first. The first key detector hit selects that key; a backing hit clears the
    /// label, and only for "mouse". Whichever comes first wins.
    /// </summary>
    void RaycastHover(string _type)
    {
        Ray myRay;

        if (_type == "dpad")
        {
            Vector3 myOriginX = myGameManager.textCamera.transform.position;
            Vector3 myDirX = (myFinger.transform.position - myOriginX);
            myRay = new Ray(myOriginX, myDirX);
        }
        else if (_type == "joystick")
        {
            Vector3 myOriginX = myGameManager.textCamera.transform.position;
            Vector3 myDirX = (myRigidPointer.transform.position + rigidRaycastOffset - myOriginX);
            myRay = new Ray(myOriginX, myDirX);
        }
        else
        {

            myRay = myGameManager.textCamera.ScreenPointToRay(Input.mousePosition);


        }

        RaycastHit[] hits = Physics.RaycastAll(myRay, 150f).OrderBy(h => h.distance).ToArray();

        bool hasHit = false;
        foreach (RaycastHit i in hits)
        {
            if (i.transform.tag == "VKDetector" && !hasHit)
            {

                // The detector collider is expected to be a child of the key, so the VirtualKey is
                // read from the parent.
                VirtualKey output = i.transform.parent.GetComponent<VirtualKey>();

                if (isActiveDetecting)
                {
                    actualMouseHit = i.point;
                    fingerTarg = i.point;
                    MoveFinger(output);
                    lastVkPos = output.transform.localPosition;
                    hasHit = true;
                }

            }
            if (i.transform.tag == "VKBacking" && _type == "mouse" && isActiveDetecting)
            {
                if (!hasHit)
                {
                    actualMouseHit = i.point;
                    fingerTarg = i.point;
                    myText.text = "";
                    hasHit = true;

                }

            }
        }
    }
    /// <summary>
    /// Casts up to 1000 units through a screen point of the given camera and visits hits nearest
    /// first. On "textcam", the first key detector types that key's character (skill keys pass
    /// false to EnterKey, letters pass true, Enter calls EnterReturn), then returns, ending the
    /// scan. Nearer objects tagged RaycastClick receive CatchRaycast with the camera name for any
    /// of the four listed cameras.
    /// </summary>
    public void RayCastCam(Camera _targCamera, string _camRef, Vector3 _target)
    {

        RaycastHit[] hits = Physics.RaycastAll(_targCamera.ScreenPointToRay(_target), 1000f).OrderBy(h => h.distance).ToArray();

        foreach (RaycastHit i in hits)
        {
            if (_camRef == "textcam")
            {
                if (i.transform.tag == "VKDetector")
                {
                    VirtualKey output = i.transform.parent.GetComponent<VirtualKey>();
                    // A detector whose parent has no VirtualKey ends the whole scan, not just this
                    // hit.
                    if (!output) break;

                    if (output.isEnter)
                        myGameManager.EnterReturn();
                    else
                    {
                        if (allVSkillKeys.Contains(output))
                        {
                            myGameManager.EnterKey(output.myChar, false);
                        }
                        else
                        {
                            myGameManager.EnterKey(output.myChar, true);

                        }
                    }
                    myGameManager.myAudioManager.PlayPoolOrGeneric("vkjoyconfirm01");
                    output.Push();

                    return;

                }
            }
            if (_camRef == "uicam" || _camRef == "textcam" || _camRef == "cmcam" || _camRef == "worldcam")
            {

                if (i.transform.tag == "RaycastClick")
                {
                    RaycastMouse raycastMouse = i.transform.GetComponent<RaycastMouse>();

                    if (raycastMouse)
                    {
                        print("raycast hit:" + raycastMouse.name);

                        raycastMouse.CatchRaycast(_camRef);
                    }
                }
            }

        }
    }

    /// <summary>
    /// Gives feedback for paging: the tab on the paging side is shrunk to 0.8 of its scale, then
    /// each skill key is nudged 0.3 on z for 0.04 s in turn. The ripple runs right to left for
    /// positive _dir, which takes about 0.24 s for six keys.
    /// </summary>
    IEnumerator PulseSkillTab(int _dir)
    {


        float _delay = 0.04f;
        float _offsetter = 0.3f;

        if (_dir > 0)
        {
            rightSkillTab.transform.localScale = rightSkillTab.transform.localScale * 0.8f;

            // A copy is reversed so that the order of allVSkillKeys stays unchanged.
            List<VirtualKey> revKeyList = new List<VirtualKey>();
            foreach (VirtualKey i in allVSkillKeys)
            {
                revKeyList.Add(i);
            }
            revKeyList.Reverse();
            foreach (VirtualKey i in revKeyList)
            {
                i.additionalPos = new Vector3(0f, 0, _offsetter);
                yield return new WaitForSeconds(_delay);
                i.additionalPos = new Vector3(0f, 0, 0f);
            }
        }
        else
        {
            leftSkillTab.transform.localScale = leftSkillTab.transform.localScale * 0.8f;
            foreach (VirtualKey i in allVSkillKeys)
            {
                i.additionalPos = new Vector3(0f, 0, _offsetter);
                yield return new WaitForSeconds(_delay);
                i.additionalPos = new Vector3(0f, 0, 0f);
            }
        }

    }
    /// <summary>
    /// Requires allLanguageKeyboards to hold an entry whose language matches the saved language,
    /// ignoring case, and that entry must have at least two rows. The rows are flattened into one
    /// list, then placed left to right; row 0 wraps after firstRowX, row 1 after secondRowX, and
    /// row 2 takes whatever is left.
    /// </summary>
    void SpawnKeys()
    {
        int startX = 0;
        int startY = 0;
        int firstRowX = 9;
        int secondRowX = 8;
        float useOffset = 0f;
        int negativeRowX = 5;
        int containerXoff = 0;

        List<string> chosenKeyList = new List<string>();
        currentLanguageKeyBoard = null;
        foreach (LanguageKeyboard i in allLanguageKeyboards)
        {
            if (i.language.ToLower() == myGameManager.mySaveManager.language.ToLower())
            {
                foreach (RowList j in i.allRows)
                {
                    if (!doesUseAZERTY)
                        foreach (string k in j.allKeyNamesRow)
                        {
                            chosenKeyList.Add(k);
                        }
                    else
                    {
                        foreach (string k in j.allKeyNamesAzertyRow)
                        {
                            chosenKeyList.Add(k);
                        }
                    }

                }
                currentLanguageKeyBoard = i;

                break;
            }
        }

        // Last column index of the first two rows: a 10-key row gives 9, so the key placed at
        // startX 9 is the last one on that row.
        firstRowX = (doesUseAZERTY ? currentLanguageKeyBoard.allRows[0].allKeyNamesAzertyRow : currentLanguageKeyBoard.allRows[0].allKeyNamesRow).Count - 1;
        secondRowX = (doesUseAZERTY ? currentLanguageKeyBoard.allRows[1].allKeyNamesAzertyRow : currentLanguageKeyBoard.allRows[1].allKeyNamesRow).Count - 1;

        for (int i = 0; i < chosenKeyList.Count; i++)
        {
            if (startY == 1)
            {
                useOffset = currentLanguageKeyBoard.secondRowOffset;
                containerXoff = 0;
            }
            if (startY == 2)
            {
                useOffset = currentLanguageKeyBoard.thirdRowOffset;
                containerXoff = 0;
            }



            GameObject targ = GameObject.Instantiate(keyPrefab.gameObject);
            targ.transform.parent = transform;
            // x = (startX + useOffset/2 - 5) * spacer + 0.1 and y = (3 - startY) * 0.95 * spacer.
            // Row 0, column 0 with no offset sits at -5 spacer + 0.1 across and 2.85 spacer up,
            // relative to the container.
            targ.transform.position = new Vector3(((float)startX + useOffset / 2f - 5f) * (spacer * 1f) + 0.1f, ((float)-startY + 3) * (spacer * 0.95f), 0.0f) + transform.position;
            targ.transform.localScale = Vector3.one * 1f;
            VirtualKey outKey = targ.GetComponent<VirtualKey>();
            outKey.myRend.enabled = false;
            outKey.myChar = chosenKeyList[i];
            outKey.myText.text = chosenKeyList[i].ToUpper();
            outKey.myText.gameObject.SetActive(false);
            outKey.basePos = transform.position;
            outKey.myRend.sharedMaterial = keyMat;
            outKey.xPos = startX + containerXoff;
            outKey.yPos = startY;
            allVKeys.Add(outKey);
            // ReturnWallType runs before the row counters advance and before ProcessWalls, so
            // positionType is already final when ProcessWalls is called.
            ReturnWallType(outKey, startX, startY, firstRowX, secondRowX, negativeRowX);

            if ((startX >= firstRowX && startY == 0) || (startX >= secondRowX && startY == 1))
            {
                startX = 0;
                startY++;
            }
            else
            {
                startX++;
            }


            foreach (GameObject j in outKey.allBlockerWalls)
            {
                j.SetActive(false);
            }
            outKey.ProcessWalls();
        }

        //SPAWN THE ENTER BUTTON
        int myEnterX = 7;
        int myEnterY = 2;

        GameObject enterTarg = GameObject.Instantiate(keyPrefabEnter.gameObject);
        enterTarg.transform.parent = transform;
        enterTarg.transform.position = new Vector3(((float)myEnterX + useOffset / 2f - 5f) * (spacer * 1f) + 0.1f, ((float)-myEnterY + 3) * (spacer * 0.95f), 0.0f) + transform.position;
        enterTarg.transform.localScale = Vector3.one * 1f;
        VirtualKey enterOutKey = enterTarg.GetComponent<VirtualKey>();
        enterOutKey.myRend.enabled = false;
        enterOutKey.myText.text = "";
        enterOutKey.myText.gameObject.SetActive(false);
        enterOutKey.basePos = transform.position;
        enterOutKey.isEnter = true;
        myMiniJoypads[0].transform.position = enterOutKey.myMinijoyMount.transform.position;
        myMiniJoypads[0].transform.SetParent(enterOutKey.myMinijoyMount.transform, true);
        enterOutKey.myRend.sharedMaterial = keyMat;
        enterOutKey.xPos = myEnterX;
        enterOutKey.yPos = myEnterY;
        myLastVKey = enterOutKey;
        allVKeys.Add(enterOutKey);
        lastVkPos = enterOutKey.transform.localPosition;
        MoveFinger(myLastVKey);
        // Scaling happens only after every letter and the Enter key are placed; the skill keys are
        // spawned afterwards into the already scaled container.
        gameObject.transform.localScale = Vector3.one * currentLanguageKeyBoard.containerScale;
        enterOutKey.positionType = "bottomright";
        foreach (GameObject j in enterOutKey.allBlockerWalls)
        {
            j.SetActive(false);
        }
        enterOutKey.ProcessWalls();
        SpawnSkillKeys();
        HideAllKeys();
        ResetCursor();
    }

    /// <summary>
    /// Later checks override earlier ones. Row -1 splits into topleft at column 0, top for columns
    /// 1-4 and topright from negativeRowX on. Rows 0 and 1 give middleleft at column 0 and middle
    /// inside. Row ends give bottomright, or middleright for "l". Row 2 gives bottomleft at column
    /// 0, then bottom. "p" always ends as rightcap for "ENG" and middleright otherwise.
    /// </summary>
    void ReturnWallType(VirtualKey myvk, int totalX, int totalY, int firstRowX, int secondRowX, int negativeRowX)
    {
        if (totalX == 0 && totalY == -1)
        {
            myvk.positionType = "topleft";
        }
        if (totalX > 0 && totalX < negativeRowX && totalY == -1)
        {
            myvk.positionType = "top";
        }
        if (totalX >= negativeRowX && totalY == -1)
        {
            myvk.positionType = "topright";
        }

        if ((totalX > 0 && totalX < firstRowX && totalY == 1) || (totalX > 0 && totalX < firstRowX && totalY == 0))
        {
            myvk.positionType = "middle";
        }
        if ((totalX >= secondRowX && totalY == 1) || (totalX >= firstRowX && totalY == 0))
        {
            if (myvk.myChar == "l")
            {
                myvk.positionType = "middleright";
            }
            else
            {
                myvk.positionType = "bottomright";
            }
        }
        if (currentLanguageKeyBoard.language == "ENG")
        {
            if (myvk.myChar == "p")
            {
                myvk.positionType = "rightcap";
            }
        }
        else
        {
            if (myvk.myChar == "p")
            {
                myvk.positionType = "middleright";
            }
        }
        if ((totalX == 0 && totalY == 1) || (totalX == 0 && totalY == 0))
        {
            myvk.positionType = "middleleft";
        }

        if (totalX == 0 && totalY == 2)
        {
            myvk.positionType = "bottomleft";
        }
        if (totalX > 0 && totalY == 2)
        {
            myvk.positionType = "bottom";
        }



    }

    /// <summary>
    /// Moves the view by five entries and refreshes the labels, which wraps the index: with 12
    /// entries, view 10 + 5 = 15 resets to 0, and view 0 - 5 wraps to 11.
    /// </summary>
    void MovePredictive(int _offset)
    {
        int setVal = 5;
        currPredictionView = currPredictionView + (_offset * setVal);
        StartCoroutine(PulseSkillTab(_offset));
        UpdateSkillKeys();
    }


    /// <summary>
    /// Gathers phrases for the current state without duplicates, keeping first occurrences in
    /// order. If there are fewer than five, it tops up from the start of noSkillPhrases, as long as
    /// that list has at least five. It then keeps phrases that agree with the typed text over their
    /// common length and writes them onto the skill keys starting at currPredictionView. When no
    /// phrase survives, the labels are left as they were.
    /// </summary>
    public void UpdateSkillKeys()
    {

        int setVal = 5;
        skillState = "";
        int printStart = 0;
        string currDisplayedString = myGameManager.myTextManager.savedFullString;

        if (myGameManager && myGameManager.mySaveManager)
        {
            string myState = myGameManager.mySaveManager.ReturnVKState();
            skillState = myState;
            List<string> chosenSkillList = new List<string>();
            // "base" lists predictive skills before baseline phrases; "combat" lists recent skills
            // before predictive ones; "chest" and "conversation" each use one recent list. Any
            // other state yields an empty list.
            if (skillState == "base")
            {
                foreach (string i in myGameManager.mySaveManager.allPredictiveSkills)
                {
                    if (!chosenSkillList.Contains(i))
                    {
                        chosenSkillList.Add(i);
                    }
                }

                foreach (string i in myGameManager.mySaveManager.baselinePhrases)
                {
                    if (!chosenSkillList.Contains(i))
                    {
                        chosenSkillList.Add(i);
                    }
                }
            }
            if (skillState == "combat")
            {
                foreach (string i in myGameManager.mySaveManager.lastUsedSkills)
                {
                    if (!chosenSkillList.Contains(i))
                    {
                        chosenSkillList.Add(i);
                    }
                }
                foreach (string i in myGameManager.mySaveManager.allPredictiveSkills)
                {
                    if (!chosenSkillList.Contains(i))
                    {
                        chosenSkillList.Add(i);
                    }
                }
            }
            if (skillState == "chest")
            {
                foreach (string i in myGameManager.mySaveManager.lastUsedChestPhrases)
                {
                    if (!chosenSkillList.Contains(i))
                    {
                        chosenSkillList.Add(i);
                    }
                }
            }

            if (skillState == "conversation")
            {
                foreach (string i in myGameManager.mySaveManager.lastUsedConversationPhrases)
                {
                    if (!chosenSkillList.Contains(i))
                    {
                        chosenSkillList.Add(i);
                    }
                }


            }


            if (chosenSkillList.Count < setVal)
            {
                if (myGameManager.mySaveManager.noSkillPhrases.Count >= setVal)
                {
                    // With 2 phrases chosen, entries 0 to 2 of noSkillPhrases are tried. Any
                    // already present are skipped without replacement, so the result can stay
                    // below five.
                    int totAmount = setVal - chosenSkillList.Count;
                    for (int i = 0; i < totAmount; i++)
                    {
                        if (!chosenSkillList.Contains(myGameManager.mySaveManager.noSkillPhrases[i]))
                        {
                            chosenSkillList.Add(myGameManager.mySaveManager.noSkillPhrases[i]);
                        }
                    }
                }
            }


            List<string> orderedSkillList = new List<string>();

            if (currDisplayedString != "")
            {
                List<char> curCharList = new List<char>();

                foreach (char i in currDisplayedString)
                {
                    curCharList.Add(i);
                }

                // Character-by-character, case-sensitive comparison up to the shorter length. With
                // "fir" typed, "fireball" and "fi" both pass but "frost" fails.
                foreach (string skill in chosenSkillList)
                {
                    int checkCount = 0;
                    bool hasPassed = true;
                    foreach (char c in skill)
                    {
                        if (checkCount < curCharList.Count)
                        {

                            if (c != curCharList[checkCount])
                            {
                                hasPassed = false;
                                break;
                            }
                        }
                        checkCount++;
                    }

                    if (hasPassed)
                    {
                        orderedSkillList.Add(skill);
                    }
                }
            }
            else
            {
                foreach (string i in chosenSkillList)
                {
                    orderedSkillList.Add(i);
                }
            }


            if (orderedSkillList.Count > 0)
            {

                // Out-of-range views wrap to the other end instead of being taken modulo; the
                // clamp then guarantees a valid index.
                if (currPredictionView > orderedSkillList.Count - 1)
                {
                    currPredictionView = 0;
                }

                if (currPredictionView < 0)
                {
                    currPredictionView = orderedSkillList.Count - 1;
                }
                currPredictionView = Mathf.Clamp(currPredictionView, 0, orderedSkillList.Count - 1);


                printStart = currPredictionView;
                // Consecutive entries go to the six keys, wrapping to 0, so short lists repeat:
                // with 3 entries and view 2, the keys read entries 2, 0, 1, 2, 0, 1.
                foreach (VirtualKey i in allVSkillKeys)
                {
                    i.myChar = orderedSkillList[printStart];

                    i.myText.text = i.myChar.ToUpper();
                    if (printStart < orderedSkillList.Count - 1)
                        printStart++;
                    else
                        printStart = 0;
                }
            }

        }
    }
    /// <summary>
    /// Spawns six skill keys into row -1, at columns 0-5. Because the loop runs secondRowX times
    /// and wraps only at column 6, the row never wraps. They go into both key lists and start with
    /// the label "Salmon" until UpdateSkillKeys writes phrases onto them.
    /// </summary>
    void SpawnSkillKeys()
    {
        int startX = 0;
        int startY = -1;
        float useOffset = 0f;

        int firstRowX = 6;
        int secondRowX = 6;
        int negativeRowX = 5;
        float skillRowSpacer = spacer * 1.65f;


        for (int i = 0; i < secondRowX; i++)
        {


            GameObject targ = GameObject.Instantiate(keyPrefabSkill.gameObject);

            targ.transform.parent = transform;

            // The skill row uses a wider 1.65-spacer column pitch and sits (3 + 1) * 0.6 = 2.4
            // spacer up, plus vkSkillOffset.
            targ.transform.position = new Vector3(((float)startX + useOffset / 2f - 5f) * (skillRowSpacer * 1f) + 0.1f, ((float)-startY + 3) * (spacer * 0.6f), 0.0f) + transform.position + vkSkillOffset;
            targ.transform.localScale = Vector3.one * 1f;
            string goString = "Salmon";
            VirtualKey outKey = targ.GetComponent<VirtualKey>();
            outKey.myRend.enabled = false;
            outKey.myChar = goString;
            outKey.myText.text = goString.ToUpper();
            outKey.myText.gameObject.SetActive(false);
            outKey.basePos = transform.position;
            outKey.myRend.sharedMaterial = keyMat;
            outKey.xPos = startX;
            outKey.yPos = startY;
            allVKeys.Add(outKey);
            allVSkillKeys.Add(outKey);
            ReturnWallType(outKey, startX, startY, firstRowX, firstRowX, negativeRowX);

            if (startX >= firstRowX)
            {
                startX = 0;
                startY--;
            }
            else
            {
                startX++;
            }


            foreach (GameObject j in outKey.allBlockerWalls)
            {
                j.SetActive(false);
            }
            outKey.ProcessWalls();



        }
    }
}
