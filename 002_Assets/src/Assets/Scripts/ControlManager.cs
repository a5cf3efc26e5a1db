/*
 * Turns keyboard, mouse, Rewired and SteamVR input into game actions for one GameManager. Each
 * button query, such as UpArrow or Enter, first asks CheckVRControl about a named ManualButtons
 * entry. It then reads Rewired when myTestBot.useRewired is set, or Unity's Input otherwise, and
 * several queries set GameManager.blockRot as a shared repeat lock. The Check* routines and
 * SelectHover call these queries to drive shops, potions, minigames, fishing, movement, skill
 * screens and letter picking, and they set hasUsedEnter or hasUsedEscape so a press is acted on
 * once. Update ages the VR cooldowns and copies SteamVR action states into the ManualButtons list,
 * and ClearVRControls starts the cooldown of each VR press that was reported.
 */
using System.Collections.Generic;
using UnityEngine;
using Valve.VR;

public class ControlManager : MonoBehaviour
{
    /// <summary>
    /// Every query and handler reads its state through this reference, and UpdateManualControls
    /// reads its save settings, so it must be assigned before the first Update.
    /// </summary>
    public GameManager myGameManager;


    [Header("steamVR")]
    public bool useSteamVR = false;
    public SteamVR_Action_Boolean s_up;
    public SteamVR_Action_Boolean s_down;
    public SteamVR_Action_Boolean s_left;
    public SteamVR_Action_Boolean s_right;
    public SteamVR_Action_Boolean s_start;
    public SteamVR_Action_Boolean s_escape;   
    public SteamVR_Action_Boolean s_skills;    
    public SteamVR_Action_Boolean s_a;
    public SteamVR_Action_Boolean s_b;
    public SteamVR_Action_Boolean s_x;
    public SteamVR_Action_Boolean s_y;
    /// <summary>
    /// s_triggerL feeds both the "backspaceleft" and "brainleft" entries, and s_triggerR feeds both
    /// "enterright" and "brainright", so one trigger pull can satisfy two different queries in the
    /// same frame.
    /// </summary>
    public SteamVR_Action_Boolean s_triggerL;
    public SteamVR_Action_Boolean s_triggerR;
    /// <summary>
    /// Every GetState call in UpdateManualControls passes this source, so a press on either hand
    /// counts for each action.
    /// </summary>
    public SteamVR_Input_Sources inputSourceAny = SteamVR_Input_Sources.Any;
    public UnityEngine.XR.InputDevice leftController;
    public UnityEngine.XR.InputDevice rightController;
    [Header("VR")]
    public List<UnityEngine.XR.InputDevice> vrInputDevicesLeft = new List<UnityEngine.XR.InputDevice>();
    public List<UnityEngine.XR.InputDevice> vrInputDevicesRight = new List<UnityEngine.XR.InputDevice>();
    public int currentVRControllersConnected = 0;

    [Header("Vars")]
    public float manualControlThreshold = 0.9f;
    /// <summary>
    /// inventoryTimer falls by this many units per second, and each handled shop input resets it to
    /// 1, so at 12 a held direction repeats about every 0.083 s.
    /// </summary>
    public float inventoryScrollSpeed = 12;
    /// <summary>
    /// Same pacing for the fish tumbler: at 12, a held left or right steps it about every 0.083 s.
    /// </summary>
    public float fishingScrollSpeed = 12;

    /// <summary>
    /// Counts down in CheckAlwaysRunningInputs; shop input is only read while it is at or below
    /// zero.
    /// </summary>
    public float inventoryTimer = 0;
    /// <summary>
    /// Counts down in CheckWorldMinigameInputs; the fish tumbler only moves while it is below zero.
    /// </summary>
    public float fishingTimer = 0;

    /// <summary>
    /// Holds the list that CheckVRControl, SetVRControlSimple, ClearVRControls,
    /// UpdateManualControls and Start walk. Entries are matched by exact vrButtonName, so those
    /// names must equal the strings used in this class.
    /// </summary>
    public ManualController myVRController;

    /// <summary>
    /// True on every frame the right mouse button is held, but only with no enemy loaded, no
    /// camera-rotate block from the menu manager and the joypad not in use.
    /// </summary>
    public bool CameraRotateButton()
    {
        bool didPress = false;

        if (!myGameManager.currentlyLoadedEnemy && !myGameManager.myMenuManager.isBlockingCameraRotate && !myGameManager.myTestBot.useJoypad && Input.GetMouseButton(1))
        {
            didPress = true;
        }

        return didPress;
    }

    /// <summary>
    /// Held Alt with the same joypad and enemy guards but without the menu block. While it returns
    /// true, CheckMovementInputs skips all step and turn handling.
    /// </summary>
    public bool CameraRotateKeyboardButton()
    {
        bool didPress = false;

        if (!myGameManager.myTestBot.useJoypad && !myGameManager.currentlyLoadedEnemy)
        {
            if (Input.GetKey(KeyCode.LeftAlt) || Input.GetKey(KeyCode.RightAlt))
            {
                didPress = true;
            }
        }

        return didPress;
    }

    /// <summary>
    /// Handles three overlay modes in separate blocks: potion making, the tumbler and the card
    /// game. The blocks are not exclusive, so if more than one flag is set they all read the same
    /// frame's input. Every arrow query here passes isHeld false, so on the Rewired and keyboard
    /// paths each move needs a new press.
    /// </summary>
    public void CheckFullscreenInputs()
    {
        if (myGameManager.myInventory.isPotioning)
        {
            // MoveShop direction codes match CheckAlwaysRunningInputs: 2 for up and 3 for down,
            // with 1 for left and 0 for right used there.
            if (UpArrow(false, false, "menu"))
            {
                myGameManager.myInventory.MoveShop(2, false);
            }
            if (DownArrow(false, false, "menu"))
            {
                myGameManager.myInventory.MoveShop(3, false);
            }

            // hasUsedEnter is set once the press is handled below, and this class never clears it,
            // so this block acts at most once until the flag is reset.
            if (myGameManager.hasUsedEnter == false)
            {
                // A raycast click on the "shopup" target counts as an enter press here as well.
                if (Enter("menu") == true || EnterSingle("menu") == true || myGameManager.CheckRaycastClick("shopup", ""))
                {
                    bool usedBackButton = false;

                    // The back button takes the press only when backingButton is assigned, in use
                    // and highlighted; in every other case the press falls through to the add or
                    // select action below.
                    if(myGameManager.myInventory.backingButton)
                    {
                        if (myGameManager.myInventory.isUsingBackButton == true && myGameManager.myInventory.backingButton.isHighlighted)
                        {
                            // Cancel Ingredient selection/potion add
                            myGameManager.myInventory.ClearList();

                            // In ingredient mode, backing out resets the horizontal cursor to 0
                            // and rebuilds the potion list, which returns to potion selection.
                            // Outside that mode, the whole potion creation ends.
                            if (myGameManager.myInventory.isIngredientPotionMode == true)
                            {
                                myGameManager.myInventory.currentShopItemX = 0;
                                myGameManager.myTextManager.ClearItemName();
                                myGameManager.myInventory.GenerateShop("potions", "potioncreation");
                                usedBackButton = true;
                            }
                            else
                            {
                                // Cancel Potion add
                                myGameManager.myInventory.EndPotionCreation();
                                usedBackButton = true;
                            }
                        }
                    }

                    // usedBackButton keeps a single press from both cancelling and selecting.
                    if (usedBackButton == false)
                    {
                        if (myGameManager.myInventory.isIngredientPotionMode == true)
                        {
                            // Add ingredient
                            myGameManager.myInventory.AddIngredientToPotion();
                        }
                        else
                        {
                            // Select Potion row to fill
                            myGameManager.myInventory.SelectPotionToFill();
                        }
                    }
                    myGameManager.hasUsedEnter = true;
                }
            }

            if (myGameManager.hasUsedEscape == false)
            {
                // Escape takes the same steps as the back button. It clears the list first, then
                // ingredient mode steps back to the potion list while potion mode ends creation.
                if (ShowMenuExit("escape", "menu") == true)
                {
                    myGameManager.myInventory.ClearList();

                    if (myGameManager.myInventory.isIngredientPotionMode == true)
                    {
                        myGameManager.myInventory.currentShopItemX = 0;
                        myGameManager.myTextManager.ClearItemName();
                        myGameManager.myInventory.GenerateShop("potions", "potioncreation");
                    }
                    else
                    {
                        myGameManager.myInventory.EndPotionCreation();
                    }
                    myGameManager.hasUsedEscape = true;
                }
            }
        }

        // MoveTumbler takes an (x, y) step: left and right change x by one, down and up change y.
        // All four can fire in one frame if pressed together.
        if (myGameManager.myMiniGameManager.isTumbling == true)
        {
            if (LeftArrow(false, false, "menu") == true)
            {
                myGameManager.myMiniGameManager.MoveTumbler(-1, 0);
            }
            if (RightArrow(false, false, "menu") == true)
            {
                myGameManager.myMiniGameManager.MoveTumbler(1, 0);
            }
            if (DownArrow(false, false, "menu") == true)
            {
                myGameManager.myMiniGameManager.MoveTumbler(0, -1);
            }
            if (UpArrow(false, false, "menu") == true)
            {
                myGameManager.myMiniGameManager.MoveTumbler(0, 1);
            }

            if (myGameManager.hasUsedEscape == false)
            {
                if (ShowMenuExit("escape", "menu") == true)
                {
                    myGameManager.hasUsedEscape = true;
                    myGameManager.myMiniGameManager.ExitTumbler();
                    // Leaving the tumbler also hides all tooltips.
                    myGameManager.myToolTip.HideAll(true);
                }
            }
        }

        if (myGameManager.myMiniGameManager.isCarding == true)
        {
            // Card moves and selection are ignored while canActivateCards is false, but escape
            // below is still honoured.
            if (myGameManager.myMiniGameManager.canActivateCards == true)
            {
                if (LeftArrow(false, false, "menu") == true)
                {
                    myGameManager.myMiniGameManager.MoveCard(-1);
                }
                if (RightArrow(false, false, "menu") == true)
                {
                    myGameManager.myMiniGameManager.MoveCard(1);
                }
                // Down reloads the cards instead of moving the selection.
                if (DownArrow(false, false, "menu") == true)
                {
                    myGameManager.myMiniGameManager.ReloadAllCards(false);
                }

                if (myGameManager.hasUsedEnter == false)
                {
                    if (Enter("menu") == true || EnterSingle("menu") == true)
                    {
                        myGameManager.hasUsedEnter = true;
                        myGameManager.myMiniGameManager.AddCardToTable();
                    }
                }
            }

            if (myGameManager.hasUsedEscape == false)
            {
                if (ShowMenuExit("escape", "menu") == true)
                {
                    myGameManager.hasUsedEscape = true;
                    // Escape does not leave the card game directly; it sets isWaitingToEscape for
                    // the minigame manager to act on.
                    myGameManager.myMiniGameManager.isWaitingToEscape = true;
                    myGameManager.myToolTip.HideAll(true);
                }
            }
        }
    }

