/*
 * Moves the player one map piece in the facing direction after checking what blocks the step, then
 * runs the effects of arriving on the new piece. DelayedMoveForward runs one move at a time using
 * the isBlockingKickingToCheck flag. It asks CheckBlockers whether the step is allowed and diverts
 * to a warp when one matches. Otherwise it swaps the current and old pieces and calls
 * UpdateToNewPosition. GetPotentialMapPiece finds the neighbour in a direction and, as side
 * effects, refreshes item, door and wall targets, NPC movement, the warp veil and the fishing
 * list. The remaining methods clear warps, enemies and NPCs and drive short camera shake and blur
 * effects through shared intensity fields.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

// Main game state management
public partial class GameManager : MonoBehaviour
{
    // for delay tap moves
    // a little weird but if you move 2 directions in the same direction before the frame updates, it basically stutters. mostly on arc 9
    IEnumerator DelayedMoveForward()
    {
        // Waits frame by frame while an earlier run holds the flag. Two quick taps in the same
        // direction then run one after the other, so the second does not read the same current
        // piece as the first.
        while (isBlockingKickingToCheck)
        {
            yield return null;
        }
        if (!isBlockingKickingToCheck)
        {
            // The flag is taken before the first yield, so any later call waits in the loop above
            // until this run releases it at the end.
            isBlockingKickingToCheck = true;


            // The direction is inverted here and then inverted again inside GetPotentialMapPiece,
            // because _isReversing is true. The lookup also refreshes potentialItemTarget,
            // potentialDoorTarget, potentialMapWall, NPC movement and the fishing list.
            bool canKick = CheckBlockers(true, lookDirection, myCurrentMapPiece, true,
            GetPotentialMapPiece(myCurrentMapPiece, InverseMapVal(lookDirection), true));

            bool hasWarp = false;
            WarpObject wO = null;
            //last ditch effort to see if blocker has been placed
            bool doesBlock = false;
            // A short pause lets isBlockingBetweenMovement be set elsewhere. If it is set by now,
            // the step, the warp and the fake push are all skipped and only the flag is released.
            yield return new WaitForSeconds(0.05f);
            if (isBlockingBetweenMovement)
            {
                doesBlock = true;
            }

            // Check for warps
            if (!doesBlock)
            {
                // A warp matches when it sits on the current piece and its spawnDir equals the
                // facing direction. Because && binds tighter than ||, any warp with
                // doesAutoProcess also matches wherever it is. The first match wins.
                if (myOverworld.allWarps.Count > 0 && !IsBlockedCheck(true, false))
                {
                    // check warps
                    foreach (WarpObject w in myOverworld.allWarps)
                    {
                        // check the warp radius for pushing
                        if (w.myMapPiece == myCurrentMapPiece && w.spawnDir == lookDirection ||
                        w.doesAutoProcess)
                        {
                            // Clearing canKick and setting isWarping keeps the normal step branch
                            // below from running for this move.
                            canKick = false;
                            hasWarp = true;
                            canQueMovement = false;
                            isWarping = true;
                            wO = w;
                            break;
                        }
                    }
                }
                if (hasWarp)
                {
                    if(wO != null)
                    {
                        // ClearAllWarps takes wO out of the list first, so only the other warps
                        // are destroyed. wO is disabled instead, and its myOverworldNode is still
                        // read by WarpToLocation below.
                        ClearAllWarps(wO);
                        if(wO.myCoverDoor)
                        {
                            myCryptMaster.coverDoor = wO.myCoverDoor;
                            myCryptMaster.SetCoverDoor(wO.myCoverDoor);
                        }
                       
                        wO.enabled = false;
                    }
                    
                }

                // The step runs only when isWarping is false at this point. That depends on its
                // value left by earlier code as well as on this run.
                if (canKick && !isWarping)
                {
                    // The forward piece is looked up again after the pause. When no neighbour with
                    // a node exists, the result is null and the player stays put.
                    potentialMapPiece = GetPotentialMapPiece(myCurrentMapPiece, lookDirection, false);
                    if (potentialMapPiece != null)
                    {
                        // oldMapPiece must be set before UpdateToNewPosition, which resets the
                        // animated letters on oldMapPiece.
                        oldMapPiece = myCurrentMapPiece;
                        myCurrentMapPiece = potentialMapPiece;
                        // apply mapping location, T or L or I
                        ProcessMovementType(oldMapPiece, potentialMapPiece);
                        currentStandTarget = myCurrentMapPiece.standingNode;
                        SetMapLookTarget(false);
                        myTextManager.ResetTopText();
                        canKickDoor = false;
                        hasKicked = false;
                        // Sliding pieces chain moves. The restarted coroutine spins in the wait
                        // loop until this run clears the flag, then tries the next piece in the
                        // same lookDirection. This chaining is skipped while the edit manager is
                        // active.
                        if (myCurrentMapPiece.doesSlide && !myEditManager.isActive)
                        {
                            UpdateToNewPosition(true);
                            MoveForward();
                            StartCoroutine("DelayedMoveForward");
                        }
                        else
                        {
                            UpdateToNewPosition(true);
                        }
                    }
                }
                else if (!canKick && !hasWarp && canFakePush)
                {
                    // A fake push plays only when the step was refused, no warp matched and
                    // canFakePush is set.
                    FakeMoveFoward();
                }
                // hasWarp is true only when wO was assigned, so wO is non-null here.
                if (hasWarp)
                {
                    //Warp to Overworld node after waiting a little
                    myOverworld.WarpToLocation(wO.myOverworldNode);
                }
            }
            // clear for next move :)
            isBlockingKickingToCheck = false;
        }
    }

    // check for ramps or other mechanisms that would prevent player from moving to a new node
    public bool CheckBlockers(bool isForward, int _lookDir, MapPiece _currMapPiece, bool isPlayer, MapPiece _targMapPiece)
    {
        // The result starts as allowed, and each check can only set it to false, except the
        // edit-mode override at the end. Once hasSolvedWorldWordTrigger is set, the later checks
        // that require it to be false are skipped. These are the wall, height, enemy/player,
        // current-warp and blocker checks.
        bool returnVar = true;
        bool hasSolvedWorldWordTrigger = false;

        // If either piece is null, the result is false, even in edit mode.
        if (_targMapPiece != null && _currMapPiece != null)
        {
            bool isWorldwordBlocking = false;
            // The current piece counts as worldword-guarded when its first worldword entry is
            // non-empty.
            if (_currMapPiece.allWorldWords.Count > 0 && _currMapPiece.allWorldWords[0] != "")
            {
                isWorldwordBlocking = true;
            }

            // check worldwords
            if (isWorldwordBlocking && isPlayer && !_targMapPiece.alwaysBlockPlayer &&
            !_targMapPiece.myNode.blockPlayerMovement)
            {
                // A solved worldword on the current piece lifts this block. It also skips most of
                // the later checks through the trigger flag.
                if (_currMapPiece.hasSolvedWorldWord)
                {
                    hasSolvedWorldWordTrigger = true;
                }
                // check if word has been solved!
                if (!hasSolvedWorldWordTrigger)
                {
                    if (isForward)
                    {
                        // Moving forward blocks when facing the node's blockDirection. Moving
                        // backward blocks when facing its inverse, since the player moves away
                        // from where they look.
                        if (_lookDir == _currMapPiece.myNode.blockDirection)
                        {
                            print("blocking worldword movement!");
                            returnVar = false;
                        }
                    }
                    else
                    {
                        if (_lookDir == InverseMapVal(_currMapPiece.myNode.blockDirection))
                        {
                            print("blocking worldword movement!");
                            returnVar = false;
                        }
                    }
                }
            }

            // check for inside the _targetMap set walls (slide doors, etc)
            if (_targMapPiece.doesSlide && isPlayer)
            {
                // Sliding target pieces refuse entry through the target node's blockDirection,
                // using the same forward and inverse rule.
                if (isForward)
                {
                    if (_lookDir == _targMapPiece.myNode.blockDirection)
                    {
                        print("blocking slide movement!");
                        returnVar = false;
                    }
                }
                else
                {
                    if (_lookDir == InverseMapVal(_targMapPiece.myNode.blockDirection))
                    {
                        print("blocking slide movement!");
                        returnVar = false;
                    }
                }
            }
            // A solved worldword on the target piece also sets the trigger. This needs the current
            // piece to carry a worldword and the target not to be player-blocked.
            if (!hasSolvedWorldWordTrigger && _targMapPiece != null)
            {
                bool doesBlock = false;
                if (_currMapPiece.allWorldWords.Count > 0 && _currMapPiece.allWorldWords[0] != "")
                {
                    doesBlock = true;
                }
                // final buffer between going
                if (doesBlock && isPlayer && !_targMapPiece.alwaysBlockPlayer &&
                    !_targMapPiece.myNode.blockPlayerMovement && _targMapPiece.hasSolvedWorldWord)
                {
                    hasSolvedWorldWordTrigger = true;
                }
            }
            // check wall blocker on current _currentMapPiece 
            if (_currMapPiece != null & returnVar && !hasSolvedWorldWordTrigger)
            {
                // Walls on the current piece block a forward move when placed in lookDir. For a
                // backward move, they block when placed on the opposite side.
                if (isForward)
                {
                    foreach (MapWall c in _currMapPiece.allWalls)
                    {
                        if (c.placeDirection == _lookDir && c.blockDirection)
                        {
                            returnVar = false;
                        }
                    }
                }
                else
                {
                    foreach (MapWall c in _currMapPiece.allWalls)
                    {
                        if (c.placeDirection == InverseMapVal(_lookDir) && c.blockDirection)
                        {
                            returnVar = false;
                        }
                    }
                }
            }

            // check wall blocker on potential target
            if (_targMapPiece != null & returnVar && !hasSolvedWorldWordTrigger)
            {
                // Check if we can elevate
                if (_targMapPiece.zPos > _currMapPiece.zPos + 4 || _targMapPiece.zPos < _currMapPiece.zPos - 4)
                {
                    // The height check blocks when the z difference is more than 4 either way,
                    // unless either piece has stepUpOverride. For example, current z 2 and target
                    // z 7 blocks because 7 > 6, while target z 6 passes.
                    if (!_targMapPiece.stepUpOverride && !_currMapPiece.stepUpOverride)
                    {
                        returnVar = false;
                    }
                }
                // Check for enemy block
                if (_targMapPiece.myNode.blockEnemyMovement && returnVar && !isPlayer ||
                _targMapPiece.alwaysBlockEnemy && returnVar && !isPlayer)
                {
                    // Enemy-only blocks apply when isPlayer is false. The next check applies
                    // player-only blocks when isPlayer is true.
                    returnVar = false;
                }
                if (_targMapPiece.myNode.blockPlayerMovement && returnVar && isPlayer ||
                _targMapPiece.alwaysBlockPlayer && returnVar && isPlayer)
                {
                    print("blocking player movement!");
                    returnVar = false;
                }

                if (isForward)
                {
                    // Walls on the target are checked mirrored. Moving forward, a target wall
                    // placed facing back toward the current piece, the inverse of lookDir, blocks.
                    foreach (MapWall c in _targMapPiece.allWalls)
                    {
                        if (c.placeDirection == InverseMapVal(_lookDir) && c.blockDirection)
                        {
                            returnVar = false;
                        }
                    }
                }
                else
                {
                    foreach (MapWall c in _targMapPiece.allWalls)
                    {
                        if (c.placeDirection == _lookDir && c.blockDirection)
                        {
                            returnVar = false;
                        }
                    }
                }
                // Standing on the active warp's piece, the player may not step out along its
                // spawnDir going forward, or along the inverse going backward.
                if (returnVar && myOverworld.currentWarp)
                {
                    if (myOverworld.currentWarp.myMapPiece == _currMapPiece && myOverworld.currentWarp.spawnDir == _lookDir && isForward ||
                        myOverworld.currentWarp.myMapPiece == _currMapPiece && myOverworld.currentWarp.spawnDir == InverseMapVal(_lookDir) && !isForward)
                    {
                        returnVar = false;
                    }
                }
            }
            // The blocker loop stops at the first refusal. A blocker on the current piece blocks
            // forward when the player faces opposite its blockerDirection. The target's own
            // blocker blocks when the player faces along it; backward moves swap the two cases.
            if (!hasSolvedWorldWordTrigger)
            {
                // check for blockers
                foreach (Blockers b in allActiveBlockers)
                {
                    // front blocker
                    if (returnVar)
                    {
                        if (isForward)
                        {
                            if (b.myMapPiece == _currMapPiece && _lookDir == InverseMapVal(b.myMapPiece.myNode.blockerDirection) && b.isActive)
                            {
                                returnVar = false;
                                break;
                            }
                            if (_targMapPiece != null && _targMapPiece.myBlocker != null &&
                            b == _targMapPiece.myBlocker && _lookDir == b.myMapPiece.myNode.blockerDirection && b.isActive)
                            {
                                returnVar = false;
                                break;
                            }
                        }
                        else
                        {

                            // inversed direction
                            if (b.myMapPiece == _currMapPiece && _lookDir == b.myMapPiece.myNode.blockerDirection && b.isActive)
                            {
                                print("blocking movement backwards!");
                                returnVar = false;
                                break;
                            }
                            if (_targMapPiece != null && _targMapPiece.myBlocker != null &&
                           b == _targMapPiece.myBlocker && _lookDir == InverseMapVal(b.myMapPiece.myNode.blockerDirection) && b.isActive)
                            {
                                print("blocking inverse door movement!");
                                returnVar = false;
                                break;
                            }
                        }
                    }
                }
            }
            // In edit mode a player move is allowed whenever both pieces exist, overriding every
            // check above.
            if (myEditManager.isActive && isPlayer)
            {
                returnVar = true;
            }
        }
        else
        {
            returnVar = false;
        }
        return returnVar;

    }

    // This is targetted for arrow key movements
    public MapPiece GetPotentialMapPiece(MapPiece _standingPiece, int _dir, bool _isReversing)
    {
        // Directions 0 to 3 select the left, up, right and down neighbours, and a neighbour counts
        // only if it has a node. Any other value returns null but still runs the side effects
        // below. The item and door targets change only on a match and otherwise keep their
        // previous values.
        MapPiece outputData = null;

        if (_isReversing)
        {
            _dir = InverseMapVal(_dir);
        }
        if (_dir == 0 && _standingPiece.leftPiece != null && _standingPiece.leftPiece.myNode != null)
        {
            outputData = _standingPiece.leftPiece;
            potentialItemTarget = _standingPiece.leftItemNode;
            potentialDoorTarget = _standingPiece.leftDoorNode;
        }

        if (_dir == 1 && _standingPiece.upPiece != null && _standingPiece.upPiece.myNode != null)
        {
            outputData = _standingPiece.upPiece;
            potentialItemTarget = _standingPiece.upItemNode;
            potentialDoorTarget = _standingPiece.upDoorNode;
        }

        if (_dir == 2 && _standingPiece.rightPiece != null && _standingPiece.rightPiece.myNode != null)
        {
            outputData = _standingPiece.rightPiece;
            potentialItemTarget = _standingPiece.rightItemNode;
            potentialDoorTarget = _standingPiece.rightDoorNode;
        }

        if (_dir == 3 && _standingPiece.downPiece != null && _standingPiece.downPiece.myNode != null)
        {
            outputData = _standingPiece.downPiece;
            potentialItemTarget = _standingPiece.downItemNode;
            potentialDoorTarget = _standingPiece.downDoorNode;
        }

        // Check for walls to possibly block movement
        GetPontentialMapWall(_standingPiece, _dir);
        // potentialMapWall was already reset by the call above, even when no neighbour was found.
        // NPCs that are on neither the target nor the current piece, and that do not override
        // script moves, are stopped.
        if (outputData)
        {
            foreach (NPC n in allNPCs)
            {
                if (n.myMapPiece != outputData && n.myMapPiece != myCurrentMapPiece && !n.doesOverrideScriptMove)
                {
                    n.doesMove = false;
                }
            }

            if (outputData.myMapNPC != null)
            {
                outputData.myMapNPC.CheckScriptMove();
            }
        }

        // The veil check uses myCurrentMapPiece and lookDirection, not the parameters. A warp
        // straight ahead turns the veil on, and otherwise it is turned off unless the camera is
        // blurring.
        if (myCurrentMapPiece)
        {
            bool isWarpingForward = false;
            //this checked for the overworld tints
            // Check for warps
            if (myOverworld.allWarps.Count > 0 && !IsBlockedCheck(true, false))
            {
                // check warps
                foreach (WarpObject w in myOverworld.allWarps)
                {
                    // check the warp radius for pushing
                    if (w.myMapPiece == myCurrentMapPiece && w.spawnDir == lookDirection)
                    {
                        isWarpingForward = true;
                        break;
                    }
                }
            }
            if (isWarpingForward)
            {
                ActivateVeil(0.05f, 0.05f);
            }
            else
            {
                if (!isCameraBlurring)
                {
                    DeactivateVeil();
                }
            }
        }

        // Check for fishing spots
        if (outputData && mySaveManager.doesHaveFishingRod)
        {
            // The fishing list is rebuilt on every call from the target's fish, leaving out
            // caught, fleeing or flee-locked ones. It is emptied when the standing node is a
            // vehicle-blocking zone, when there is no target, or when the player has no rod.
            if (!_standingPiece.myNode.blockVehicleZone)
            {
                myMiniGameManager.allPotentialFish.Clear();
                foreach (FishController f in outputData.allFish)
                {
                    if (!f.isCaught && !f.isFleeing && !f.hasFleeLocked)
                    {
                        myMiniGameManager.allPotentialFish.Add(f);
                    }
                }

            }
            else
            {
                myMiniGameManager.allPotentialFish.Clear();
            }
        }
        else
        {
            myMiniGameManager.allPotentialFish.Clear();
        }
        // canBeginFishing follows the list, so it is true only when at least one catchable fish
        // remains.
        if (myMiniGameManager.allPotentialFish.Count > 0)
        {
            myMiniGameManager.canBeginFishing = true;
        }
        else
        {
            myMiniGameManager.canBeginFishing = false;
        }
        return outputData;
    }

    // return target wall blocker and disable it
    public void GetPontentialMapWall(MapPiece _standingPiece, int _dir)
    {
        // Takes the first wall on the standing piece whose placeDirection equals _dir, or leaves
        // null when there is none or the piece is missing.
        potentialMapWall = null;
        if (_standingPiece)
        {
            foreach (MapWall m in _standingPiece.allWalls)
            {
                if (_dir == m.placeDirection)
                {
                    potentialMapWall = m;
                    return;
                }
            }
        }


    }

    public void ClearAllWarps(WarpObject _optionalWarpKeep = null)
    {
        // The kept warp is only removed from the list, not destroyed. Game objects are gathered
        // into a separate list so allWarps can be emptied before the Destroy calls.
        if (_optionalWarpKeep)
        {
            myOverworld.allWarps.Remove(_optionalWarpKeep);
        }
        List<GameObject> allBreaks = new List<GameObject>();
        foreach (WarpObject w in myOverworld.allWarps)
        {
            allBreaks.Add(w.gameObject);
        }
        myOverworld.allWarps.Clear();
        foreach (GameObject go in allBreaks)
        {
            Destroy(go.gameObject);
        }
    }

    // Visual Veil effect
    public void ActivateVeil(float _fisheye, float _radial)
    {
        // Sets the additive fisheye and radial intensities only while MainGameState is 1. In other
        // states, both this call and DeactivateVeil leave the values unchanged.
        if (MainGameState == 1)
        {
            addFisheyeIntensity = _fisheye;
            addRadialIntensity = _radial;
        }

    }
    public void DeactivateVeil()
    {
        if (MainGameState == 1)
        {
            addFisheyeIntensity = 0f;
            addRadialIntensity = 0f;
        }
    }

    //erase all enemies
    public void ClearEnemies()
    {
        // Null entries are skipped, and each enemy's swarm meshes are destroyed along with it.
        // Both lists are emptied before the gathered objects are destroyed.
        List<GameObject> allBreaks = new List<GameObject>();
        // enemies clear
        foreach (Enemy e in allEnemies)
        {
            if (e != null)
            {
                allBreaks.Add(e.gameObject);
                if (e.allSwarmObjects.Count > 0)
                {
                    foreach (SwarmMesh sw in e.allSwarmObjects)
                    {
                        allBreaks.Add(sw.gameObject);
                    }
                }
            }

        }
        allEnemies.Clear();

        foreach (NPC n in allNPCs)
        {
            if (n != null)
            {
                allBreaks.Add(n.gameObject);
            }

        }
        allNPCs.Clear();
        // destroy gameobjects
        foreach (GameObject go in allBreaks)
        {
            Destroy(go.gameObject);
        }



    }

    public void DarknessFade()
    {
        // Only raises the flag; the fade is read elsewhere.
        canDarknessFade = true;
    }

    /// <summary>
    /// Expects myCurrentMapPiece to be the new piece and oldMapPiece to be non-null, since the old
    /// piece's letters are reset below. Per-step combat and text state is reset before the new
    /// piece's events, scripts, enemy and NPC are applied.
    /// </summary>
    public void UpdateToNewPosition(bool saveQuest)
    {
        myWorldManager.hasCheckedDist = false;
        myCombatManager.BlockTurnProgress = false;
        canDarknessFade = true;
        myMenuManager.isMacroMapVisible = false;

        foreach (Enemy e in allEnemies)
        {
            e.UpdateTurnBasedMove();
        }

        cameraState = 1;


        // Turn off editor parent if were there
        if (myTestBot.showEditor && myEditManager.isActive)
        {
            myEditManager.UpdateMapPosition();
        }

        // Reset active letters
        foreach (AnimatedLetter al in oldMapPiece.allAnimatedActiveWordLetters)
        {
            al.Reset();
        }

        // check potential routes
        potentialMapPiece = GetPotentialMapPiece(myCurrentMapPiece, lookDirection, false);
        // The emission module is a handle onto the particle system, so enabling it here takes
        // effect on footParticles.
        var emission = footParticles.emission;
        emission.enabled = true;
        myCombatManager.battleCounter = 0f; // just reset this crap to be safe
        myCombatManager.battleCounterLerp = 0f;
        myTextManager.blockTopContainer = false; // if battle, this is true, so set it back for each current node
        // Because this is cleared here, the SetEnemy call below runs unless event or script
        // processing in between assigns it.
        currentlyLoadedEnemy = null; // dont load enemies again!

        // run initial events on a map node, if edittype is none
        List<string> burgerSteps = new List<string>();
        myTextManager.ClearWorldWords();
        //Normal event run checking
        if (!myEditManager.isActive && !myCurrentMapPiece.hasRunEventSteps)
        {
            // Node events run once per piece. When flags exist, only the first entry's first two
            // flags are checked and both must pass; with no flags the events always run. Empty
            // strings are skipped.
            bool triggerEvent = false;
            if (myCurrentMapPiece.myNode.allRawFlags.Count > 0)
            {
                // check to see if requirements are met
                if (mySaveManager.CheckFlag(myCurrentMapPiece.myNode.allRawFlags[0].allFlags[0]) &&
                mySaveManager.CheckFlag(myCurrentMapPiece.myNode.allRawFlags[0].allFlags[1]))
                {
                    triggerEvent = true;
                }
            }
            else
            {
                triggerEvent = true;
            }
            if (triggerEvent)
            {
                myCurrentMapPiece.hasRunEventSteps = true;
                //display script ante 
                foreach (string s in myCurrentMapPiece.myNode.eventStrings)
                {
                    if (s != "")
                    {
                        myEventManager.ProcessEvent(s);
                    }
                }
            }
        }
        if (isLevelReloadingFirst)
        {
            // Prime for worldwords
            for (int i = 0; i < burgerSteps.Count; i++)
            {
                if (i == 0)
                {
                    myEventManager.ProcessEvent(burgerSteps[i] + " ");
                }
                else
                {
                    myEventManager.ProcessEvent(burgerSteps[i]);
                }
            }
        }

        // Auto-rotation runs only until the piece's active word has been activated.
        if (myCurrentMapPiece.myNode.autoRotateOnInteraction && !myCurrentMapPiece.hasActivatedActiveWord)
        {
            StartCoroutine(AutoRotateDirectionDelayed(myCurrentMapPiece.myNode.autoRotateDirection));
        }


        // load next enemy or script
        if (myCurrentMapPiece.allEditorCryptScripts.Count > 0 && myCurrentMapPiece.myActiveWord == "" &&
        !myCurrentMapPiece.hasRunScript && !myEditManager.isActive)
        {
            // allCryptScriptFlags is indexed in step with allEditorCryptScripts. The first script
            // whose two flags both pass runs and marks the piece, so at most one script runs per
            // arrival.
            for (int i = 0; i < myCurrentMapPiece.allEditorCryptScripts.Count; i++)
            {
                if (myCurrentMapPiece.allEditorCryptScripts[i])
                {
                    if (mySaveManager.CheckFlag(myCurrentMapPiece.myNode.allCryptScriptFlags[i].allFlags[0]) &&
                    mySaveManager.CheckFlag(myCurrentMapPiece.myNode.allCryptScriptFlags[i].allFlags[1]))
                    {
                        CryptmasterScript cTemp = myCurrentMapPiece.allEditorCryptScripts[i];
                        if (!cTemp)
                        {
                            break;
                        }
                        myCryptMaster.ProcessScript(cTemp, true, false);
                        myCurrentMapPiece.hasRunScript = true;
                        break;
                    }
                }
            }

        }
        //enable to make so that they cant get you to step on 'em
        bool didEnemyApply = false;
        if (!currentlyLoadedEnemy)
        {
            // didEnemyApply records whether SetEnemy placed an enemy on this piece; it is used
            // below to clear the movement block.
            didEnemyApply = SetEnemy(myCurrentMapPiece, false, false, null, false);
            SetNPC(myCurrentMapPiece);
        }

        // Check for any flee on step fish
        if (myCurrentMapPiece.allFish.Count > 0)
        {
            // Fish marked doesFleeOnStep flee as soon as the player arrives on their piece.
            foreach (FishController f in myCurrentMapPiece.allFish)
            {
                if (f && f.doesFleeOnStep)
                {
                    f.Flee();
                }
            }
        }

        if (didEnemyApply)
        {
            // When an enemy was placed, the between-move block is released so the encounter does
            // not leave movement locked.
            isBlockingBetweenMovement = false;
        }
        canSetWorldText = true;
    }

    // shake camera
    public void ShakeCamera(float _shakeStrength, float _shakeAmount)
    {
        print("shaking camera: strength" + _shakeStrength.ToString() + "  amount:" + _shakeAmount.ToString());
        // The shake runs as a coroutine, so this call returns right away.
        StartCoroutine(DelayedShakeCamera(_shakeStrength, _shakeAmount));
    }
    IEnumerator DelayedShakeCamera(float _shakeStrength, float _shakeAmount)
    {
        // Does nothing when the player has screen shake turned off. Otherwise the loop runs once
        // for each whole step below _shakeAmount and waits 0.2 to 0.4 s between pulses. For
        // example, an amount of 2.5 gives i = 0, 1, 2, which is three pulses.
        if (mySaveManager.screenShake)
        {
            for (int i = 0; i < _shakeAmount; i++)
            {
                cameraShaker = _shakeStrength;
                yield return new WaitForSeconds(0.1f + Random.Range(0.1f, 0.3f));
            }
        }
    }

    public void QuickBlur()
    {
        // Started by name, so the coroutine can also be stopped by the same string.
        StartCoroutine("DelayedQuickBlur");
    }
    IEnumerator DelayedQuickBlur()
    {
        // Narrows fisheye to 0.48 and adds radial blur for 0.2 s, then restores fisheye 0.5 with
        // no radial blur.
        fisheyeIntensity = 0.48f;
        radialIntensity = 0.1f;
        yield return new WaitForSeconds(0.2f);
        fisheyeIntensity = 0.5f;
        radialIntensity = 0f;
    }

    public void MiniBlur()
    {
        StartCoroutine("DelayedMiniBlur");
    }
    IEnumerator DelayedMiniBlur()
    {
        // Fisheye stays at 0.5 while radial blur is added for 0.13 s, then removed.
        fisheyeIntensity = 0.5f;
        radialIntensity = 0.1f;
        yield return new WaitForSeconds(0.13f);
        fisheyeIntensity = 0.5f;
        radialIntensity = 0f;
    }

    public void HitBlur()
    {
        // Starts the same coroutine as MiniBlur.
        StartCoroutine("DelayedMiniBlur");
    }

    IEnumerator DelayedHitBlur()
    {
        // Adds 0.07 radial blur for 0.1 s, then sets it back to zero without touching fisheye.
        radialIntensity = 0.07f;
        yield return new WaitForSeconds(0.1f);
        radialIntensity = 0f;
    }
}
