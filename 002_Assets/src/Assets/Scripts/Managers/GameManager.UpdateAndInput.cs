/*
 * Runs the game manager's per-frame loop and routes player input for one partial part of the
 * class. Update fades the black backdrop and the screen faders, counts down timers, handles editor
 * hotkeys, and in game state 1 after an in-game load it sends typing, backspace, Enter, escape,
 * fishing and bug-wall mining to the spell line and the other managers. Typed characters go from
 * EnterKey to UpdateSpellLine, and EnterReturn submits them through EnterSpell. The flags
 * hasUsedEnter, hasUsedEscape, editorBlock and hasMinedBugs are reset at the top of every Update,
 * so each Enter-guarded handler only runs if no earlier handler claimed that frame's press.
 * isIngamePaused and IsBlockedCheck act as the shared gates, and raycast click records hold short
 * timers that repeated hits refresh.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using UnityEngine.EventSystems;
using Rewired;
using UnityEngine.XR;
using System.Linq;
using System.Data;
using Steamworks;
using UnityEngine.AddressableAssets;
using UnityEngine.ResourceManagement.AsyncOperations;
using UnityEngine.SceneManagement;
using UnityEngine.Rendering.PostProcessing;
using Valve.VR;
using static UnityEngine.ParticleSystem;
using static SaveManager;

public partial class GameManager : MonoBehaviour
{
    /// <summary>
    /// Runs as a coroutine so that it can wait before leaving spell mode. With typed characters it
    /// either drops a pending prediction or removes one letter. With nothing typed it charges the
    /// backspace cost, and when the cryptmaster is not taking responses it also closes the spell
    /// line.
    /// </summary>
    IEnumerator EnterBackSpace()
    {
        if (allTypedSpellChars.Count > 0)
        {



            // A prediction longer than what was typed is an extra suggestion shown past the input.
            // For example, after typing "fi" (2 chars) with the prediction "fire" (4 chars),
            // backspace clears the whole prediction rather than one letter.
            if (myTextManager.currentPrediction != "" && myTextManager.currentPrediction.Length > allTypedSpellChars.Count)
            {
                myTextManager.ClearPrediction(myTextManager.currentPrediction);
                UpdateSpellLetterLine("");
            }
            else
            {
                BackspaceSpellLine();
            }
        }
        else
        {
            // The cost is checked with an amount of 1 even when the line is already empty.
            myCombatManager.CheckForBackspaceCost(1);

            if (!myCryptMaster.acceptsResponses)
            {
                BreakSpellText(false);
                myTextManager.UpdateAZText("", false, false);
                // isInSpellMode only turns false after this 0.1 second wait, so any checks that
                // run during the wait still see spell mode as active.
                yield return new WaitForSeconds(0.1f);
                isInSpellMode = false;
            }
        }
    }

    /// <summary>
    /// Only acts in spell mode when neither typing blocker is set. Both branches leave spell mode,
    /// cancel queued movement and hide the virtual keys, but only a non-empty line is cast.
    /// </summary>
    public void EnterReturn()
    {
        if (isInSpellMode && !isBlockingTyping && !isScriptisBlockingTyping)
        {
            if (allTypedSpellChars.Count > 0)
            {
                // The empty argument sends the accumulated typed characters on as the spell,
                // rather than a preset name.
                EnterSpell("");


                isQueingMovement = false;
                isInSpellMode = false;


                myVirtualKeyboard.HideAllKeys();

            }
            else
            {
                isInSpellMode = false;
                isQueingMovement = false; 
                myVirtualKeyboard.HideAllKeys();
            }
        }
    }

    /// <summary>
    /// The first key pressed outside spell mode opens the mode and clears old text before any
    /// letters are added, so that opening key becomes the first letter. This does not happen when
    /// blockEnter is set or a pause menu is open.
    /// </summary>
    public void EnterKey(string _key, bool _doesUpdate)
    {
        if (!myCryptMaster.blockEnter)
        {
            if (!isInSpellMode && !isIngamePaused(""))
            {

                isInSpellMode = true;
                myVirtualKeyboard.UnhideKeys();
                ClearSpellTexts();
                allTypedSpellChars.Clear();
            }

        }

        if (isInSpellMode)
        {

            // Passing false wipes the typed characters first, so the key replaces the line instead
            // of adding to it. RaycastClick uses this for virtual keyboard skill keys.
            if (!_doesUpdate)
            {
              ClearLineForVKPrediction();

            }

            // Each character of the key string is fed in separately. For example, an
            // Input.inputString of "ab" in one frame makes two UpdateSpellLine calls in order.
            foreach (char _currentLetter in _key)
            {
                string _newLetter = _currentLetter.ToString();
                if (_newLetter != "" && _newLetter != null)
                {
                    UpdateSpellLine(_newLetter, _doesUpdate);

                }

            }
        }
    }

    /// <summary>
    /// Resets only the typed data, meaning the character list and the current spell string. The
    /// shown spell texts are left alone.
    /// </summary>
    void ClearLineForVKPrediction()
    {
            allTypedSpellChars.Clear();
            currentTypedSpell = "";
          
    }

    public void PushDoor() //khold part of the tut where he can punch and open doors after the window without being able to speak letters
    {
        // Only hands whose tempActivation is zero or below can be picked. If every hand is still
        // above zero, nothing happens.
        List<CharacterHUD> _activeCharacters = new List<CharacterHUD>();

        foreach (CharacterHUD _currentChar in allAliveCharacterUI)
        {
            if (_currentChar.tempActivation <= 0)
            {
                _activeCharacters.Add(_currentChar);
            }
        }

        if (_activeCharacters.Count > 0)
        {
            // The integer Random.Range excludes its upper bound, so the index always falls from 0
            // to Count-1.
            int _chosenIndex = Random.Range(0, _activeCharacters.Count);
            _activeCharacters[_chosenIndex].myHand.myAnimator.SetTrigger("isPushDoor");
            // Setting 0.2 takes this hand out of later picks for as long as its value stays above
            // zero.
            _activeCharacters[_chosenIndex].tempActivation = 0.2f;
        }
    }

    public void ActivateActiveWord()
    {
        // Stops other talking routines before the delayed activation begins, so the scripts it
        // runs start without competing dialogue.
        myCryptMaster.StopOtherTalkingRoutines();

        StartCoroutine(DelayedActivateActiveWord());
    }

    /// <summary>
    /// Opens the map piece's container, and records an external flag when the container blocks
    /// respawn. It then explodes the active word letters, clears the scroll text, blocks movement
    /// and closes the map and shop. After 0.3 seconds it runs the first editor script whose two
    /// gating flags both pass.
    /// </summary>
    IEnumerator DelayedActivateActiveWord()
    {
        if (myCurrentMapPiece.myCollectionContainer != null)
        {
            myCurrentMapPiece.myCollectionContainer.Opened();

            if (myCurrentMapPiece.myCollectionContainer.doesBlockContainerRespawn)
            {
                mySaveManager.AddExternalFlags(myCurrentMapPiece.myCollectionContainer.extBlockFlagName, 0f, myCurrentMapPiece.myCollectionContainer.doesRespawnMesh, "");
            }
        }

        foreach (AnimatedLetter _currentAniLetter in myCurrentMapPiece.allAnimatedActiveWordLetters)
        {
            _currentAniLetter.Explode(3f);
        }

        myTextManager.topText.text = "";
        myTextManager.bottomText.text = "";
        myTextManager.isScrollOpen = false;
        // Movement stays blocked if no script matches below, because only a matched script resets
        // this flag.
        blockMovement = true;

        CheckMenusToClose();

        yield return new WaitForSeconds(0.3f);

        // Index i is used in both allEditorCryptScripts and allCryptScriptFlags, so the two lists
        // must line up, and each flag entry needs at least two flags.
        for (int i = 0; i < myCurrentMapPiece.allEditorCryptScripts.Count; i++)
        {
            if (myCurrentMapPiece.allEditorCryptScripts[i] != null && mySaveManager.CheckFlag(myCurrentMapPiece.myNode.allCryptScriptFlags[i].allFlags[0]) && mySaveManager.CheckFlag(myCurrentMapPiece.myNode.allCryptScriptFlags[i].allFlags[1]) == true)
            {
                CryptmasterScript _firstScript = myCurrentMapPiece.allEditorCryptScripts[i];

                if (_firstScript == null)
                {
                    break;
                }

                // If ProcessScript returns false, movement is freed at once. Otherwise movement
                // stays blocked unless the script is marked neverPauseMovement.
                if (!myCryptMaster.ProcessScript(_firstScript, true, false))
                {
                    blockMovement = false;
                }
                else
                {
                    
                    blockMovement = !_firstScript.neverPauseMovement;
                }

                myCurrentMapPiece.hasRunScript = true;
                myCurrentMapPiece.hasActivatedActiveWord = true;
                // Only the first matching script runs, and it also marks the map piece as having
                // run its script and used its active word.
                break;
            }
        }
    }

    /// <summary>
    /// Closes whichever of the overworld map and the shop is open. The map toggle always ends false
    /// here, because it only runs while the map is active.
    /// </summary>
    void CheckMenusToClose()
    {
        if(myOverworld.isActive)
        {
            myOverworld.isActive = !myOverworld.isActive;
            myOverworld.ShowAll(myOverworld.isActive);
        }

        if (myInventory.isShopActive && myInventory.isShopping)
        {
            myInventory.ActivateShop(!myInventory.isShopping);
        }
    }

    /// <summary>
    /// Chooses one of three targets in priority order. A load cover fades fast toward 1, a door
    /// lerp-out fades toward 0, and otherwise the fader waits out blackFadeInDelay and then fades
    /// toward 1. Lerping by deltaTime times a rate closes a fixed share of the remaining gap each
    /// frame. For example, at 60 fps a rate of 24 closes 40% of the gap per frame and a rate of 4
    /// closes about 6.7%.
    /// </summary>
    void UpdateBlackBox()
    {
        if(isCoveringLoadWithBlack)
        {
            blackBackdropFader = Mathf.Lerp(blackBackdropFader, 1f, Time.deltaTime * 24f);
        }
        else if (coverDoorBlackLerpOut)
        {
           
           
            blackBackdropFader = Mathf.Lerp(blackBackdropFader, 0f, Time.deltaTime * 4f);

        }
        else
        {
           


            if (blackFadeInDelay > 0)
            {
                blackFadeInDelay -= Time.deltaTime;
            }
            else
            {
                
                // storedBlackBackdropFader speeds up this default fade. With a stored value of 4
                // the rate becomes 8, which is twice the base speed.
                blackBackdropFader = Mathf.Lerp(blackBackdropFader, 1f, Time.deltaTime * (4f + storedBlackBackdropFader));
            }
           
        }
        
        // Both backdrop renderers get the same value, so the front and back covers always match.
        blackBackdropRend.material.SetFloat("_Fader", blackBackdropFader);
        blackBackdropFrontRend.material.SetFloat("_Fader", blackBackdropFader);
    }

    /// <summary>
    /// F11 switches the fly camera. Turning it on copies the main camera's position and rotation
    /// into the fly camera and its track object, switches on joypad mode and combat blocking,
    /// blocks movement, hides the cursor and hides the HUD. Turning it off only restores joypad
    /// mode and movement.
    /// </summary>
    void UpdateFlyCamera()
    {
        if (Input.GetKeyDown(KeyCode.F11))
        {
            myTestBot.useFlyingCamera = !myTestBot.useFlyingCamera;
            myFlyCamera.gameObject.SetActive(myTestBot.useFlyingCamera);


            if (myTestBot.useFlyingCamera == true)
            {
                myFlyCamera.transform.position = myCameraObj.transform.position;
                myFlyCamera.transform.rotation = myCameraObj.transform.rotation;
                myFlyCamera.trackObject.transform.position = myCameraObj.transform.position;
                myFlyCamera.trackObject.transform.rotation = myCameraObj.transform.rotation;
                myTestBot.useJoypad = true;
                myTestBot.doesBlockCombat = true;
                blockMovement = true;

                Cursor.visible = false;


                HideGameplayHUDForRecording(true);

                //hide hud for recordings
            }
            else
            {
                myTestBot.useJoypad = false;
                blockMovement = false;
            }
        }


        // F8 switches the HUD separately from the fly camera, using isDisplayingHUD as its own on
        // or off state.
        if (Input.GetKeyDown(KeyCode.F8))
        {
            isDisplayingHUD = !isDisplayingHUD;


            if (isDisplayingHUD == true)
            {

                HideGameplayHUDForRecording(false);


            }
            else
            {
                HideGameplayHUDForRecording(true);
            }
        }

        // Runs every frame, so the parent object always matches the fly camera flag even if the
        // flag is changed somewhere else.
        flyCameraParent.gameObject.SetActive(myTestBot.useFlyingCamera);
    }

    /// <summary>
    /// Sets every listed object active to the opposite of _isHiding.
    /// </summary>
    void HideGameplayHUDForRecording(bool _isHiding)
    {
        foreach (GameObject _currentGameplayObj in gameplayHideList)
        {
            _currentGameplayObj.SetActive(!_isHiding);
        }
    }

    /// <summary>
    /// The order matters here. The per-frame claim flags are cleared before any input handler runs,
    /// so each one reflects only the current frame.
    /// </summary>
    void Update()
    {
        UpdateBlackBox();
        UpdateRaycastUpdates();
        


        // Fades the save text's alpha toward zero at a slow rate of 0.4, so a shown save notice
        // lingers for several seconds.
        saveGameText.color = Color.Lerp(saveGameText.color, new Color(1, 1, 1, 0), Time.deltaTime * 0.4f);


        // Decreases by 6 per second with no lower limit. The escape handler and Pause set it back
        // to 2.
        blockRot -= 6f * Time.deltaTime;

        hasUsedEscape = false;

        hasUsedEnter = false;
        editorBlock = false;

        hasMinedBugs = false;

        // The view arrow follows the party controller one unit above it. Its scale eases toward 1
        // when active and toward 0 when not, at a rate of 5.
        if (isViewArrowActive)
        {
            viewArrow.transform.position = partySubController.transform.position + new Vector3(0f, 1f, 0f); 
            viewArrow.transform.rotation = partySubController.transform.rotation;
            viewArrow.transform.localScale = Vector3.Lerp(viewArrow.transform.localScale, Vector3.one, Time.deltaTime * 5f);



        }
        else
        {
            viewArrow.transform.localScale = Vector3.Lerp(viewArrow.transform.localScale, Vector3.zero, Time.deltaTime * 5f);
        }
     


        // When the edit manager is active, editorBlock stops the typing path further down for this
        // frame and the tooltips are hidden. F7 runs a map check and F12 clears all saves.
        if (myTestBot.showEditor && myEditManager.isActive == true)
        {
            editorBlock = true;

            myToolTip.HideAll(true);



            if (Input.GetKeyDown(KeyCode.F7))
            {
                myWorldManager.DebugMapCheck();
            }

           

            if (Input.GetKeyDown(KeyCode.F12))
            {
                mySaveManager.ClearAllSaves(false, true, true);
            }

        }



        // Debug hotkeys only work when the editor is enabled but the edit manager is not active.
        // The keys 6 to 9 index characters 0 to 3 directly, so allCharacterUI needs at least four
        // entries.
        if (myTestBot.showEditor && myEditManager.isActive == false)
        {
            UpdateFlyCamera();


            // A skill only extends while the current spell name count is below allSpells.Count -
            // 1. For example, with 5 spells it only extends while fewer than 4 names are held.
            if (Input.GetKeyDown(KeyCode.Alpha6) && allCharacterUI[0].allCurrentSpellNames.Count < allCharacterUI[0].allSpells.Count-1)
            {
                allCharacterUI[0].ExtendSkillLevel(true, true, allCharacterUI[0].currentRawSpellName);
            }

            if (Input.GetKeyDown(KeyCode.Alpha7) && allCharacterUI[1].allCurrentSpellNames.Count < allCharacterUI[1].allSpells.Count - 1)
            {
                allCharacterUI[1].ExtendSkillLevel(true, true, allCharacterUI[1].currentRawSpellName);
            }

            if (Input.GetKeyDown(KeyCode.Alpha8) && allCharacterUI[2].allCurrentSpellNames.Count < allCharacterUI[2].allSpells.Count - 1)
            {
                allCharacterUI[2].ExtendSkillLevel(true, true, allCharacterUI[2].currentRawSpellName);
            }

            if (Input.GetKeyDown(KeyCode.Alpha9) && allCharacterUI[3].allCurrentSpellNames.Count < allCharacterUI[3].allSpells.Count - 1)
            {
                allCharacterUI[3].ExtendSkillLevel(true, true, allCharacterUI[3].currentRawSpellName);
            }

            if (Input.GetKeyDown(KeyCode.Minus))
            {
                // Raises the level that VariableFingerCount reads, which adds up to two more loot
                // fingers.
                partySkillLevel++;
            }

            if (Input.GetKeyDown(KeyCode.Alpha0))
            {
                myTestBot.doesBlockCombat = !myTestBot.doesBlockCombat;
            }

            if (Input.GetKeyDown(KeyCode.F2))
            {
                // Adds 500 mana and then refreshes the counter display with an argument of 0.
                myManaContainer.myCount = myManaContainer.myCount + 500;
                myManaContainer.UpdateCounter(0);
            }

            if(Input.GetKeyDown(KeyCode.F3))
            {
                mySaveManager.ClearSteamAchievements();
            }

        }
        
        // All gameplay input below only runs in main game state 1 after the in-game load has
        // finished.
        if (MainGameState == 1 && hasLoadedIngame)
        {

            // Counts down every frame with no lower limit. The escape and Enter spell checks wait
            // until it reaches zero or below.
            blockSpellStart -= 1f * Time.deltaTime;
            if(myControlManager.BackSpace() && isInSpellMode && !isBlockingTyping && !isInSpellCreationMode && !isScriptisBlockingTyping)
            {
                StartCoroutine(EnterBackSpace());
            }


            if(noCast)
            {
               
               
                // The no-cast icon grows to 0.6 scale while casting is blocked and shrinks toward
                // zero otherwise, at a fast rate of 25.
                nocastIcon.transform.localScale = Vector3.Lerp(nocastIcon.transform.localScale, Vector3.one * 0.6f, Time.deltaTime * 25f);
            }
            else
            {
                
                nocastIcon.transform.localScale = Vector3.Lerp(nocastIcon.transform.localScale, Vector3.zero * 0.001f, Time.deltaTime * 25f);
            }


            
            

            // IsBlockedCheck(false, false) ignores battle and editor state, so letters can still
            // be typed while an enemy is loaded.
            if (!IsBlockedCheck(false, false) && !editorBlock && !isBlockingTyping)
            {
                // This is the physical keyboard path. Input.inputString holds the characters typed
                // this frame, and it is skipped when the virtual keyboard is in use.
                if (Input.anyKeyDown && !myTestBot.useVirtualKeyboard && myControlManager.NoBlockedKeys())
                {
                    EnterKey(Input.inputString, true);


                    

                }

                //isBlockingTyping is containing all the crypt set routines blocking isinspellmode activating instead of this
               if (!myCryptMaster.blockEnter  && !isInSpellMode && !isIngamePaused("") && myTestBot.useRewired && !myVirtualKeyboard.doesTrackMouse && myControlManager.EnterSingle("menu") && !isInSpellMode && myVirtualKeyboard.blockEnter < 0f && !myVirtualKeyboard.isActiveDetecting && myTestBot.useVirtualKeyboard)
               {
                    // This is the virtual keyboard path for opening spell mode with the menu
                    // Enter. blockEnter must fall back below zero before this path can open spell
                    // mode again, so one press cannot reopen it right away.
                    myVirtualKeyboard.blockEnter = 1f;






                    isInSpellMode = true;
                    myVirtualKeyboard.UnhideKeys();
                    ClearSpellTexts();
                    allTypedSpellChars.Clear();
                }

                // In mouse-tracking mode, a left click casts rays into the virtual keyboard
                // canvases through RaycastClick.
                if (myVirtualKeyboard.doesTrackMouse && Input.GetMouseButtonDown(0))
                {
                    RaycastClick("mouse");
                }
            }



           
                
            

            // Input groups have different gates. Fullscreen inputs need the cryptmaster to not be
            // taking responses. World minigame inputs also need no cryptmaster run and no chest
            // guessing. Always-running inputs are checked every frame, and movement needs no
            // cryptmaster run. Every group except always-running also needs the game to be
            // unpaused.
            if (!myCryptMaster.acceptsResponses && !isIngamePaused(""))
            {
                myControlManager.CheckFullscreenInputs();
            }
            
            if (!myCryptMaster.isCryptmasterRunningOrAttemptingToRun() && !myCryptMaster.isChestItemGuessingActive && !myCryptMaster.acceptsResponses && !isIngamePaused("")) //prevents inputs when the word scramble is on because bits broken it
            {
                myControlManager.CheckWorldMinigameInputs();
            }
            myControlManager.CheckAlwaysRunningInputs();

            if (!myCryptMaster.isCryptmasterRunningOrAttemptingToRun() && !isIngamePaused(""))
            {
                myControlManager.CheckMovementInputs();
            }

            // Stops counting down once it passes -1, so it settles a little below -1.
            // IsBlockedCheck treats any value above 0 as blocked, so setting 0.5 blocks input for
            // about half a second.
            if (blockInput >= -1f)
            {
                blockInput -= 1f * Time.deltaTime;
            }



            // While looting or levelling up, SelectHover drives the fingers. Otherwise each
            // finger's loot object eases toward (0, 10.4, 0).
            if (isLooting || isLevelingUp)
            {
                myControlManager.SelectHover(isLooting);
            }
            else
            {
                foreach (Fingers _currentFinger in allFingers)
                {
                    _currentFinger.lootWorldObj.transform.localPosition = Vector3.Lerp(_currentFinger.lootWorldObj.transform.position, new Vector3(0, 10.4f, 0), Time.deltaTime * 1f);
                }
            }

            
            foreach (Fingers _currentFinger in allFingers)
            {
                // Each finger's rotation eases toward its own angle plus its base angle, at a rate
                // of 5.
                _currentFinger.lootWorldObj.transform.rotation = Quaternion.Lerp(_currentFinger.lootWorldObj.transform.rotation, Quaternion.Euler(_currentFinger.fingerRot + _currentFinger.fingerBaseRot), Time.deltaTime * 5f);
            }


            // Smooths the spell target's offset toward spellLerp at a rate of 1, then places the
            // target relative to spellStartPos.
            spellLerpPos = Vector3.Lerp(spellLerpPos, spellLerp, Time.deltaTime);
            mainSpellTarget.transform.localPosition = spellStartPos + spellLerpPos;



            //COMBAT
            if (currentlyLoadedEnemy != null && !haveAllDied)
            {
                // Battle only runs while an enemy is loaded and the party is not all dead.
                // Otherwise the enemy container slides 100 units above its start position.
                myCombatManager.ProcessBattle();
                enemyBattleContainer.transform.localPosition = Vector3.Lerp(enemyBattleContainer.transform.localPosition, myCombatManager.battleContainerStartPos, Time.deltaTime * 25f);

            }
            else
            {
                enemyBattleContainer.transform.localPosition = Vector3.Lerp(enemyBattleContainer.transform.localPosition, myCombatManager.battleContainerStartPos + new Vector3(0, 100, 0), Time.deltaTime * 25f);
            }



            // Both timers count down with no lower limit. attackBlocker counts down at twice real
            // time.
            moveTimer -= 1f * Time.deltaTime;

            myCombatManager.attackBlocker -= 2f * Time.deltaTime;


            if (!isIngamePaused(""))
            {
                // Escape opens the exit menu, with the same steps as Pause. It sets
                // blockSpellStart to 0.3 and hasUsedEscape to true, so the menu cannot be handled
                // twice in one frame or reopened at once.
                if (myControlManager.ShowMenuExit("escape", "menu") && MainGameState == 1 && blockSpellStart <= 0f && !hasUsedEscape)
                {


                    blockRot = 2f;

                    myMenuManager.exitMenuSelector.currentMount = 0;

                    myMenuManager.allExitMenuBackers[0].Reset(false);

                    myMenuManager.allExitMenuBackers[1].Reset(true);

                    isBlockingTyping = true;
                    isExitMenuAcitve = true;
                    blockSpellStart = 0.3f;

                    myToolTip.SetTooltipState("exit");

                    myMenuManager.exitMenuSelector.Refresh();

                    foreach (CharacterHUD _currentChar in allCharacterUI)
                    {
                        _currentChar.AttemptSkillClose(true);
                    }

                    hasUsedEscape = true;
                }
            }
            else
            {

                // While any pause menu is up, the macro map is kept hidden.
                myMenuManager.isMacroMapVisible = false;
            }


            if (!hasUsedEnter)
            {
                // The virtual keyboard's joypad handling gets the first claim on Enter this frame.
                hasUsedEnter = myVirtualKeyboard.UpdateJoypad();

            }


            // Enter only submits the spell when something was typed, the start delay has passed
            // and spell creation is not active. It then claims the press.
            if (!hasUsedEnter && blockSpellStart <= 0f && !isInSpellCreationMode && allTypedSpellChars.Count > 0 && myControlManager.Enter("menu"))
            {
                EnterReturn();
                hasUsedEnter = true;
            }
           

          


            // Enter with collection allowed starts fishing aim when fishing is possible, then
            // clears the spell text and hides the cryptmaster line so the press does not also
            // count as typing.
            if (!hasUsedEnter && myMiniGameManager.canBeginFishing && !myMiniGameManager.isFishing && myControlManager.Enter("menu") && myControlManager.CheckEnterToCollect() && !myMiniGameManager.isAimingToCast && !myMiniGameManager.isFishing && !IsBlockedCheck(true, false))
            {
                myMiniGameManager.ActivateAiming(false);
                hasUsedEnter = true;
                BreakSpellText(false);
                FalseEnterSpell(0f, true);
                myCryptMaster.HideTextLine(true);
            }


            //check if trying to detect a bug wall (activates regardless of enter detection to allow for more directional wall checks
            
 

            if (!hasUsedEnter && !hasMinedBugs && !IsBlockedCheck(true, false) && myControlManager.Enter("menu") && myControlManager.CheckEnterToCollect() && potentialMapWall != null)
            {
                // Only claims the press when MineFoodOnWall actually collected food. Auto-collect
                // is passed as true, so no typed name is needed.
                hasUsedEnter = MineFoodOnWall(potentialMapWall, "", true);
            }

            // Any collect action that claimed Enter also calls FalseEnterSpell, unless the virtual
            // keyboard is actively detecting.
            if (myControlManager.CheckEnterToCollect() && hasUsedEnter && !myVirtualKeyboard.isActiveDetecting)
            {
                FalseEnterSpell(0f, true);
            }
        }



        // The fades run in every game state. The black fade is kept in 0 to 1 and moves at
        // fadeSpeed, and both the game and menu fader images use the same alpha.
        faderAlphaLerp = Mathf.Clamp01(Mathf.Lerp(faderAlphaLerp, faderAlpha, Time.deltaTime * fadeSpeed));
        faderImg.color = new Color(0f, 0f, 0f, faderAlphaLerp);
        faderImgMenu.color = new Color(0f, 0f, 0f, faderAlphaLerp);


        // The white flash fade also stays in 0 to 1 but uses a fixed rate of 12.
        faderWhiteLerp = Mathf.Clamp01(Mathf.Lerp(faderWhiteLerp, faderWhite, Time.deltaTime * 12f));
        faderImgWhite.color = new Color(1f, 1f, 1f, faderWhiteLerp);

        // VR controls are cleared last, after every check in this frame has read them.
        myControlManager.ClearVRControls();
    }

    /// <summary>
    /// Opens the exit menu with the same steps as the escape branch of Update. Unlike that branch,
    /// it does not check for an open pause menu or wait for blockSpellStart.
    /// </summary>
    public void Pause()
    {
       
        if (MainGameState == 1 && hasLoadedIngame)
        {


            blockRot = 2f;

            myMenuManager.exitMenuSelector.currentMount = 0;

            myMenuManager.allExitMenuBackers[0].Reset(false);

            myMenuManager.allExitMenuBackers[1].Reset(true);

            isBlockingTyping = true;
            isExitMenuAcitve = true;
            blockSpellStart = 0.3f;

            myToolTip.SetTooltipState("exit");

            myMenuManager.exitMenuSelector.Refresh();

            foreach (CharacterHUD _currentChar in allCharacterUI)
            {
                _currentChar.AttemptSkillClose(true);
            }

            hasUsedEscape = true;
        }
    }

    /// <summary>
    /// Needs a bug catcher, a wall with a bug container, at least one wall node and no block. It
    /// returns true only when food was collected.
    /// </summary>
    bool MineFoodOnWall(MapWall _targWall, string _nameEntry, bool _doesAutoCollect)
    {
        bool _hasFoundCollect = false;

        if (!IsBlockedCheck(true, false) && _targWall != null && !hasMinedBugs && _targWall.myBugContainer != null && mySaveManager.doesHaveBugCatcher && _targWall.myBugContainer.allWallNodes.Count > 0)
        {
            foreach (BugCollectionContainer.WallTextNodes _currentBugWallNode in _targWall.myBugContainer.allWallNodes)
            {
                if (_currentBugWallNode.myFoodObject != null)
                {


                    // Operator precedence makes this (food present and the name matches, ignoring
                    // case) or auto-collect. With auto-collect on, the first node with food
                    // triggers it.
                    if (_currentBugWallNode.myFoodObject != null && _nameEntry.ToLower() == _currentBugWallNode.myFoodObject.foodName.ToLower() || _doesAutoCollect)
                    {
                        print("mining bugs with autocollect: " + _doesAutoCollect);

                        // hasMinedBugs is set even when nothing is collected below. This stops
                        // other mining attempts for the rest of the frame.
                        hasMinedBugs = true;
                        if (_targWall.myBugContainer.allWallNodes[0].myFoodObject == null)
                        {
                            break;
                        }
                        else
                        {

                            if (mySaveManager.enableFoodSounds)
                            {

                                myAudioManager.PlayPoolAudio("bugEatPool");
                            }


                            // Collection always uses node 0's food and letters, whichever node
                            // triggered the match.
                            myInventory.AddCollectable(_targWall.myBugContainer.allWallNodes[0].myFoodObject.foodDetectionName.ToLower());
                            myTextManager.CollectAllWorldLetters(true, _targWall.myBugContainer.allWallNodes[0].allAnimatedLetters, false, 1);
                            mySaveManager.UpdateFoodSupply(false);
                            _hasFoundCollect = true;
                            break;
                        }
                    }
                }
            }

        }

        return _hasFoundCollect;
    }

    /// <summary>
    /// Updates the camera in LateUpdate, after every Update has moved objects this frame.
    /// </summary>
    void LateUpdate()
    {

        UpdateCamera();

    }

    
    /// <summary>
    /// Passing true sets the health, main and portrait bar blocks and the question mark state on
    /// every character. Passing false clears them.
    /// </summary>
    public void HideCharacterBars(bool _isShow)
    {
        foreach (CharacterHUD _currentChar in allCharacterUI)
        {
            _currentChar.isBlockingHealthBar = _isShow;
        }

        foreach (CharacterHUD _currentChar in allCharacterUI)
        {
            _currentChar.isBlockingMainBar = _isShow;
        }

        foreach (CharacterHUD _currentChar in allCharacterUI)
        {
            _currentChar.isBlockingPortraitBar = _isShow;
        }


        foreach (CharacterHUD _currentChar in allCharacterUI)
        {
            _currentChar.IsQuestionMarked(_isShow);
        }
    }

    /// <summary>
    /// Resets every character's cooldown and clears the looting text.
    /// </summary>
    public void GameOverClear()
    {
        foreach(CharacterHUD _currentInt in allCharacterUI)
        {
            _currentInt.ResetCooldown();
        }


        myTextManager.ClearLooting();

    }

    /// <summary>
    /// The kick flags are only set on the first call, while hasKicked is still false. Later calls
    /// only reset the stand target and look target.
    /// </summary>
    public void CheckEndofQuestScripts()
    {
        if (!hasKicked) //drysdale special scripts to ensure door check is ok after reload
        {
            canKickDoor = true;
            hasKicked = true;
        }

        currentStandTarget = myCurrentMapPiece.standingNode;
        SetMapLookTarget(false);
    }

    /// <summary>
    /// Destroys the save and spell manager objects, and the chat object if there is one, then
    /// reloads the active scene through Addressables. Single mode replaces the loaded scenes, and
    /// WaitForCompletion makes the load block until it finishes.
    /// </summary>
    public void ReloadEntireGame()
    {
        Destroy(mySaveManager.gameObject);
        Destroy(mySpellManager.gameObject);

        if (mySaveManager.myTwitchChat)
        {
            Destroy(mySaveManager.myTwitchChat.gameObject);
        }

        Addressables.LoadSceneAsync(SceneManager.GetActiveScene().name, LoadSceneMode.Single).WaitForCompletion();
    }

    /// <summary>
    /// The exit, options and debug menus always count as paused. The shop, map and brain screens
    /// count as paused unless their keyword "inventory", "map" or "brain" is passed in. For
    /// example, isIngamePaused("map") with only the map open returns false.
    /// </summary>
    public bool isIngamePaused(string _ignoreCheck) //sees of any pause menu is active
    {
        bool _isPaused = false;

        if (isExitMenuAcitve || myMenuManager.isOptionsActive || myMenuManager.isDebugActive)
        {
            _isPaused = true;
        }
       

        if(myInventory.isShopping == true && _ignoreCheck != "inventory") //allows map button shift to function in shop
        {
            _isPaused = true;
        }

        if (myOverworld.isActive == true && _ignoreCheck != "map") // allows shop button shift to function in map
        {
            _isPaused = true;
        }

        if (myBrainController.isActive == true && _ignoreCheck != "brain")
        {
            _isPaused = true;
        }

        return _isPaused;
    }

    /// <summary>
    /// Any item in the base list blocks input. A loaded enemy also blocks when isCheckingBattle is
    /// true, which is the default, and the active editor blocks only when isCheckingEditor is true.
    /// </summary>
    public bool IsBlockedCheck(bool isCheckingBattle = true, bool isCheckingEditor = false) //checks if standard inputs should be valid, like spell typing and other things
    {
        bool _isBlocked = false;

        if((myCryptMaster.isCryptmasterRunningOrAttemptingToRun() && !myCryptMaster.acceptsResponses) || MainGameState != 1 || myOverworld.isActive || blockActions || blockInput > 0f || isInSpellCreationMode || isScriptisBlockingTyping || isWarping || myInventory.isShopping || myMiniGameManager.isCarding || myMiniGameManager.isFishing || myInventory.isPotionCreationActive || myMiniGameManager.isTumbling)
        {
            _isBlocked = true;
        }

        if(isCheckingEditor == true && myEditManager.isActive == true)
        {
            _isBlocked = true;
        }

        if(isCheckingBattle == true && currentlyLoadedEnemy != null)
        {
            _isBlocked = true;
        }

        return _isBlocked;
    }

    /// <summary>
    /// Spawns _totalSpawns orbs at the point, so a count of zero spawns none. Each orb gets this
    /// manager, the soul gain and a downward impulse with a random horizontal tilt.
    /// </summary>
    public void SpawnOrbSpirit(Vector3 _spawnPoint, int _totalSpawns, int _soulGain)
    {
        for (int i = 0; i < _totalSpawns; i++)
        {
            GameObject _newOrb = Instantiate(orbSpiritPrefab.gameObject);
            OrbSpirit _spawnedSpirit = _newOrb.GetComponent<OrbSpirit>();
            _newOrb.transform.position = _spawnPoint;
            _spawnedSpirit.myGameManager = this;
            allOrbSpirits.Add(_spawnedSpirit);

            // The integer Random.Range gives values from -5 to 4. Multiplied by 5, the horizontal
            // force runs from -25 to 20 and the vertical force is always -25.
            Vector3 _spawnDir = new Vector3(Random.Range(-5, 5), -5, Random.Range(-5, 5));

            _spawnedSpirit.myRigid.AddForce(_spawnDir * 5f, ForceMode.Impulse);
            _spawnedSpirit.soulGain = _soulGain;
        }
    }

    void UpdateRaycastUpdates()
    {
        foreach(RaycastClickUpdate _currentRaycast in allRaycastClickUpdates)
        {
            // Timers count down while they are zero or above, so they stop just below zero.
            // ProcessRaycastClick and ProcessRaycastClickOptions set them back to 0.3.
            if(_currentRaycast.activeTimer >= 0f)
            {
                _currentRaycast.activeTimer -= Time.deltaTime;
            }
            //slowly ticking down the duration for detection - if re-hit in that time then it refreshes the timer
        }
    }

    /// <summary>
    /// Returns false whatever arguments are passed.
    /// </summary>
    public bool CheckRaycastClick(string _raycastName, string _raycastVar)
    {
        //obsolete
        return false;
    }

    /// <summary>
    /// Returns 0 when partySkillLevel is 0 or below, 1 at level 1, and 2 at level 2 or above.
    /// </summary>
    public int VariableFingerCount()
    {
        int _count = 0;

        if(partySkillLevel == 1)
        {
            _count = 1;
        }

        if (partySkillLevel >= 2)
        {
            _count = 2;
        }

        return _count;
    }

    public void ShowFingers(bool _isShowing, bool _isLooting, int _totalLetterCount)
    {
        if(_isShowing)
        {
            int _activeCount = 0;

            // The finger total is kept between 0 and the letter count. For example, 1 saved finger
            // plus 2 from skill with 2 letters gives a total of 2.
            int _totalFingers = Mathf.Clamp(mySaveManager.fingerCount + VariableFingerCount(), 0, _totalLetterCount);

            foreach(Fingers _currentFinger in allFingers)
            {
                // The <= check switches on indices 0 through _totalFingers inclusive, so a total
                // of 2 activates three fingers.
                if(_activeCount <= _totalFingers)
                {
                    _currentFinger.isActive = true;
                    // Each active finger's animator gets a random speed between 1 and 1.5, so the
                    // fingers do not move in sync.
                    _currentFinger.myAnimator.speed = Random.Range(1f, 1.5f);
                }
                else
                {
                    _currentFinger.isActive = false;
                }

                _activeCount++;
            }
        }

        // When not looting, this overrides the pass above and leaves only the first finger active.
        if(!_isLooting)
        {
            print("is levelup looting");
            int _activeCount = 0;

            foreach (Fingers _currentFinger in allFingers)
            {
                if (_activeCount == 0)
                {
                    _currentFinger.isActive = true;
                }
                else
                {
                    _currentFinger.isActive = false;
                }

                _activeCount++;
            }

        }

        // Loot objects follow _isShowing only for active fingers. Inactive fingers are always
        // hidden.
        foreach (Fingers _currentFinger in allFingers)
        {
            if(_currentFinger.isActive)
            {
                _currentFinger.lootWorldObj.SetActive(_isShowing);
            }
            else
            {
                _currentFinger.lootWorldObj.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Finds an existing record by varID, and creates one named "nulloptions" plus the ID if none
    /// is found. Either way it selects the clicked option, moves the options selector to the
    /// option's row and sets the record's timer to 0.3.
    /// </summary>
    public void ProcessRaycastClickOptions(int _optionsID, RaycastMouse _targ)
    {
        print("processing raycast click options menu with context: " + _optionsID);

        bool _hasAdded = false;

        foreach (RaycastClickUpdate _currentRaycast in allRaycastClickUpdates)
        {
            if(_currentRaycast.varID == _optionsID)
            {

                _targ.mySlider.myOptions.currentlySelectedOption = _targ.optionsXPos;
                myMenuManager.optionsSelector.currentMount = _targ.mySlider.myOptions.optionYPos;
                _targ.mySlider.myOptions.Select();

                _currentRaycast.activeTimer = 0.3f;
                _hasAdded = true;

                break;
            }
        }

        if(!_hasAdded)
        {
            RaycastClickUpdate _newRaycast = new RaycastClickUpdate();
            _newRaycast.raycastDetectName = "nulloptions" + _optionsID;
            _newRaycast.raycastAdditionalString = "nulloptions" + _optionsID;
            _newRaycast.activeTimer = 0.3f;
            _newRaycast.targetRC = _targ;
            _newRaycast.varID = _optionsID;

            _targ.mySlider.myOptions.currentlySelectedOption = _targ.optionsXPos;
            myMenuManager.optionsSelector.currentMount = _targ.mySlider.myOptions.optionYPos;
            _targ.mySlider.myOptions.Select();

            allRaycastClickUpdates.Add(_newRaycast);
        }
    }

    /// <summary>
    /// A record matches when its name equals the context and its extra string is either empty or
    /// equal to _raycastVar. A match only refreshes the timer. Otherwise a new record is added with
    /// the given strings, the target and varID -1.
    /// </summary>
    public void ProcessRaycastClick(string _raycastContext, string _raycastVar, RaycastMouse _targ)
    {
        print("processing raycast click with context: " + _raycastContext);

        bool _hasAdded = false;

        foreach (RaycastClickUpdate _currentRaycast in allRaycastClickUpdates)
        {
            if(_currentRaycast.raycastDetectName == _raycastContext)
            {
                if (_currentRaycast.raycastAdditionalString == "" || _currentRaycast.raycastAdditionalString != "" && _raycastVar == _currentRaycast.raycastAdditionalString)
                {
                    _currentRaycast.activeTimer = 0.3f;
                    _hasAdded = true;

                    break;
                }
            }
        }

        if(!_hasAdded)
        {
            RaycastClickUpdate _newRaycast = new RaycastClickUpdate();
            _newRaycast.raycastDetectName = _raycastContext;
            _newRaycast.raycastAdditionalString = _raycastVar;
            _newRaycast.activeTimer = 0.3f;
            _newRaycast.targetRC = _targ;
            _newRaycast.varID = -1;

            allRaycastClickUpdates.Add(_newRaycast);
        }
    }

    /// <summary>
    /// Parses with the invariant culture and returns 0 when parsing fails. For example, "12" gives
    /// 12, and "1,000" gives 0 because Integer style does not allow thousands separators.
    /// </summary>
    public int IntTryParse(string _rawData, string _context)
    {
        int _result = 0;


        int.TryParse(_rawData, System.Globalization.NumberStyles.Integer, System.Globalization.CultureInfo.InvariantCulture, out _result);

        return _result;
    }

    /// <summary>
    /// Uses the invariant culture, so "1.5" gives 1.5 on every machine, while "1,5" fails and gives
    /// 0.
    /// </summary>
    public float FloatTryParse(string _rawData, string _context)
    {
        float _result = 0;


        float.TryParse(_rawData, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out _result);

        return _result;
    }

    /// <summary>
    /// bool.TryParse accepts "true" or "false" in any letter case, and any other text gives false.
    /// </summary>
    public bool BoolTryParse(string _rawData, string _context)
    {
        bool _result = false;


        bool.TryParse(_rawData, out _result);

        return _result;
    }

    /// <summary>
    /// Starts the letter fail animation, then sets both the saved full string and the current typed
    /// spell to the last virtual key's text. This way a skill key's text replaces whatever was
    /// typed.
    /// </summary>
    void PreClearVKPrediction()
    {
        StartCoroutine(DelayedAnimatedLetterFail(0, false));

       

        myTextManager.savedFullString = myVirtualKeyboard.myLastVKey.myChar;

        currentTypedSpell = myVirtualKeyboard.myLastVKey.myChar;

    }

    public void RaycastClick(string _context) //this should work for both joypad and mouse
    {
        switch (_context)
        {

            case "joypad":

                // Joypad clicks act on the last highlighted virtual key, and nothing happens if
                // there isn't one.
                if (myVirtualKeyboard.myLastVKey != null)
                {
                    bool _doesUpdate = true;

                    if(myVirtualKeyboard.myLastVKey.isEnter)
                    {
                        EnterReturn();
                        // Setting blockEnter to 1 stops the menu Enter path in Update from
                        // reopening spell mode with the same press.
                        myVirtualKeyboard.blockEnter = 1.0f;

                        myAudioManager.PlayPoolOrGeneric("vkjoyconfirmpool");
                    }
                    else
                    {
                        // Skill keys clear the line first and pass false, so their text replaces
                        // the typed input. Other keys add to the line and then refresh the skill
                        // keys.
                        if (myVirtualKeyboard.allVSkillKeys.Contains(myVirtualKeyboard.myLastVKey))
                        {
                            print("skill clearing");

                            PreClearVKPrediction(); 
                            
                            _doesUpdate = false;
                        }

                        EnterKey(myVirtualKeyboard.myLastVKey.myChar, _doesUpdate);
                        myAudioManager.PlayPoolOrGeneric("vkjoyclickpool");

                        if(!myVirtualKeyboard.allVSkillKeys.Contains(myVirtualKeyboard.myLastVKey))
                        {
                            myVirtualKeyboard.UpdateSkillKeys();
                        }
                    }

                    myVirtualKeyboard.myLastVKey.Push();
                }
              

               
                break;

            
            case "mouse":
                //goes through all worldspace canvases and casts a ray on that canvas
                myVirtualKeyboard.RayCastCam(uiCamera, "uicam", Input.mousePosition);
                // Casts the mouse ray through the UI, text and cryptmaster cameras in that order.
                myVirtualKeyboard.RayCastCam(textCamera, "textcam", Input.mousePosition);
                myVirtualKeyboard.RayCastCam(cmCamera, "cmcam", Input.mousePosition);

                break;

           
        }

        
    }

    /// <summary>
    /// Matches profile names ignoring case, returns the first match, and returns null when nothing
    /// matches.
    /// </summary>
    public ColorProfile ReturnColorProfile(string _name)
    {
        ColorProfile _foundProfile = null;

        foreach (ColorProfile _currentProfile in allColorProfiles)
        {
            if (_currentProfile.profileName.ToLower() == _name.ToLower())
            {
                _foundProfile = _currentProfile;
                break;
            }
        }

        return _foundProfile;
    }

    public void ResetVRCameras()
    {
        // Only applies when a save manager exists and VR is off. The main render camera gets its
        // base field of view plus FOVLevelActual, for example 60 + 10 = 70, while other cameras
        // return to base, and every camera's local rotation is reset to zero.
        if (mySaveManager && !mySaveManager.doesUseVR)
        {
            foreach (CameraSetups _currentCamera in allCameraSetups)
            {
                if (_currentCamera.isMainRend)
                {
                    _currentCamera.myCamera.fieldOfView = _currentCamera.baseFieldOfView + mySaveManager.FOVLevelActual;
                }
                else
                {
                    _currentCamera.myCamera.fieldOfView = _currentCamera.baseFieldOfView;
                }

                _currentCamera.myCamera.transform.localEulerAngles = Vector3.zero;
            }
        }
    }

    /// <summary>
    /// Has an empty body, so calling it has no effect.
    /// </summary>
    void SetupActivities()
    {
       
    }
}