    /// <summary>
    /// Tries a catch on the first fish in the list that can be caught, isn't caught yet and is
    /// active. It then always pulls the rod and resets forceTotal to full strength 1, even when no
    /// fish qualified or the list is empty.
    /// </summary>
    void AttemptRodPrePull()
    {
        if (myGameManager.myMiniGameManager.allPotentialFish.Count > 0)
        {
            foreach (FishController f in myGameManager.myMiniGameManager.allPotentialFish)
            {
                if (f.canBeCaught && f.isCaught == false && f.isActive)
                {
                    myGameManager.myMiniGameManager.AttemptFishPull(f);
                    break;
                }
            }
        }

        myGameManager.myMiniGameManager.PullRod();
        myGameManager.myMiniGameManager.forceTotal = 1;
    }

    /// <summary>
    /// Drives the fishing minigame each frame: the directions build a line force and a rod tilt,
    /// which are then applied to the float's rigidbody and to the rod transform. lineForce,
    /// offsetRotMod and rodTurnSpeed start at neutral values on each call, and later branches
    /// overwrite them. Order matters: Enter and up replace any sideways force, and a returning fish
    /// overrides everything.
    /// </summary>
    public void CheckWorldMinigameInputs()
    {
        if (myGameManager.myMiniGameManager.isActive == true && myGameManager.myMiniGameManager.isFishing == true)
        {
            // With fishingScrollSpeed 12, this drops below zero about 0.083 s after being reset to
            // 1.
            fishingTimer -= Time.deltaTime * fishingScrollSpeed;

            Vector3 lineForce = Vector3.zero;
            float targetMotionSpeed = 3;
            Vector3 rodRot = Vector3.zero;
            float offsetRotMod = 0;
            float rodTurnSpeed = 4;

            // No steering is read until minCollectionTimer has run out; escape and the rod and
            // force handling below still run.
            if (myGameManager.myMiniGameManager.minCollectionTimer <= 0)
            {
                // Held left pushes the float left, back toward the player and slightly up, tilts
                // the rod by aimingStrength and drains forceTotal by 2 per second. If right is
                // also held, the sideways parts cancel and leave twice the backward pull, while
                // rodRot takes the right-hand value because it is assigned, not added.
                if (LeftArrow(false, true, "moving"))
                {
                    lineForce += (-myGameManager.PartyControllerObj.transform.right * 0.5f) + (-myGameManager.PartyControllerObj.transform.forward) + (myGameManager.PartyControllerObj.transform.up * 0.3f);
                    rodRot = -myGameManager.myCameraObj.transform.right * 2 * myGameManager.myMiniGameManager.aimingStrength;
                    myGameManager.myMiniGameManager.forceTotal -= 2 * Time.deltaTime;
                    myGameManager.myMiniGameManager.myFishingLine.fallDampenTarg = 0;
                    myGameManager.myMiniGameManager.SoftPullRod();
                }

                if (RightArrow(false, true, "moving"))
                {
                    lineForce += (myGameManager.PartyControllerObj.transform.right * 0.5f) + (-myGameManager.PartyControllerObj.transform.forward) + (myGameManager.PartyControllerObj.transform.up * 0.3f);
                    rodRot = myGameManager.myCameraObj.transform.right * 2 * myGameManager.myMiniGameManager.aimingStrength;
                    myGameManager.myMiniGameManager.forceTotal -= 2 * Time.deltaTime;
                    myGameManager.myMiniGameManager.myFishingLine.fallDampenTarg = 0;
                    myGameManager.myMiniGameManager.SoftPullRod();
                }

                // The same held direction also steps the fish tumbler, but at most once per
                // fishingTimer period.
                if (LeftArrow(false, true, "moving") && fishingTimer < 0)
                {
                    myGameManager.myMiniGameManager.MoveFishTumbler(-1);
                    fishingTimer = 1;
                }

                if (RightArrow(false, true, "moving") && fishingTimer < 0)
                {
                    myGameManager.myMiniGameManager.MoveFishTumbler(1);
                    fishingTimer = 1;
                }

                if(myGameManager.hasUsedEnter == false)
                {
                    // Enter and held up do the same thing: the force is replaced, not added to, by
                    // a pull along the float-to-rod-tip direction plus 0.6 up, the rod tilts up by
                    // 2 and a catch is attempted. Neither runs while aiming to cast or while
                    // onLineTimer is positive.
                    if (myGameManager.myMiniGameManager.isAimingToCast == false && myGameManager.myMiniGameManager.onLineTimer <= 0)
                    {
                        if (Enter("menu") == true || EnterSingle("menu") == true)
                        {
                            Vector3 direction2 = myGameManager.myMiniGameManager.fishingRodLineNode.transform.position - myGameManager.myMiniGameManager.fishingRigid.transform.position;
                            direction2.Normalize();
                            lineForce = direction2 * 1 + myGameManager.PartyControllerObj.transform.up * 0.6f;
                            offsetRotMod = 2;
                            AttemptRodPrePull();
                        }
                    }
                }
                
                // Unlike Enter, this is read every frame the key is held, so the pre-pull repeats
                // for as long as up stays down.
                if (UpArrow(false, true, "moving"))
                {
                    if (myGameManager.myMiniGameManager.isAimingToCast == false && myGameManager.myMiniGameManager.onLineTimer <= 0)
                    {
                        Vector3 direction2 = myGameManager.myMiniGameManager.fishingRodLineNode.transform.position - myGameManager.myMiniGameManager.fishingRigid.transform.position;
                        direction2.Normalize();
                        lineForce = direction2 * 1 + myGameManager.PartyControllerObj.transform.up * 0.6f;
                        offsetRotMod = 2;
                        AttemptRodPrePull();
                    }
                }

                // Held down reels backward at half the drain rate of sideways steering and tilts
                // the rod down by 1.
                if (DownArrow(false, true, "moving"))
                {
                    if (myGameManager.myMiniGameManager.isAimingToCast == false)
                    {
                        lineForce += (-myGameManager.PartyControllerObj.transform.forward) + (myGameManager.PartyControllerObj.transform.up * 0.3f);
                        offsetRotMod = -1;
                        myGameManager.myMiniGameManager.forceTotal -= 1 * Time.deltaTime;
                    }
                }
            }

            if (myGameManager.hasUsedEscape == false)
            {
                if (ShowMenuExit("escape", "menu") == true)
                {
                    myGameManager.hasUsedEscape = true;
                    myGameManager.myMiniGameManager.EndFishing(true);
                }
            }

            // A returning fish overrides whatever input set: full force, a pull toward the rod
            // tip, and a rod turn three times faster (12 instead of 4).
            if(myGameManager.myMiniGameManager.isReturnFish == true)
            {
                Vector3 direction2 = myGameManager.myMiniGameManager.fishingRodLineNode.transform.position - myGameManager.myMiniGameManager.fishingRigid.transform.position;
                direction2.Normalize();
                myGameManager.myMiniGameManager.forceTotal = 1;
                lineForce = direction2 * 1 + myGameManager.PartyControllerObj.transform.up * 0.6f;
                offsetRotMod = 2;
                rodTurnSpeed = 12;
            }

            if (myGameManager.myMiniGameManager.isAimingFishingRod == true || myGameManager.myMiniGameManager.isReturnFish == true)
            {
                // lineDir works out to three camera-forward units plus rodRot, castRot and the
                // vertical offsetRotMod. With no input, it is camera forward plus castRot. The rod
                // eases toward it with the camera forward as its up vector.
                Vector3 lineDir = (myGameManager.myCameraObj.transform.forward * 4) + rodRot + myGameManager.myMiniGameManager.castRot + new Vector3(0, offsetRotMod, 0) - myGameManager.myCameraObj.transform.forward;
                lineDir.Normalize();
                myGameManager.myMiniGameManager.fishingRod.transform.rotation = Quaternion.Lerp(myGameManager.myMiniGameManager.fishingRod.transform.rotation, Quaternion.LookRotation(lineDir, myGameManager.myCameraObj.transform.forward), Time.deltaTime * rodTurnSpeed);
            }

            // Clamping before the recovery step keeps forceTotal in [0.15, 1]. Starting from 1,
            // holding left at 2 per second reaches the 0.15 floor after about 0.43 s.
            myGameManager.myMiniGameManager.forceTotal = Mathf.Clamp(myGameManager.myMiniGameManager.forceTotal, 0.15f, 1);

            // With no input force this frame, forceTotal eases back toward 1 at rate 4.
            if (lineForce == Vector3.zero)
            {
                myGameManager.myMiniGameManager.forceTotal = Mathf.Lerp(myGameManager.myMiniGameManager.forceTotal, 1, Time.deltaTime * 4);
            }

            // Steering pushes the float only while no fish is caught. The force is a velocity
            // change scaled by deltaTime × 100, so at 60 fps a pull adds lineForce × 3 ×
            // fishingSpeed × forceTotal × about 1.67.
            if (myGameManager.myMiniGameManager.caughtFish == null)
            {
                if (myGameManager.myMiniGameManager.canControlRigid == true && myGameManager.myMiniGameManager.isFloaterInWater == true && myGameManager.myMiniGameManager.returnFishingFloater == false)
                {
                    myGameManager.myMiniGameManager.fishingRigid.AddForce(lineForce * targetMotionSpeed * myGameManager.myMiniGameManager.fishingSpeed * myGameManager.myMiniGameManager.forceTotal * (Time.deltaTime * 100), ForceMode.VelocityChange);
                }

                if (myGameManager.myMiniGameManager.returnFishingFloater == true && myGameManager.myMiniGameManager.isAimingToCast == false)
                {
                    // A float being returned is moved straight toward the rod tip at 10 units per
                    // second instead of by force, and only while not aiming to cast.
                    myGameManager.myMiniGameManager.fishingRigid.transform.position = Vector3.MoveTowards(myGameManager.myMiniGameManager.fishingRigid.transform.position, myGameManager.myMiniGameManager.fishingRodLineNode.transform.position, Time.deltaTime * 10);
                }
            }
        }
    }

    /// <summary>
    /// Marks every button as having seen a release, so a first press is accepted even in contexts
    /// that need a release between presses. myVRController must be assigned by then.
    /// </summary>
    private void Start()
    {
        foreach (ManualButtons mb in myVRController.allManualButtons)
        {
            mb.hasRegisteredUpStroke = true;
        }
    }

    // Update is called once per frame
    void Update()
    {
        // Ages the VR cooldowns and copies the SteamVR states, so the VR checks inside the query
        // methods read current values.
        UpdateManualControls();
    }

    /// <summary>
    /// Runs shop navigation, the brain and skill screen toggles, and map-button shop opening and
    /// closing, but only while no exit menu, options or debug menu is active and
    /// isCryptmasterRunningOrAttemptingToRun() is false. Shop inputs share inventoryTimer, so each
    /// handled one blocks the next for 1 / inventoryScrollSpeed seconds.
    /// </summary>
    public void CheckAlwaysRunningInputs()
    {
        if (!myGameManager.isExitMenuAcitve && !myGameManager.myMenuManager.isOptionsActive && !myGameManager.myMenuManager.isDebugActive && !myGameManager.myCryptMaster.isCryptmasterRunningOrAttemptingToRun())
        {
            inventoryTimer -= Time.deltaTime * inventoryScrollSpeed;

            if (myGameManager.myInventory.isShopping == true && inventoryTimer <= 0)
            {
                if (LeftArrow(false, false, "menu") == true)
                {
                    myGameManager.myInventory.MoveShop(1, false);
                    inventoryTimer = 1;
                }

                if (RightArrow(false, false, "menu") == true)
                {
                    myGameManager.myInventory.MoveShop(0, false);
                    inventoryTimer = 1;
                }

                // Up and down accept held input here but are still paced by inventoryTimer; left
                // and right need a fresh press.
                if (UpArrow(false, true, "menu") == true)
                {
                    myGameManager.myInventory.MoveShop(2, false);
                    inventoryTimer = 1;
                }

                if (DownArrow(false, true, "menu") == true)
                {
                    myGameManager.myInventory.MoveShop(3, false);
                    inventoryTimer = 1;
                }

                if (myGameManager.hasUsedEnter == false)
                {
                    if (Enter("menu") == true || EnterSingle("menu") == true)
                    {
                        // Enter tries to cast the selected item and also restarts the timer.
                        myGameManager.myInventory.AttemptItemCast();
                        myGameManager.hasUsedEnter = true;
                        inventoryTimer = 1;
                    }
                }

                if (myGameManager.hasUsedEscape == false)
                {
                    if (ShowMenuExit("escape", "menu") == true)
                    {
                        // Because isShopping is now false, the map block at the end of this method
                        // takes its open-shop branch this frame, which needs its own map press.
                        myGameManager.myInventory.isShopping = false;
                        myGameManager.myInventory.ActivateShop(false);
                        myGameManager.hasUsedEscape = true;
                        inventoryTimer = 1;
                    }
                }
            }

            if (myGameManager.isIngamePaused("brain") == false)
            {
                // Equivalent to canShow1234 && (isInSpellCreationMode || !IsBlockedCheck(false,
                // false)): in spell creation mode the block check is skipped.
                if ((!myGameManager.IsBlockedCheck(false, false) && myGameManager.isInSpellCreationMode == false && myGameManager.canShow1234 == true) || (myGameManager.isInSpellCreationMode == true && myGameManager.canShow1234 == true))
                {
                    // usedJoypad records whether the joypad's left and right handling took this
                    // frame's input; if it did, escape is not checked.
                    bool usedJoypad = false;

                    if (myGameManager.myBrainController.isActive == true)  // Brain Screen active
                    {
                        if (usedJoypad == false)
                        {
                            if (myGameManager.myTestBot.useJoypad == true)
                            {
                                usedJoypad = myGameManager.myBrainController.CheckJoypadLeftRight();
                            }
                        }

                        if (myGameManager.hasUsedEscape == false)
                        {
                            if (usedJoypad == false)
                            {
                                if (ShowMenuExit("escape", "menu") == true)
                                {
                                    myGameManager.myBrainController.ProcessSpellCreationWindow(false, myGameManager.myBrainController.currentCharOpenID);
                                    myGameManager.hasUsedEscape = true;
                                }
                            }
                        }
                    }

                    // Each SkillButton call toggles spell creation for one character index from 0
                    // to 3. On the joypad, index 0 passes currentCharOpenID, so that button
                    // toggles whichever character is open; otherwise it opens character 0.
                    if (SkillButton(0) == true && myGameManager.editorBlock == false && myGameManager.myBrainController.blockClose == false)     // Skill Button for Joro
                    {
                        if (myGameManager.myTestBot.useJoypad == true)
                        {
                            myGameManager.myBrainController.ProcessSpellCreationWindow(!myGameManager.isInSpellCreationMode, myGameManager.myBrainController.currentCharOpenID);
                        }
                        else
                        {
                            myGameManager.myBrainController.ProcessSpellCreationWindow(!myGameManager.isInSpellCreationMode, 0);
                        }
                    }
                    if (SkillButton(1) == true && myGameManager.editorBlock == false && myGameManager.myBrainController.blockClose == false)      // Skill Button for Syn
                    {
                        myGameManager.myBrainController.ProcessSpellCreationWindow(!myGameManager.isInSpellCreationMode, 1);
                    }
                    if (SkillButton(2) == true && myGameManager.editorBlock == false && myGameManager.myBrainController.blockClose == false)      // Skill Button for Maz
                    {
                        myGameManager.myBrainController.ProcessSpellCreationWindow(!myGameManager.isInSpellCreationMode, 2);
                    }
                    if (SkillButton(3) == true && myGameManager.editorBlock == false && myGameManager.myBrainController.blockClose == false)      // Skill Button for Nix
                    {
                        myGameManager.myBrainController.ProcessSpellCreationWindow(!myGameManager.isInSpellCreationMode, 3);
                    }
                }
            }

            // The shop opens and closes through the map button only while the collectable icon is
            // visible and isCollectableDown is set.
            if (myGameManager.mySaveManager.isCollectableIconVisible == true && myGameManager.myMenuManager.isCollectableDown == true)
            {
                //Map Button
                if (myGameManager.myInventory.isShopping == true)    // Close Shopping
                {
                    bool alreadocloseChecked = false;

                    if (MapButton() == true && myGameManager.myInventory.canActivate == true)
                    {
                        // Reduces to !useJoypad || !isActiveDetecting, so a joypad user cannot
                        // close the shop with the map button while the virtual keyboard is
                        // detecting.
                        if ((myGameManager.myTestBot.useJoypad && myGameManager.myVirtualKeyboard.isActiveDetecting == false) || (!myGameManager.myTestBot.useJoypad) == true)
                        {
                            myGameManager.myInventory.ActivateShop(false);
                            alreadocloseChecked = true;
                        }
                    }

                    // alreadocloseChecked stops escape from closing the shop a second time after
                    // the map button already closed it.
                    if (myGameManager.hasUsedEscape == false)
                    {
                        if (alreadocloseChecked == false)
                        {
                            if (ShowMenuExit("escape", "menu") == true)
                            {
                                myGameManager.myInventory.ActivateShop(false);
                                alreadocloseChecked = true;
                                myGameManager.hasUsedEscape = true;
                            }
                        }
                    }
                }
                else if (MapButton() == true && myGameManager.myInventory.canActivate == true && myGameManager.IsBlockedCheck(false, false) == false)      // Open Shopping
                {
                    myGameManager.myInventory.ActivateShop(true);
                }
            }
        }
    }

    /// <summary>
    /// True when the save's enterToCollect option is on or the joypad is in use;
    /// CheckMovementInputs uses it to decide whether an enter press may call AttemptActiveWord.
    /// </summary>
    public bool CheckEnterToCollect()
    {
        bool teruMasuPressed = false;

        if(myGameManager.mySaveManager.enterToCollect == true || myGameManager.myTestBot.useJoypad == true)
        {
            teruMasuPressed = true;
        }

        return teruMasuPressed;
    }

    /// <summary>
    /// Turns at most one fresh direction press, or a move queued by CheckQueMovement, into a turn
    /// or a step per call and sets moveTimer. In spell mode, any direction instead breaks the spell
    /// entry text. Space or the Rewired enter action also asks every character HUD to close its
    /// skill display early.
    /// </summary>
    public void CheckMovementInputs()
    {
        // SkipText is checked before any guard, so it runs even while movement is blocked.
        if (SkipText() == true)
        {
            print("attempting early skill close");
            foreach (CharacterHUD ch in myGameManager.allCharacterUI)
            {
                ch.AttemptEarlySkillClose();
            }
        }

        if (myGameManager.blockMovement == false && myGameManager.isBlockingBetweenMovement == false && !CameraRotateKeyboardButton())
        {
            // Movement is read only when the party has reached its target and IsBlockedCheck(true,
            // false) is false.
            if ((myGameManager.isAtTarget && !myGameManager.IsBlockedCheck(true, false)) || (myGameManager.isQueingMovement && myGameManager.isAtTarget == true && myGameManager.IsBlockedCheck(true, false) == false && myGameManager.canQueMovement == true))
            {
                // With the virtual keyboard option on, movement waits until that keyboard stops
                // detecting.
                if ((myGameManager.myVirtualKeyboard.isActiveDetecting == false && myGameManager.myTestBot.useVirtualKeyboard == true) || (myGameManager.myTestBot.useVirtualKeyboard == false))
                {
                    if (myGameManager.moveTimer < 0)
                    {
                        if (myGameManager.hasUsedEnter == false && myGameManager.myEditManager.isActive == false)
                        {
                            // Either enter press calls AttemptActiveWord when CheckEnterToCollect
                            // is true, that is, when enterToCollect is set or the joypad is in
                            // use.
                            if (EnterSingle("menu") && CheckEnterToCollect() == true || Enter("menu") && CheckEnterToCollect() == true || (Enter("menu") && myGameManager.myTestBot.useJoypad))
                            {
                                myGameManager.AttemptActiveWord(false, "");
                            }
                        }

                        // didPress gives priority to left, then up, down and right, so only the
                        // first match acts. Each later arrow query is still evaluated after a
                        // match, so it can still set blockRot or mark a VR button completed.
                        bool didPress = false;

                        // Queued directions use codes 0 for left, 1 for up, 2 for down and 3 for
                        // right. Turns set moveTimer to 0.15 and steps set it to 0.1.
                        if ((LeftArrow(false, false, "moving") == true && didPress == false) || (myGameManager.isQueingMovement == true && myGameManager.queMovementDir == 0 && myGameManager.canQueMovement == true && didPress == false))
                        {
                            myGameManager.RotateLeft();
                            myGameManager.moveTimer = 0.15f;
                            didPress = true;
                        }
                        if ((UpArrow(false, true, "moving") == true && didPress == false) || (myGameManager.isQueingMovement == true && myGameManager.queMovementDir == 1 && myGameManager.canQueMovement == true && didPress == false))
                        {
                            myGameManager.ProcessCenterClick();
                            myGameManager.moveTimer = 0.1f;
                            didPress = true;
                        }
                        if ((DownArrow(false, true, "moving") == true && didPress == false) || (myGameManager.isQueingMovement == true && myGameManager.queMovementDir == 2 && myGameManager.canQueMovement == true && didPress == false))
                        {
                            myGameManager.ProcessBackwards();
                            myGameManager.moveTimer = 0.1f;
                            didPress = true;
                        }
                        if ((RightArrow(false, false, "moving") == true && didPress == false) || (myGameManager.isQueingMovement == true && myGameManager.queMovementDir == 3 && myGameManager.canQueMovement == true && didPress == false))
                        {
                            myGameManager.RotateRight();
                            myGameManager.moveTimer = 0.15f;
                            didPress = true;
                        }
                    }

                    // The queue is dropped on every pass through here, whether or not moveTimer
                    // let it act, so a queued move lasts only until the next call that clears the
                    // guards.
                    myGameManager.isQueingMovement = false;
                }
            }

            // This check sits outside the at-target guard, so a direction breaks spell entry even
            // while a move is still running.
            if (myGameManager.isInSpellMode == true && myGameManager.myCryptMaster.isCryptmasterRunningOrAttemptingToRun() == false && myGameManager.currentlyLoadedEnemy == null && myGameManager.isIngamePaused("") == false && myGameManager.myVirtualKeyboard.isActiveDetecting == false && myGameManager.blockActions == false)
            {
                if (LeftArrow(false, false, "moving") == true || RightArrow(false, false, "moving") == true || UpArrow(false, false, "moving") == true || DownArrow(false, false, "moving") == true)
                {
                    myGameManager.myTextManager.BreakSpellEntryText(1);
                }
            }
        }
    }

    /// <summary>
    /// Queues an up (1) or down (2) step for CheckMovementInputs when held up or down is read, or
    /// when _forceDir asks for _dir 1 or 2, and sets additionalSmoothing to 0.5. Nothing is queued
    /// while a move is already queued, so the first queued direction sticks. If up and down both
    /// arrive in one call, down overwrites up. Passing true as the first argument skips only the
    /// Rewired virtual-keyboard branch of the arrow queries.
    /// </summary>
    public void CheckQueMovement(bool _forceDir, int _dir)
    {
        if (myGameManager.IsBlockedCheck(true, false) == false && myGameManager.isQueingMovement == false && myGameManager.canQueMovement == true && myGameManager.isIngamePaused("") == false)
        {
            if (UpArrow(true, true, "moving") == true || (_forceDir == true && _dir == 1))
            {
                myGameManager.queMovementDir = 1;
                myGameManager.isQueingMovement = true;
                myGameManager.additionalSmoothing = 0.5f;
            }

            if (DownArrow(true, true, "moving") == true || (_forceDir == true && _dir == 2))
            {
                myGameManager.queMovementDir = 2;
                myGameManager.isQueingMovement = true;
                myGameManager.additionalSmoothing = 0.5f;
            }
        }
    }

    /// <summary>
    /// The VR "hear" entry counts in any mode. Rewired "hear" needs blockRot at or below 0, with or
    /// without the joypad. The Control keys are read only when neither the joypad nor Rewired is in
    /// use, so the joypad without Rewired has no non-VR path.
    /// </summary>
    public bool SpeechButton()
    {
        bool didPress = false;

        if(didPress == false)
        {
            didPress = CheckVRControl("hear", "menu");
        }

        if (didPress == false)
        {
            if (myGameManager.myTestBot.useJoypad == false)
            {
                if (myGameManager.myTestBot.useRewired == true)
                {
                    if (myGameManager.rewiredControl.GetButtonDown("hear") == true && didPress == false && myGameManager.blockRot <= 0)
                    {
                        didPress = true;
                    }
                }
                else
                {
                    if (Input.GetKeyDown(KeyCode.RightControl) == true || Input.GetKeyDown(KeyCode.LeftControl) == true)
                    {
                        didPress = true;
                    }
                }
            }
            else
            {
                if (myGameManager.myTestBot.useRewired == true)
                {
                    if (myGameManager.rewiredControl.GetButtonDown("hear") == true && didPress == false && myGameManager.blockRot <= 0)
                    {
                        didPress = true;
                    }
                }
            }
        }

        return didPress;
    }

    /// <summary>
    /// Checks the VR "skills" entry, then the Rewired brainScreen action or number key 1–4 (or
    /// keypad 1–4) for _charNumb, then a raycast click on that character's target. The VR check
    /// ignores _charNumb, so a VR skills press makes this true for every index asked until
    /// ClearVRControls runs.
    /// </summary>
    public bool SkillButton(int _charNumb)
    {
        bool didPress = false;

        if (didPress == false)
        {
            didPress = CheckVRControl("skills", "menu");
        }

        if (didPress == false)
        {
            if (myGameManager.myTestBot.useRewired == true)
            {
                if (_charNumb == 0)
                {
                    if (myGameManager.rewiredControl.GetButtonDown("brainScreenJoro") == true && didPress == false && myGameManager.blockRot <= 0)
                    {
                        didPress = true;
                    }
                }

                if (_charNumb == 1)
                {
                    if (myGameManager.rewiredControl.GetButtonDown("brainScreenSyn") == true && didPress == false && myGameManager.blockRot <= 0)
                    {
                        didPress = true;
                    }
                }

                if (_charNumb == 2)
                {
                    if (myGameManager.rewiredControl.GetButtonDown("brainScreenMaz") == true && didPress == false && myGameManager.blockRot <= 0)
                    {
                        didPress = true;
                    }
                }
                if (_charNumb == 3)
                {
                    if (myGameManager.rewiredControl.GetButtonDown("brainScreenNix") == true && didPress == false && myGameManager.blockRot <= 0)
                    {
                        didPress = true;
                    }
                }
            }
            else
            {
                if (_charNumb == 0)
                {
                    if ((Input.GetKeyDown(KeyCode.Alpha1) == true && didPress == false && myGameManager.blockRot <= 0) || (Input.GetKeyDown(KeyCode.Keypad1) == true && didPress == false && myGameManager.blockRot <= 0))
                    {
                        didPress = true;
                    }
                }

                if (_charNumb == 1)
                {
                    if ((Input.GetKeyDown(KeyCode.Alpha2) == true && didPress == false && myGameManager.blockRot <= 0) || (Input.GetKeyDown(KeyCode.Keypad2) == true && didPress == false && myGameManager.blockRot <= 0))
                    {
                        didPress = true;
                    }
                }

                if (_charNumb == 2)
                {
                    if ((Input.GetKeyDown(KeyCode.Alpha3) == true && didPress == false && myGameManager.blockRot <= 0) || (Input.GetKeyDown(KeyCode.Keypad3) == true && didPress == false && myGameManager.blockRot <= 0))
                    {
                        didPress = true;
                    }
                }
                if (_charNumb == 3)
                {
                    if ((Input.GetKeyDown(KeyCode.Alpha4) == true && didPress == false && myGameManager.blockRot <= 0) || (Input.GetKeyDown(KeyCode.Keypad4) == true && didPress == false && myGameManager.blockRot <= 0))
                    {
                        didPress = true;
                    }
                }
            }
        }


        if (didPress == false)
        {
            didPress = CheckVRControl("skills", "menu");
        }

        if (didPress == false)
        {
            // Maps index 0–3 to the raycast target name checked below.
            string useName = "";
            if (_charNumb == 0)
            {
                useName = "joro";
            }
            if (_charNumb == 1)
            {
                useName = "syn";
            }
            if (_charNumb == 2)
            {
                useName = "maz";
            }
            if (_charNumb == 3)
            {
                useName = "nix";
            }
            didPress = myGameManager.CheckRaycastClick(useName, "");
        }

        return didPress;
    }

    /// <summary>
    /// Checks VR "up_left" in _context first. On Rewired, a fresh moveUp while the virtual keyboard
    /// detects without mouse tracking resets its vertical value and sets blockRot to 1, provided
    /// _keyboardOnly is false and blockRot is clear. Otherwise moveUp counts on its press frame, or
    /// on every held frame when isHeld is set, without waiting for blockRot, and sets blockRot only
    /// for the joypad. On the keyboard path, the Up arrow or Shift+W counts.
    /// </summary>
    public bool UpArrow(bool _keyboardOnly, bool isHeld, string _context)
    {
        bool didPress = false;

        if (didPress == false)
        {
            didPress = CheckVRControl("up_left", _context);
        }

        if (didPress == false)
        {
            if (myGameManager.myTestBot.useRewired == true)
            {
                if (myGameManager.rewiredControl.GetButtonDown("moveUp") == true && myGameManager.myVirtualKeyboard.doesTrackMouse == false && didPress == false && _keyboardOnly == false && myGameManager.blockRot <= 0 && myGameManager.myVirtualKeyboard.isActiveDetecting == true)
                {
                    myGameManager.myVirtualKeyboard.vertical = 0;
                    myGameManager.blockRot = 1;
                    didPress = true;
                }

                if ((myGameManager.rewiredControl.GetButtonDown("moveUp") == true && didPress == false) || ((myGameManager.rewiredControl.GetButton("moveUp") == true && didPress == false) && isHeld == true))
                {
                    if (myGameManager.myTestBot.useJoypad == true)
                    {
                        myGameManager.blockRot = 1;
                    }
                    didPress = true;
                }
            }
            else
            {
                if (Input.GetKeyDown(KeyCode.UpArrow) == true || ((Input.GetKey(KeyCode.UpArrow) == true && didPress == false) && isHeld == true) || ((Input.GetKeyDown(KeyCode.W) == true && ShiftHold() == true) || ((Input.GetKey(KeyCode.W) == true && didPress == false) && isHeld == true && ShiftHold() == true)))
                {
                    didPress = true;
                }
            }
        }

        return didPress;
    }

    /// <summary>
    /// Either Shift key held, always false while the joypad is in use; the keyboard arrow queries
    /// need it for W, A, S and D.
    /// </summary>
    public bool ShiftHold()
    {
        bool didPress = false;

        if (myGameManager.myTestBot.useJoypad == false)
        {
            if (Input.GetKey(KeyCode.LeftShift) == true || Input.GetKey(KeyCode.RightShift) == true)
            {
                didPress = true;
            }
        }

        return didPress;
    }

    /// <summary>
    /// Same shape as UpArrow with "down_left" and moveDown, except that the virtual-keyboard branch
    /// also ignores frames where moveLeft or moveRight was pressed at the same time, so a diagonal
    /// tap is not taken as down.
    /// </summary>
    public bool DownArrow(bool _keyboardOnly, bool isHeld, string _context)
    {
        bool didPress = false;

        if (didPress == false)
        {
            didPress = CheckVRControl("down_left", _context);
        }

        if (didPress == false)
        {
            if (myGameManager.myTestBot.useRewired == true)
            {
                if (myGameManager.rewiredControl.GetButtonDown("moveDown") == true
                    && myGameManager.rewiredControl.GetButtonDown("moveLeft") == false
                    && myGameManager.rewiredControl.GetButtonDown("moveRight") == false
                    && myGameManager.myVirtualKeyboard.doesTrackMouse == false && didPress == false && _keyboardOnly == false && myGameManager.blockRot <= 0 && myGameManager.myVirtualKeyboard.isActiveDetecting == true)
                {
                    myGameManager.myVirtualKeyboard.vertical = 0;
                    myGameManager.blockRot = 1;
                    didPress = true;
                }

                if ((myGameManager.rewiredControl.GetButtonDown("moveDown") == true && didPress == false) || ((myGameManager.rewiredControl.GetButton("moveDown") == true && didPress == false) && isHeld == true))
                {
                    if (myGameManager.myTestBot.useJoypad == true)
                    {
                        myGameManager.blockRot = 1;
                    }
                    didPress = true;
                }
            }
            else
            {
                if (Input.GetKeyDown(KeyCode.DownArrow) == true || ((Input.GetKey(KeyCode.DownArrow) == true && didPress == false) && isHeld == true) || ((Input.GetKeyDown(KeyCode.S) == true && ShiftHold() == true) || ((Input.GetKey(KeyCode.S) == true && didPress == false) && isHeld == true && ShiftHold() == true)))
                {
                    didPress = true;
                }
            }
        }
        return didPress;
    }

    /// <summary>
    /// Space on the keyboard path, or the Rewired "enter" action, on its press frame only; no VR
    /// entry is consulted. Space also satisfies EnterSingle, so one keyboard press can do both.
    /// </summary>
    public bool SkipText()
    {
        bool didPress = false;

        if (didPress == false)
        {
            if (myGameManager.myTestBot.useRewired == true)
            {
                if (myGameManager.rewiredControl.GetButtonDown("enter") == true)
                {
                    didPress = true;
                }
            }
            else
            {
                if (Input.GetKeyDown(KeyCode.Space) == true)
                {
                    didPress = true;
                }
            }
        }
        return didPress;
    }

    /// <summary>
    /// Unlike UpArrow, the VR check waits for blockRot, and the Rewired press path needs both a
    /// clear blockRot and isHeld false. The held path ignores blockRot, and both Rewired paths set
    /// blockRot to 1. On the keyboard path, isHeld chooses the test: false needs a press-frame key
    /// (Left or Shift+A), true accepts any frame the key is down.
    /// </summary>
    public bool LeftArrow(bool _keyboardOnly, bool isHeld, string _context)
    {
        bool didPress = false;

        if (didPress == false && myGameManager.blockRot <= 0)
        {
            didPress = CheckVRControl("left_left", _context);
        }

        if (didPress == false)
        {
            if (myGameManager.myTestBot.useRewired == true)
            {
                if (myGameManager.rewiredControl.GetButtonDown("moveLeft") == true
                    && myGameManager.rewiredControl.GetButtonDown("moveUp") == false
                    && myGameManager.rewiredControl.GetButtonDown("moveDown") == false
                    && myGameManager.myVirtualKeyboard.doesTrackMouse == false && didPress == false && _keyboardOnly == false && myGameManager.blockRot <= 0 && myGameManager.myVirtualKeyboard.isActiveDetecting == true)
                {
                    myGameManager.myVirtualKeyboard.horizontal = 0;
                    didPress = true;
                    myGameManager.blockRot = 1;
                }

                if ((myGameManager.rewiredControl.GetButtonDown("moveLeft") == true && didPress == false && myGameManager.blockRot <= 0 && isHeld == false) || (myGameManager.rewiredControl.GetButton("moveLeft") == true && didPress == false && isHeld == true))
                {
                    didPress = true;
                    myGameManager.blockRot = 1;
                }
            }
            else
            {
                if ((Input.GetKeyDown(KeyCode.LeftArrow) == true && isHeld == false) || ((Input.GetKey(KeyCode.LeftArrow) == true && isHeld == true) || (Input.GetKeyDown(KeyCode.A) == true && ShiftHold() == true && isHeld == false) || (Input.GetKey(KeyCode.A) == true && ShiftHold() == true && isHeld == true)))
                {
                    didPress = true;
                }
            }
        }

        return didPress;
    }

    /// <summary>
    /// Mirrors LeftArrow with "right_left", moveRight, Right and Shift+D, except that its ordinary
    /// Rewired path sets blockRot to 0.5 instead of 1.
    /// </summary>
    public bool RightArrow(bool _keyboardOnly, bool isHeld, string _context)
    {
        bool didPress = false;

        if (didPress == false && myGameManager.blockRot <= 0)
        {
            didPress = CheckVRControl("right_left", _context);
        }

        if (didPress == false)
        {
            if (myGameManager.myTestBot.useRewired == true)
            {
                if (myGameManager.rewiredControl.GetButtonDown("moveRight") == true
                    && myGameManager.rewiredControl.GetButtonDown("moveUp") == false
                    && myGameManager.rewiredControl.GetButtonDown("moveDown") == false
                    && myGameManager.myVirtualKeyboard.doesTrackMouse == false && didPress == false && _keyboardOnly == false && myGameManager.blockRot <= 0 && myGameManager.myVirtualKeyboard.isActiveDetecting == true)
                {
                    myGameManager.myVirtualKeyboard.horizontal = 0;
                    didPress = true;
                    myGameManager.blockRot = 1;
                }

                if ((myGameManager.rewiredControl.GetButtonDown("moveRight") == true && didPress == false && myGameManager.blockRot <= 0 && isHeld == false) || (myGameManager.rewiredControl.GetButton("moveRight") == true && didPress == false && isHeld == true))
                {
                    didPress = true;
                    myGameManager.blockRot = 0.5f;
                }
            }
            else
            {
                if ((Input.GetKeyDown(KeyCode.RightArrow) == true && isHeld == false) || ((Input.GetKey(KeyCode.RightArrow) == true && isHeld == true) || (Input.GetKeyDown(KeyCode.D) == true && ShiftHold() == true && isHeld == false) || (Input.GetKey(KeyCode.D) == true && ShiftHold() == true && isHeld == true)))
                {
                    didPress = true;
                }
            }
        }

        return didPress;
    }

    /// <summary>
    /// Checks both VR backspace entries, left first. On Rewired it then takes the "backspace"
    /// action, or a right-click while the virtual keyboard is detecting and tracking the mouse; on
    /// the keyboard path only Backspace counts.
    /// </summary>
    public bool BackSpace()
    {
        bool didPress = false;

        if (didPress == false)
        {
            didPress = CheckVRControl("backspaceleft", "menu");
        }

        if (didPress == false)
        {
            didPress = CheckVRControl("backspaceright", "menu");
        }

        if (didPress == false)
        {
            if (myGameManager.myTestBot.useRewired == true)
            {
                if (myGameManager.rewiredControl.GetButtonDown("backspace") == true && didPress == false)
                {
                    didPress = true;
                }
                // A right-click counts as backspace only while the virtual keyboard is tracking
                // the mouse.
                if (myGameManager.myVirtualKeyboard.isActiveDetecting == true && myGameManager.myVirtualKeyboard.doesTrackMouse == true && Input.GetMouseButtonDown(1) == true && didPress == false)
                {
                    didPress = true;
                }
                if (myGameManager.myVirtualKeyboard.isActiveDetecting == true && myGameManager.myVirtualKeyboard.doesTrackMouse == false && didPress == false && myGameManager.rewiredControl.GetButtonDown("backspace") == true)
                {
                    didPress = true;
                }
            }
            else
            {
                if (Input.GetKeyDown(KeyCode.Backspace) == true)
                {
                    didPress = true;
                }
            }
        }
        return didPress;
    }

    /// <summary>
    /// VR "entersingleright", Rewired "enterSingle" or the Space key; the Rewired and keyboard
    /// paths count only on the press frame.
    /// </summary>
    public bool EnterSingle(string _context)
    {
        bool didPress = false;

        if (didPress == false)
        {
            didPress = CheckVRControl("entersingleright", _context);
        }

        if (didPress == false)
        {
            if (myGameManager.myTestBot.useRewired == true)
            {
                if (myGameManager.rewiredControl.GetButtonDown("enterSingle") == true)
                {
                    didPress = true;
                }
            }
            else
            {
                if (Input.GetKeyDown(KeyCode.Space) == true && didPress == false)
                {
                    didPress = true;
                }
            }
        }
        return didPress;
    }

    /// <summary>
    /// VR "enterright", Rewired "enter", or Return or keypad Enter on the keyboard path. Under
    /// SteamVR, "enterright" follows the right trigger, which also feeds "brainright".
    /// </summary>
    public bool Enter(string _context)
    {
        bool didPress = false;

        if (didPress == false)
        {
            didPress = CheckVRControl("enterright", _context);
        }

        if (didPress == false)
        {
            if (myGameManager.myTestBot.useRewired == true)
            {
                if (myGameManager.rewiredControl.GetButtonDown("enter") == true && didPress == false)
                {
                    didPress = true;
                }
            }
            else
            {
                if (Input.GetKeyDown(KeyCode.Return) == true && didPress == false || Input.GetKeyDown(KeyCode.KeypadEnter) == true && didPress == false)
                {
                    didPress = true;
                }
            }
        }
        return didPress;
    }

    /// <summary>
    /// Stops at the first source that reports a press: VR "map", then Rewired "mapScreen" or Tab,
    /// then a raycast click on the "map" target.
    /// </summary>
    public bool MapButton()
    {
        bool didPress = false;

        if (didPress == false)
        {
            didPress = CheckVRControl("map", "menu");
        }

        if (didPress == false)
        {
            if (myGameManager.myTestBot.useRewired == true)
            {
                if (myGameManager.rewiredControl.GetButtonDown("mapScreen") == true)
                {
                    didPress = true;
                }
            }
            else
            {
                if (Input.GetKeyDown(KeyCode.Tab) == true)
                {
                    didPress = true;
                }
            }
        }

        if (didPress == false)
        {
            didPress = myGameManager.CheckRaycastClick("map", "");
        }

        return didPress;
    }

    /// <summary>
    /// Returns true when none of the listed keys or actions was pressed this frame. The keyboard
    /// list also covers Delete, Space and a held Shift; the Rewired list has its own set of actions
    /// and does not look at Shift.
    /// </summary>
    public bool NoBlockedKeys()
    {
        bool didPress = false;

        if (myGameManager.myTestBot.useRewired == true)
        {
            if (myGameManager.rewiredControl.GetButtonDown("enter") == false
                && myGameManager.rewiredControl.GetButtonDown("escape") == false
                && myGameManager.rewiredControl.GetButtonDown("mapScreen") == false
                && myGameManager.rewiredControl.GetButtonDown("inventoryScreen") == false
                && myGameManager.rewiredControl.GetButtonDown("brainScreenJoro") == false
                && myGameManager.rewiredControl.GetButtonDown("brainScreenSyn") == false
                && myGameManager.rewiredControl.GetButtonDown("brainScreenMaz") == false
                && myGameManager.rewiredControl.GetButtonDown("brainScreenNix") == false
                && myGameManager.rewiredControl.GetButtonDown("moveUp") == false
                && myGameManager.rewiredControl.GetButtonDown("moveDown") == false
                && myGameManager.rewiredControl.GetButtonDown("moveLeft") == false
                && myGameManager.rewiredControl.GetButtonDown("moveRight") == false
                && myGameManager.rewiredControl.GetButtonDown("backspace") == false)
            {
                didPress = true;
            }
        }
        else
        {
            if (Input.GetKeyDown(KeyCode.Return) == false
                && Input.GetKeyDown(KeyCode.Escape) == false
                && Input.GetKeyDown(KeyCode.Tab) == false
                && ShiftHold() == false
                && Input.GetKeyDown(KeyCode.Alpha1) == false
                && Input.GetKeyDown(KeyCode.Alpha2) == false
                && Input.GetKeyDown(KeyCode.Alpha3) == false
                && Input.GetKeyDown(KeyCode.Alpha4) == false
                && Input.GetKeyDown(KeyCode.UpArrow) == false
                && Input.GetKeyDown(KeyCode.DownArrow) == false
                && Input.GetKeyDown(KeyCode.LeftArrow) == false
                && Input.GetKeyDown(KeyCode.RightArrow) == false
                && Input.GetKeyDown(KeyCode.Backspace) == false
                && Input.GetKeyDown(KeyCode.Delete) == false
                && Input.GetKeyDown(KeyCode.Space) == false)
            {
                didPress = true;
            }
        }

        return didPress;
    }

    /// <summary>
    /// True when MainGameState is not 1, the virtual keyboard is detecting, the overworld is
    /// active, or a card game, potion, tumbler or shop is active; false only when none of these
    /// holds.
    /// </summary>
    bool IsMenuEntry()
    {
        bool menuEntryActive = false;

        if (myGameManager.MainGameState != 1)
        {
            menuEntryActive = true;
        }
        if (myGameManager.myVirtualKeyboard.isActiveDetecting == true)
        {
            menuEntryActive = true;
        }
        if (myGameManager.myOverworld.isActive == true)
        {
            menuEntryActive = true;
        }
        if (myGameManager.myMiniGameManager.isCarding == true || myGameManager.myInventory.isPotionActive == true || myGameManager.myMiniGameManager.isTumbling == true || myGameManager.myInventory.isShopping == true)
        {
            menuEntryActive = true;
        }

        return menuEntryActive;
    }

    /// <summary>
    /// Finishes each VR press that CheckVRControl marked completed. It starts the cooldown chosen
    /// by the matching context, clears the completed flag and requires a new release before a
    /// non-holdable context accepts the button again. Until this runs, CheckVRControl keeps
    /// reporting the same press, since it sets no cooldown itself.
    /// </summary>
    public void ClearVRControls()
    {
        foreach (ManualButtons mb in myVRController.allManualButtons)
        {
            if (mb.simpleCompleted == true)
            {
                mb.simpleCooldown = mb.simpleTargCooldowm;
                mb.simpleCompleted = false;
                mb.hasRegisteredUpStroke = false;
            }
        }
    }

    /// <summary>
    /// Takes the first entry named _button that is activated and off cooldown, then looks for a
    /// context equal to _context. A match reports a press when the context allows holding or a
    /// release was seen since the last press, and it stores that context's alternateCooldown for
    /// ClearVRControls. Only that first qualifying entry is examined. A missing context, or a held
    /// button in a non-holdable context, gives false.
    /// </summary>
    bool CheckVRControl(string _button, string _context)
    {
        bool didPress = false;

        foreach (ManualButtons mb in myVRController.allManualButtons)
        {
            if (mb.vrButtonName == _button)
            {
                if (mb.isActivatedSimple == true && mb.simpleCooldown <= 0)
                {
                    bool foundContext = false;

                    if (mb.allSimpleControlContexts.Count > 0)
                    {
                        foreach (ControlContext cc in mb.allSimpleControlContexts)
                        {
                            if (cc.context == _context)
                            {
                                foundContext = true;
                                // Example: in a context with canBeHeld false, a trigger still held
                                // after ClearVRControls ran has hasRegisteredUpStroke false and is
                                // refused until SetVRControlSimple sees it released.
                                if (cc.canBeHeld == false && mb.hasRegisteredUpStroke == false)
                                {

                                }
                                else
                                {
                                    // The cooldown is not started here; it is stored for
                                    // ClearVRControls to apply.
                                    mb.simpleTargCooldowm = cc.alternateCooldown;
                                    mb.simpleCompleted = true;
                                    didPress = true;
                                }

                                break;
                            }
                        }
                    }

                    if (foundContext == true)
                    {
                        break;
                    }

                    break;
                }
            }
        }

        return didPress;
    }

    /// <summary>
    /// Writes the held, pressed-this-frame and released-this-frame states into the first entry
    /// named _button. A release sets hasRegisteredUpStroke, which ClearVRControls clears after each
    /// reported press.
    /// </summary>
    public void SetVRControlSimple(string _button, bool _active, bool _down, bool _up, float _addCooldown)
    {
        foreach (ManualButtons mb in myVRController.allManualButtons)
        {
            if (mb.vrButtonName == _button)
            {
                mb.isActivatedSimple = _active;
                mb.isDownSimple = _down;
                mb.isUpSimple = _up;
                if(_up == true && mb.hasRegisteredUpStroke == false)
                {
                    mb.hasRegisteredUpStroke = true;
                }
                break;
            }
        }
    }

    /// <summary>
    /// Reads Rewired "joypadBrainLeft" whatever useRewired says, or the VR "brainleft" entry, which
    /// follows the left trigger under SteamVR, and never sets blockRot. The VR check runs before
    /// the blockRot test, so it can mark the entry completed on a frame whose result is then thrown
    /// away.
    /// </summary>
    public bool Brainleft()
    {
        bool didPress = false;

        if (myGameManager.rewiredControl.GetButtonDown("joypadBrainLeft") == true && myGameManager.blockRot <= 0 || CheckVRControl("brainleft", "menu") == true && myGameManager.blockRot <= 0)
        {
            didPress = true;
        }

        return didPress;
    }

    /// <summary>
    /// Mirror of Brainleft with "joypadBrainRight" and the VR "brainright" entry, which the right
    /// trigger feeds alongside "enterright".
    /// </summary>
    public bool BrainRight()
    {
        bool didPress = false;

        if (myGameManager.rewiredControl.GetButtonDown("joypadBrainRight") == true && myGameManager.blockRot <= 0 || CheckVRControl("brainright", "menu") == true && myGameManager.blockRot <= 0)
        {
            didPress = true;
        }

        return didPress;
    }

    /// <summary>
    /// On each frame, every cooldown drops by deltaTime × 0.15 plus joypadSensitivity / 100, and
    /// the sensitivity part is not scaled by time. Example: sensitivity 50 at 60 fps lowers a
    /// cooldown by about 0.0025 + 0.5 = 0.5025 a frame, so a cooldown of 1 ends after two frames.
    /// The SteamVR states are then copied into fixed entry names.
    /// </summary>
    public void UpdateManualControls()
    {
        float sensiAdder = myGameManager.mySaveManager.joypadSensitivity / 100f;
        foreach (ManualButtons mb in myVRController.allManualButtons)
        {
            // Cooldowns may run well below zero; CheckVRControl only needs them at or below 0.
            mb.simpleCooldown -= Time.deltaTime * 0.15f + sensiAdder;
        }

        // Without an active SteamVR session, or with useSteamVR off, the entries are not written,
        // so they keep their last states.
        if (SteamVR.active == true && useSteamVR == true)
        {
            SetVRControlSimple("backspaceleft", s_triggerL.GetState(inputSourceAny), s_triggerL.GetStateDown(inputSourceAny), s_triggerL.GetStateUp(inputSourceAny), 0);
            SetVRControlSimple("brainleft", s_triggerL.GetState(inputSourceAny), s_triggerL.GetStateDown(inputSourceAny), s_triggerL.GetStateUp(inputSourceAny), 0);

            SetVRControlSimple("enterright", s_triggerR.GetState(inputSourceAny), s_triggerR.GetStateDown(inputSourceAny), s_triggerR.GetStateUp(inputSourceAny), 0);
            SetVRControlSimple("brainright", s_triggerR.GetState(inputSourceAny), s_triggerR.GetStateDown(inputSourceAny), s_triggerR.GetStateUp(inputSourceAny), 0);

            SetVRControlSimple("hear", s_x.GetState(inputSourceAny), s_x.GetStateDown(inputSourceAny), s_x.GetStateUp(inputSourceAny), 0);
            SetVRControlSimple("map", s_y.GetState(inputSourceAny), s_y.GetStateDown(inputSourceAny), s_y.GetStateUp(inputSourceAny), 0);

            SetVRControlSimple("entersingleright", s_a.GetState(inputSourceAny), s_a.GetStateDown(inputSourceAny), s_a.GetStateUp(inputSourceAny), 0);
            SetVRControlSimple("backspaceright", s_b.GetState(inputSourceAny), s_b.GetStateDown(inputSourceAny), s_b.GetStateUp(inputSourceAny), 0);

            SetVRControlSimple("escapeleft", s_escape.GetState(inputSourceAny), s_escape.GetStateDown(inputSourceAny), s_escape.GetStateUp(inputSourceAny), 0);
            SetVRControlSimple("startjoypad", s_start.GetState(inputSourceAny), s_start.GetStateDown(inputSourceAny), s_start.GetStateUp(inputSourceAny), 0);

            SetVRControlSimple("skills", s_skills.GetState(inputSourceAny), s_skills.GetStateDown(inputSourceAny), s_skills.GetStateUp(inputSourceAny), 0);

            SetVRControlSimple("up_left", s_up.GetState(inputSourceAny), s_up.GetStateDown(inputSourceAny), s_up.GetStateUp(inputSourceAny), 0);
            SetVRControlSimple("down_left", s_down.GetState(inputSourceAny), s_down.GetStateDown(inputSourceAny), s_down.GetStateUp(inputSourceAny), 0);
            SetVRControlSimple("left_left", s_left.GetState(inputSourceAny), s_left.GetStateDown(inputSourceAny), s_left.GetStateUp(inputSourceAny), 0);
            SetVRControlSimple("right_left", s_right.GetState(inputSourceAny), s_right.GetStateDown(inputSourceAny), s_right.GetStateUp(inputSourceAny), 0);
        }
    }

    /// <summary>
    /// Accepts VR "escapeleft" or "backspaceright", Rewired "escape" or the Escape key. Every path
    /// needs blockSpellStart at or below 0, except Rewired with the joypad.
    /// </summary>
    public bool MenuCancel()
    {
        bool didPress = false;

        if (didPress == false && myGameManager.blockSpellStart <= 0)
        {
            didPress = CheckVRControl("escapeleft", "menu");
        }

        if (didPress == false && myGameManager.blockSpellStart <= 0)
        {
            didPress = CheckVRControl("backspaceright", "menu");
        }

        if (didPress == false)
        {
            if (myGameManager.myTestBot.useRewired == true)
            {
                if (myGameManager.myTestBot.useJoypad == true)
                {
                    if (myGameManager.rewiredControl.GetButtonDown("escape") == true)
                    {
                        didPress = true;
                    }
                }
                else
                {
                    if (myGameManager.rewiredControl.GetButtonDown("escape") == true && myGameManager.blockSpellStart <= 0)
                    {
                        didPress = true;
                    }
                }
            }
            else
            {
                if (Input.GetKeyDown(KeyCode.Escape) == true && myGameManager.blockSpellStart <= 0)
                {
                    didPress = true;
                }
            }
        }

        return didPress;
    }

    /// <summary>
    /// Only the Delete key on its press frame, with no VR, Rewired or joypad path; NoBlockedKeys
    /// also treats Delete as a blocked key.
    /// </summary>
    public bool VRToggleButton()
    {
        bool didPress = false;

        if (Input.GetKeyDown(KeyCode.Delete) == true)
        {
            didPress = true;
        }

        return didPress;
    }

    /// <summary>
    /// Rewired "macroMapScreen" or the 5 key on its press frame; no VR entry is checked.
    /// </summary>
    public bool ToggleMacroMapButton()
    {
        bool didPress = false;

        if (didPress == false)
        {
            if (myGameManager.myTestBot.useRewired == true)
            {
                if (myGameManager.rewiredControl.GetButtonDown("macroMapScreen") == true)
                {
                    didPress = true;
                }
            }
            else
            {
                if (Input.GetKeyDown(KeyCode.Alpha5) == true)
                {
                    didPress = true;
                }
            }
        }
        return didPress;
    }

    /// <summary>
    /// Like MenuCancel, but without the VR backspace entry, and the keyboard Escape path ignores
    /// blockSpellStart. _context goes to the VR check, so the escape entry's settings for that
    /// context apply.
    /// </summary>
    public bool ShowMenuExit(string _vKeyName, string _context)
    {
        bool didPress = false;

        if (didPress == false && myGameManager.blockSpellStart <= 0)
        {
            didPress = CheckVRControl("escapeleft", _context);
        }

        if (didPress == false)
        {
            if (myGameManager.myTestBot.useRewired == true)
            {
                if (myGameManager.myTestBot.useJoypad == true)
                {
                    if (myGameManager.rewiredControl.GetButtonDown("escape") == true)
                    {
                        didPress = true;
                    }
                }
                else
                {
                    if (myGameManager.rewiredControl.GetButtonDown("escape") == true && myGameManager.blockSpellStart <= 0)
                    {
                        didPress = true;
                    }
                }
            }
            else
            {
                if (Input.GetKeyDown(KeyCode.Escape) == true)
                {
                    didPress = true;
                }
            }
        }

        return didPress;
    }

    /// <summary>
    /// Accepts the VR enter entries, Rewired enter or enterSingle, or Return on the keyboard path
    /// (not keypad Enter or Space), all only while blockRot is clear. It reads blockRot but never
    /// sets it.
    /// </summary>
    public bool MenuEnter(string _context)
    {
        bool didPress = false;

        if (didPress == false && myGameManager.blockRot <= 0)
        {
            didPress = CheckVRControl("enterright", _context);
        }

        if (didPress == false && myGameManager.blockRot <= 0)
        {
            didPress = CheckVRControl("entersingleright", _context);
        }

        if (didPress == false)
        {
            if (myGameManager.myTestBot.useRewired == true)
            {
                if ((myGameManager.rewiredControl.GetButtonDown("enter") == true && didPress == false && myGameManager.blockRot <= 0) || (myGameManager.rewiredControl.GetButtonDown("enterSingle") && didPress == false && myGameManager.blockRot <= 0))
                {
                    didPress = true;
                }
            }
            else
            {
                if (Input.GetKeyDown(KeyCode.Return) == true && myGameManager.blockRot <= 0)
                {
                    didPress = true;
                }
            }
        }

        return didPress;
    }

    /// <summary>
    /// Accepts VR "startjoypad" while blockRot is clear, a Rewired "startjoypad" press while the
    /// menu manager's "joypad" mode is active, or a raycast click on "mainmenu" in its "joypad"
    /// variant. The Rewired action is read whatever useRewired says.
    /// </summary>
    public bool JoypadStartKey()
    {
        bool didPress = false;

        if (didPress == false && myGameManager.blockRot <= 0)
        {
            didPress = CheckVRControl("startjoypad", "menu");
        }

        if (didPress == false)
        {
            if ((myGameManager.rewiredControl.GetButtonDown("startjoypad") && myGameManager.blockRot <= 0 && myGameManager.myMenuManager.CheckModeActive("joypad")) || (myGameManager.rewiredControl.GetButtonDown("startjoypad") && myGameManager.blockRot <= 0 && myGameManager.myMenuManager.CheckModeActive("joypad")) || myGameManager.CheckRaycastClick("mainmenu", "joypad"))
            {
                didPress = true;
            }
        }

        return didPress;
    }

    /// <summary>
    /// Keyboard counterpart of JoypadStartKey: Rewired "startkeyboard" while "keyboard" mode is
    /// active, or the keyboard raycast click; no VR entry is checked.
    /// </summary>
    public bool KeyboardStartKey()
    {
        bool didPress = false;

        if (didPress == false)
        {
            if ((myGameManager.rewiredControl.GetButtonDown("startkeyboard") && myGameManager.blockRot <= 0 && myGameManager.myMenuManager.CheckModeActive("keyboard")) || myGameManager.CheckRaycastClick("mainmenu", "keyboard"))
            {
                didPress = true;
            }
        }

        return didPress;
    }

    /// <summary>
    /// Points the fingers at consecutive letters from currentHover, clamped to the last letter,
    /// then moves each finger over its letter. currentHover must index the list. Example: 5
    /// letters, currentHover 3 and 3 fingers give letters 3, 4 and 4; the third finger shares
    /// letter 4, so it gets fingerHeightAdder 1 while the others get 0.05.
    /// </summary>
    void UpdateFingers()
    {
        // Limit applied to each component of fingerRot.
        float editLimit = 15;

        if (myGameManager.myTextManager.allLootLetters[myGameManager.currentHover] != null)
        {
            int rotAdder = 0;
            // rotAdder is each finger's offset from currentHover; it is stored as myHover and
            // drives the tilt below.
            foreach (GameManager.Fingers q in myGameManager.allFingers)
            {
                int storeHover = Mathf.Clamp(myGameManager.currentHover + rotAdder, 0, myGameManager.myTextManager.allLootLetters.Count - 1);

                AnimatedLetter wordletter = myGameManager.myTextManager.allLootLetters[storeHover];

                if (wordletter != null)
                {
                    foreach (AnimatedLetter al in myGameManager.myTextManager.allLootLetters)
                    {
                        if (al == wordletter)
                        {
                            q.myLetter = al;
                            q.myHover = rotAdder;
                            break;
                        }
                    }
                }
                rotAdder++;
            }
        }

        List<AnimatedLetter> usedLetters = new List<AnimatedLetter>();
        foreach (GameManager.Fingers f in myGameManager.allFingers)
        {
            if (f.myLetter != null)
            {
                if (!usedLetters.Contains(f.myLetter))
                {
                    usedLetters.Add(f.myLetter);
                    f.fingerHeightAdder = 0.05f;
                }
                else
                {
                    f.fingerHeightAdder = 1f;
                }

                // The tilt grows with the finger's offset from half the letter count. With 6
                // letters, myHover 0 gives (-15, 18, 0), which the clamp turns into (-15, 15, 0).
                f.fingerRot = new Vector3((f.myHover - myGameManager.myTextManager.allLootLetters.Count / 2f) * 5, (f.myHover - myGameManager.myTextManager.allLootLetters.Count / 2f) * -6, 0);

                f.fingerRot = new Vector3(Mathf.Clamp(f.fingerRot.x, -editLimit, editLimit), Mathf.Clamp(f.fingerRot.y, -editLimit, editLimit), Mathf.Clamp(f.fingerRot.z, -editLimit, editLimit));
                // Eases the finger toward the letter's x, at height 0.8 plus the adder, on the
                // letter container's z, closing about 11 × deltaTime of the gap each frame.
                f.lootWorldObj.transform.localPosition = Vector3.Lerp(f.lootWorldObj.transform.position, new Vector3(f.myLetter.transform.position.x, 0.8f + f.fingerHeightAdder, myGameManager.myTextManager.lootTextContainer.transform.position.z), Time.deltaTime * 11);
                f.fingerHeightAdder = Mathf.Lerp(f.fingerHeightAdder, 0.01f, Time.deltaTime);
            }
        }
    }

    /// <summary>
    /// Runs the letter-picking screen: left and right move currentHover, the fingers follow, the
    /// letters are laid out and scaled, and a confirm press or auto-loot hands on the choice.
    /// _isLoot picks the layout and scaling, while the confirm branch follows isLooting. Once
    /// hasSelectedHover is set on confirm, calls do nothing, so each pick is taken once.
    /// </summary>
    public void SelectHover(bool _isLoot)
    {
        if (myGameManager.hasSelectedHover == false)
        {
            if (myGameManager.isIngamePaused("hover") == false)
            {
                if (myGameManager.myTextManager.allLootLetters.Count > 0)
                {
                    // Only active fingers count toward the width of the selection window.
                    int fingerCount = 0;
                    foreach (GameManager.Fingers f in myGameManager.allFingers)
                    {
                        if (f.isActive == true)
                        {
                            fingerCount++;
                        }
                    }


                    // currentHover stops at the count minus the active fingers, so those fingers
                    // never run past the end. With 6 letters and 2 active fingers, hovers 0 to 4
                    // are allowed, and 4 covers letters 4 and 5.
                    if (myGameManager.myControlManager.RightArrow(false, false, "menu") && myGameManager.currentHover < myGameManager.myTextManager.allLootLetters.Count - fingerCount)
                    {
                        myGameManager.currentHover++;
                        myGameManager.blockRot = 0.5f;
                        myGameManager.myAudioManager.PlayPoolAudio("uiLeftRightPool");
                    }

                    if (myGameManager.myControlManager.LeftArrow(false, false, "menu") && myGameManager.currentHover > 0)
                    {
                        myGameManager.currentHover--;
                        myGameManager.blockRot = 0.5f;
                        myGameManager.myAudioManager.PlayPoolAudio("uiLeftRightPool");
                    }

                    UpdateFingers();

                    // storeAdder counts every slot, null ones included, so gaps keep their
                    // spacing.
                    int storeAdder = 0;
                    foreach (AnimatedLetter al in myGameManager.myTextManager.allLootLetters)
                    {
                        if (al != null)
                        {
                            bool runScaleUp = false;
                            foreach (GameManager.Fingers f in myGameManager.allFingers)
                            {
                                if (f.isActive == true && f.myLetter != null && f.myLetter == al)
                                {
                                    runScaleUp = true;
                                    break;
                                }
                            }

                            if (_isLoot == true)
                            {
                                // The loot layout is fixed at x = i × 0.25 − count × 0.125, so 4
                                // letters sit at −0.5, −0.25, 0 and 0.25 from the container.
                                al.transform.position = new Vector3(storeAdder * 0.125f - myGameManager.myTextManager.allLootLetters.Count / 2f * 0.25f + storeAdder * 0.25f / 2, 0, 0) + myGameManager.myTextManager.lootTextContainer.transform.position;
                            }
                            else
                            {
                                // The two count terms cancel, leaving x = (i − currentHover) ×
                                // 0.45. The hovered letter slides to the container's x, its
                                // neighbours sit 0.45 apart, and positions ease in at 5 ×
                                // deltaTime.
                                Vector3 storePos = new Vector3((storeAdder + -myGameManager.currentHover) * 0.3f - myGameManager.myTextManager.allLootLetters.Count / 2f * 0.3f + (storeAdder + -myGameManager.currentHover) * 0.3f / 2 + myGameManager.myTextManager.allLootLetters.Count / 2f * 0.3f, 0, 0) + myGameManager.myTextManager.lootTextContainer.transform.position;
                                al.transform.position = Vector3.Lerp(al.transform.position, storePos, Time.deltaTime * 5);
                            }

                            if (runScaleUp == true)
                            {
                                // Letters under an active finger are enlarged. In the level-up
                                // layout, the stored character's temporary name text also shows
                                // the letter in upper case, and the same text is saved as
                                // savedCurrLootName.
                                if (_isLoot == true)
                                {
                                    al.baseScale = new Vector3(5.2f, 4.6f, 4f);
                                }
                                else
                                {
                                    al.baseScale = new Vector3(5f, 5f, 5f);
                                    al.myRend.gameObject.SetActive(true);
                                    if (myGameManager.storedLevelUpChar != null && myGameManager.storedLevelUpChar.levelUpTempName != null)
                                    {
                                        myGameManager.storedLevelUpChar.levelUpTempName.myText.text = al.storedChar.ToUpper();
                                        myGameManager.storedLevelUpChar.levelUpTempName.myText.color = Color.white;
                                        myGameManager.myTextManager.savedCurrLootName = al.storedChar.ToUpper();
                                    }

                                }
                            }
                            else
                            {
                                // Every other letter goes back to scale 3 and stays shown in both
                                // layouts.
                                al.baseScale = Vector3.one * 3;

                                if (_isLoot == true)
                                {
                                    al.myRend.gameObject.SetActive(true);
                                }
                                else
                                {
                                    al.myRend.gameObject.SetActive(true);
                                }
                            }
                        }

                        storeAdder++;
                    }

                    if (_isLoot == true)
                    {
                        if (myGameManager.storedLevelUpChar != null)
                        {
                            myGameManager.storedLevelUpChar.myPortraitHead.myAnimator.SetBool("isSkillsActive", true);
                        }
                    }

                    // With doesAutoLootAll set this confirms at once, without a key; otherwise
                    // Enter or EnterSingle confirms. hasSelectedHover is set first, so later calls
                    // return early until it is cleared.
                    if ((myGameManager.myControlManager.Enter("menu") == true && myGameManager.mySaveManager.doesAutoLootAll == false) || (myGameManager.myControlManager.EnterSingle("menu") == true && myGameManager.mySaveManager.doesAutoLootAll == false) || (myGameManager.mySaveManager.doesAutoLootAll == true))
                    {
                        myGameManager.hasSelectedHover = true;

                        if (myGameManager.isLooting == true)
                        {
                            myGameManager.myAudioManager.PlayPoolAudio("uiSelectPool");
                            // Only letters under active fingers are looted, and isCombatLooting is
                            // passed through unchanged.
                            List<AnimatedLetter> allLootLetters = new List<AnimatedLetter>();
                            foreach (GameManager.Fingers f in myGameManager.allFingers)
                            {
                                if (f.myLetter != null && f.isActive == true)
                                {
                                    allLootLetters.Add(f.myLetter);
                                }
                            }
                            myGameManager.myTextManager.Loot(allLootLetters, myGameManager.myTextManager.isCombatLooting);
                        }
                        else
                        {
                            myGameManager.myAudioManager.PlayPoolAudio("uiSelectPool");
                            // Level-up takes the single letter at currentHover, not the finger
                            // list.
                            myGameManager.myTextManager.LevelUp(myGameManager.myTextManager.allLootLetters[myGameManager.currentHover], myGameManager.storedLevelUpChar);

                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Holds the VR button entries; this class reads only allManualButtons.
    /// </summary>
    [System.Serializable]
    public class ManualController
    {
        public string controllerName;
        public List<ManualButtons> allManualButtons = new List<ManualButtons>();
    }


    /// <summary>
    /// One named VR input. SetVRControlSimple writes the three Simple states; CheckVRControl reads
    /// isActivatedSimple and simpleCooldown and marks simpleCompleted; ClearVRControls copies
    /// simpleTargCooldowm into simpleCooldown.
    /// </summary>
    [System.Serializable]
    public class ManualButtons
    {
        public string vrButtonName;
        [Header("Simple Setup - For down/up detection")]
        public bool isActivatedSimple;
        public bool isDownSimple;
        public bool isUpSimple;        
        public float simpleCooldown;
        public bool simpleCompleted;
        public float simpleTargCooldowm;
        /// <summary>
        /// True once a release has been seen since the last reported press; contexts with canBeHeld
        /// false require it.
        /// </summary>
        public bool hasRegisteredUpStroke;

        /// <summary>
        /// The contexts this button answers in; a query whose context is not listed gets false.
        /// </summary>
        public List<ControlContext> allSimpleControlContexts = new List<ControlContext>();

    }

    /// <summary>
    /// Rule for one button in one context: context is compared with the query's _context string,
    /// alternateCooldown becomes the cooldown after a press, and canBeHeld lets a press count
    /// without a release in between.
    /// </summary>
    [System.Serializable]
    public class ControlContext
    {
        public string context;
        public float alternateCooldown;
        public bool canBeHeld;
    }
}
