/*
 * Drives the party's grid movement in a dungeon of map pieces: turning in four directions,
 * stepping backward with blocking checks and a short "fake push" nudge when the way is blocked,
 * snapping or auto-rotating the camera, and choosing the movement type and its sounds for each
 * step. It also starts combat when an attacking enemy shares the party's map piece, and runs the
 * timed fade-and-load sequence that swaps levels behind a cover door or black screen. Directions
 * are the ints 0 to 3 held in lookDirection, and InverseMapVal gives the opposite one. Flags such
 * as isBlockingKickingToCheck, canFakePush and blockInput are shared across coroutines, so a move
 * or load runs to completion before the next one begins.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public partial class GameManager : MonoBehaviour
{
    /// <summary>
    /// Called repeatedly: it rebuilds a small random camera jitter and flips the head-bob target
    /// between two heights on each call while the party is moving.
    /// </summary>
    void SuperFastLoop()
    {
        var movementRange = 0f;

        if (myCurrentMapPiece && mySaveManager && (mySaveManager.headBob))
        {
            // The jitter range grows with floor roughness and move speed but is capped at 0.75.
            // For example, roughness 1 and speed 0.5 give 1 * 0.5 * 0.75 = 0.375; with head bob
            // off or no current piece the range stays 0 and the jitter is zero.
            movementRange = Mathf.Clamp((myCurrentMapPiece.movementRoughness * partyMoveSpeedActual * 0.75f), 0f, 0.75f);
        }
        subtleCamRot = new Vector3(Random.Range(-movementRange, movementRange),
                              Random.Range(-movementRange, movementRange),
                              Random.Range(-movementRange, movementRange));

        if (!lockMovementPosition)
        {
            if (!isAtTarget)
            {
                // While not at the target, each call swaps between the up target 0.25 and the down
                // target -0.12, so consecutive calls give an alternating bob.
                if (bobDirection == 0)
                {
                    bobDirection = 1;
                    bobTarget = 0.25f;
                }
                else
                {
                    bobDirection = 0;
                    bobTarget = -0.12f;
                }
            }
        }
    }

    /// <summary>
    /// Replaces the loaded NPC with the given map piece's NPC, leaving it null when that piece has
    /// none.
    /// </summary>
    public void SetNPC(MapPiece _currentMapPiece)
    {
        if (currentlyLoadedNPC != null)
        {
            currentlyLoadedNPC = null;
        }

        if ((currentlyLoadedNPC == null) && (_currentMapPiece.myMapNPC != null))
        {
            currentlyLoadedNPC = _currentMapPiece.myMapNPC;
        }
    }

    /// <summary>
    /// Tries to start combat on the current piece and returns true when the way ahead is blocked,
    /// in which case no enemy is loaded. Nothing happens when combat is already possible, combat is
    /// blocked by the combat manager or test bot, or the game is paused for "enemy".
    /// </summary>
    public bool SetEnemy(MapPiece _currentMapPiece, bool _forceEnemy, bool _doesAutoRotate, Enemy _targEnemy, bool _ignoreBlocking = false)
    {
        bool returnBlock = false;
        Enemy loadEnemy = null;

        if (!myCombatManager.CanAttackEnemy(true) && (!myCombatManager.isBlockingCombat) && (!myTestBot.doesBlockCombat) && !isIngamePaused("enemy"))
        {
            // A blocked check stops enemy loading unless the caller passes _ignoreBlocking.
            if (IsBlockedCheck(false, true) && !_ignoreBlocking)
            {
                returnBlock = true;
            }


            if (!returnBlock)
            {
                // With _forceEnemy, only the given enemy is used. If _targEnemy is null, nothing
                // is loaded and no scan happens.
                if (_forceEnemy && _targEnemy)
                {
                    loadEnemy = _targEnemy;
                }

                if (!_forceEnemy)
                {
                    // Without forcing, the first enemy in allEnemies that stands on the party's
                    // current piece and attacks is chosen; other enemies on that piece are
                    // ignored.
                    foreach (Enemy _enemy in allEnemies)
                    {
                        if ((_enemy.myCurrentMapPiece != null) && (_enemy.myCurrentMapPiece == myCurrentMapPiece))
                        {
                            if (_enemy.doesAttack == true)
                            {
                                loadEnemy = _enemy;
                                break;
                            }
                        }
                    }
                }
            }


            if (!returnBlock)
            {
                bool dontLoadDied = false;
                if (loadEnemy)
                {
                    // A dead enemy is hidden here and never loaded, and a non-attacking one is
                    // also skipped.
                    if (loadEnemy.hasDied)
                    {
                        loadEnemy.gameObject.SetActive(false);
                        dontLoadDied = true;
                    }

                    if (loadEnemy.doesAttack == false)
                    {
                        dontLoadDied = true;
                    }
                }


                if (loadEnemy && !dontLoadDied)
                {
                    // The mini brain is closed before ConfirmEnemy switches the UI into battle
                    // mode.
                    myBrainController.QuickCloseMiniBrain();
                    ConfirmEnemy(loadEnemy, _doesAutoRotate);
                }
            }
            else
            {
                // When blocked, the party may kick or push again and the enemy attack flag is
                // cleared.
                canKickDoor = true;
                canEnemyAttack = false;
            }
        }


        // Runs on every call, including early exits, so the combat manager can re-evaluate whether
        // a battle starts or ends.
        myCombatManager.CheckCombatStartorEnd();
        return returnBlock;
    }

    /// <summary>
    /// Puts the given enemy into combat and sets up the battle UI, audio and timing. The guard lets
    /// only one enemy be loaded at a time, so a second call while currentlyLoadedEnemy is set does
    /// nothing.
    /// </summary>
    void ConfirmEnemy(Enemy currEnem, bool _doesAutoRotate)
    {
        if (currEnem && !currentlyLoadedEnemy && (!myCombatManager.isBlockingCombat) && (!myTestBot.doesBlockCombat))
        {
            MonoBehaviour.print("SETTING ENEMY TO COMBAT!");
            currentlyLoadedEnemy = currEnem;
            // Taken before the auto-rotate step below, which compares this piece's grid position
            // with the party's.
            MapPiece targetMap = currentlyLoadedEnemy.myCurrentMapPiece;

            blockMovement = true;

            // Resets the hourglass: it turns to 180 degrees, the alternate sand objects are shown
            // in place of the usual ones, and the particle effect is stopped here and restarted
            // further down once the battle container is active.
            myCombatManager.hourglassZTarg = 180f;
            myCombatManager.hourglassSandBottom.gameObject.SetActive(false);
            myCombatManager.hourglassSandTop.gameObject.SetActive(false);
            myCombatManager.hourglassSandBottom1.gameObject.SetActive(true);
            myCombatManager.hourglassSandTop1.gameObject.SetActive(true);

            myCombatManager.blockBattleCounterAdvance = false;

            myCombatManager.hourglassSandPFX.Stop();
            myCombatManager.hourGlassCanPush = true;
            myCombatManager.hourglass.SetActive(true);

            myTextManager.isScrollDisplaying = false;
            myTextManager.isScrollOpen = false;

            myCombatManager.damageIconScaler = 0.7f;

            // Lines the no-cast icon up vertically with the spell text container, keeping its x
            // and z.
            nocastIcon.transform.position = new Vector3(nocastIcon.transform.position.x, spellTextContainer.transform.position.y, nocastIcon.transform.position.z);
            nocastIcon.SetActive(true);

            if (mySaveManager.doesUseSpeech)
            {
                mySaveManager.StartSpeech(false);
            }

            if (myTestBot.useJoypad)
            {
                // With a joypad the controller timer multiplier is 0.65 instead of 1.
                myCombatManager.controllerTimerReducer = 0.65f;
            }
            else
            {
                myCombatManager.controllerTimerReducer = 1f;
            }
            if (myTestBot.hideCanvases)
            {
                myCombatManager.hourglass.gameObject.SetActive(false);
            }

            myInventory.ActivateShop(false);


            myMiniGameManager.canSpawnPoliceBook = true;
            myMiniGameManager.lastEnemyName = currEnem.actualName;
            myMiniGameManager.lastEnemyRace = currEnem.raceName;
            myMiniGameManager.lastEnemyWeapon = currEnem.weaponName;
            myMiniGameManager.hasHalted = false;


            myCombatManager.damageText.text = currEnem.attackDamage.ToString();

            foreach (CharacterHUD _chud in allCharacterUI)
            {
                _chud.ReadyForCombat();
            }

            // Every spell leaves cooldown when a battle starts.
            foreach (var spellStat in mySpellManager.allSpells)
            {
                spellStat.isOnActiveCooldown = false;
            }

            enemyBattleContainer.gameObject.SetActive(true);
            myCombatManager.isHourglassActive = true;
            myCombatManager.hourglassSandPFX.Play();

            // An enemy's own music track wins. Otherwise a random standard battle track is picked,
            // which needs allStandardBattle to be non-empty.
            if (currEnem.overrideMusic != "")
            {
                myAudioManager.SetBattleAudio(currEnem.overrideMusic, false);
            }
            else
            {
                myAudioManager.SetBattleAudio(myAudioManager.allStandardBattle[Random.Range(0, myAudioManager.allStandardBattle.Count)], false);
            }

            // Tests for a blocker in the direction opposite to lookDirection. A blocked result
            // doubles the enemy's attack windup from 4 to 8.
            bool isBlocked = CheckBlockers(true, lookDirection, myCurrentMapPiece, true, GetPotentialMapPiece(myCurrentMapPiece, InverseMapVal(lookDirection), true));
            float combatAttackWindup = 8f;
            if (!isBlocked)
            {
                combatAttackWindup = 4f;
            }

            currentlyLoadedEnemy.EnterCombat(combatAttackWindup);

            if (currentlyLoadedEnemy.usesPassiveMurderWord)
            {
                // Passive murder words pick one entry at random from allMurderWords.
                currentPassiveMurderWord = currentlyLoadedEnemy.allMurderWords[Random.Range(0, currentlyLoadedEnemy.allMurderWords.Count)];
            }

            if (currentlyLoadedEnemy.UsesMurderWord)
            {
                // With multiple murder words, the sequence restarts at index 0 and the first one
                // is shown. Otherwise a random word from allMurderWords is looked up and shown.
                if (currentlyLoadedEnemy.useMultipleMurderWords)
                {
                    currentlyLoadedEnemy.currentMurderWordMultiple = 0;
                    myTextManager.GenerateEnemyName(mySaveManager.ReturnLookup("murdername", currentlyLoadedEnemy.multipleMurderWords[currentlyLoadedEnemy.currentMurderWordMultiple]));
                }
                else
                {
                    myTextManager.GenerateEnemyName(mySaveManager.ReturnLookup("murdername", currentlyLoadedEnemy.allMurderWords[Random.Range(0, currentlyLoadedEnemy.allMurderWords.Count)]));
                }
            }

            // Special text is shown upper-cased through the "sentence" lookup. When it is empty,
            // the container is hidden and the text cleared so the previous enemy's text does not
            // stay.
            if (currentlyLoadedEnemy.specialText != "")
            {
                specialTextContainer.SetActive(true);
                myCombatManager.enemySpecialText.text = mySaveManager.ReturnLookup("sentence", currentlyLoadedEnemy.specialText).ToUpper();
            }
            else
            {
                specialTextContainer.SetActive(false);
                myCombatManager.enemySpecialText.text = "";
            }

            // An enemy with a charge pool plays its charge emote; all others play the standard
            // combat emote.
            if (currentlyLoadedEnemy.chargePool != "")
            {
                currentlyLoadedEnemy.ChargeEmote();
            }
            else
            {
                currentlyLoadedEnemy.CombatEmote();
            }

            if (_doesAutoRotate)
            {
                // Picks the facing that points at the enemy's piece: larger x gives 2, smaller x
                // gives 0, larger y gives 1, smaller y gives 3. Pieces on a diagonal, or the same
                // piece, match none of these, so dorot stays false and no rotation happens.
                int targRot = 0; bool dorot = false;
                if ((targetMap.xPos > myCurrentMapPiece.xPos) && (targetMap.yPos == myCurrentMapPiece.yPos))
                {
                    targRot = 2;
                    dorot = true;
                }

                if ((targetMap.xPos < myCurrentMapPiece.xPos) && (targetMap.yPos == myCurrentMapPiece.yPos))
                {
                    targRot = 0;
                    dorot = true;
                }

                if ((targetMap.yPos > myCurrentMapPiece.yPos) && (targetMap.xPos == myCurrentMapPiece.xPos))
                {
                    targRot = 1;
                    dorot = true;
                }

                if ((targetMap.yPos < myCurrentMapPiece.yPos) && (targetMap.xPos == myCurrentMapPiece.xPos))
                {
                    targRot = 3;
                    dorot = true;
                }

                if (_doesAutoRotate && dorot)
                {
                    AutoRotateDirection(targRot);
                }
            }


            if (currEnem)
            {
                string formatName = mySaveManager.ReturnLookup("name", currEnem.actualName);
                myTextManager.SetupEnemyName(currEnem, formatName);
                lastEnemyName = formatName;

                if (currEnem.combatStartPool != "")
                {
                    myAudioManager.PlayPoolAudio(currEnem.combatStartPool);
                }


                // The turn-based time added grows with the displayed name length, kept between 3
                // and 6. For example, 4 characters give 4.8, 2 give 2.4 and become 3, and 10 give
                // 12 and become 6.
                myCombatManager.turnBasedAdder = Mathf.Clamp(formatName.Length * 1.2f, 3f, 6f);

                myCombatManager.GetNewEnemyTarget();
            }
        }
    }

    /// <summary>
    /// Immediately puts the party and camera at mapLoadPosition plus camera height and move offset,
    /// facing _direction, with no smoothing. Direction maps to yaw as direction * 90 - 90, so 0 is
    /// -90, 1 is 0, 2 is 90 and 3 is 180.
    /// </summary>
    public void InstantSnapPosition(int _direction, bool quickSnap)
    {
        if (!quickSnap)
        {
            MonoBehaviour.print("WARNING: AUTO ROTATING!");
            blockLookTarget = false;
            lookDirection = _direction;
            Vector3 rotCalc = Vector3.zero;
    
            Vector3 rotTarget = new Vector3(0f, ((_direction * 90f) - 90f), 0f);
            // Setting both movementSmoother and cameraMoveBlend to the same point keeps any later
            // blending from sliding the party back from where it was.
            movementSmoother = mapLoadPosition + new Vector3(0f, cameraHeight + moveHeightOffset, 0f);
            cameraMoveBlend = movementSmoother;
            PartyControllerObj.transform.position = movementSmoother;
            var e = footParticles.emission;
            e.enabled = false;
            Quaternion q = Quaternion.Euler(rotTarget);
            cameraRotTarget.transform.rotation = q;
            PartyControllerObj.transform.rotation = q;
            // In this branch the camera copies partySubController's current rotation, which this
            // branch leaves unchanged.
            myCameraObj.transform.rotation = partySubController.transform.rotation;
            myWorldManager.persistAudioContainer.transform.position = movementSmoother;
        }
        else
        {
            MonoBehaviour.print("WARNING: QUICK AUTO ROTATING!");
            blockLookTarget = false;
            lookDirection = _direction;
            Vector3 rotCalc = Vector3.zero;
            Vector3 rotTarget = new Vector3(0f, ((_direction * 90f) - 90f), 0f);
            movementSmoother = mapLoadPosition + new Vector3(0f, cameraHeight + moveHeightOffset, 0f);
            cameraMoveBlend = movementSmoother;
            PartyControllerObj.transform.position = movementSmoother;
            var e = footParticles.emission;
            e.enabled = false;
            // The quick branch also clears existing foot particles and rotates partySubController
            // to q, so the camera ends up with the new rotation at once.
            footParticles.Clear();
            Quaternion q = Quaternion.Euler(rotTarget);
            cameraRotTarget.transform.rotation = q;
            PartyControllerObj.transform.rotation = q;
            partySubController.transform.rotation = q;
            myCameraObj.transform.rotation = partySubController.transform.rotation;
            myWorldManager.persistAudioContainer.transform.position = movementSmoother;
        }
    }
    /// <summary>
    /// After 0.4 seconds, turns the party to face the opposite of _direction, but only if it has
    /// reached its target and the edit manager is inactive at that moment.
    /// </summary>
    IEnumerator AutoRotateDirectionDelayed(int _direction)
    {
        yield return new WaitForSeconds(0.4f);

        if (isAtTarget && !myEditManager.isActive)
        {
            AutoRotateDirection(InverseMapVal(_direction));
        }
    }

    /// <summary>
    /// Changes facing by setting lookDirection and recomputing the look target. Unlike RotateLeft
    /// and RotateRight, it checks no turn permissions and updates neither the potential wall nor
    /// the world text.
    /// </summary>
    public void AutoRotateDirection(int _direction)
    {
        MonoBehaviour.print("WARNING: AUTO ROTATING!");

        lookDirection = _direction;

        blockLookTarget = false;

        SetMapLookTarget(false);
    }

    public void FadeandLoadMap(string _mapName, float _fadeSpeed, bool doesFade, bool _doesReloadAtSave, bool _isFromDeath)
    {
        StartCoroutine(DelayedFadeandLoadMap(_mapName, _fadeSpeed, doesFade, _doesReloadAtSave, _isFromDeath));
    }

    /// <summary>
    /// Timed level-swap sequence of about 1.9 seconds in all. It locks input and physics, raises a
    /// cover door or black cover, loads the named level after 0.5 s, opens and closes the door over
    /// the next second, then destroys the door and every overworld warp and gives control back.
    /// </summary>
    IEnumerator DelayedFadeandLoadMap(string _mapName, float _fadeSpeed, bool _doesFade, bool _doesReloadAtSave, bool _isFromDeath)
    {
        // Clears queued movement so no step queued on the old level carries over into the new one.
        // canQueMovement is turned back on only at the end.
        isQueingMovement = false;
        canQueMovement = false;
        autoQueMovement = false;

        blackBackdropRend.material.SetTexture("_Tileable", defaultBoxTexture);

        doesFadeToBlack = _doesFade;
        fadeSpeed = _fadeSpeed;
        blockInput = 1f;
        lockMovementPosition = true;
        // Both rigidbodies are kinematic while the level swaps, and are set back to non-kinematic
        // at the end.
        partyRigid.isKinematic = true;
        partyCapsuleRigid.isKinematic = true;
        myMenuManager.minimapRendFaderAdderLerp = 0f;
        bobLerp = 0f;

        myWorldManager.AddPersistentAudio();

        // The first cover door found on the wall in front is used. A portal door, or having no
        // wall to cover with, shows black over the load instead.
        if (potentialMapWall && myCryptMaster.coverDoor == null)
        {
            if (potentialMapWall.warpCoverDoor)
            {
                myCryptMaster.SetCoverDoor(potentialMapWall.warpCoverDoor);

                if (potentialMapWall.warpCoverDoor.isPortal)
                {
                    isCoveringLoadWithBlack = true;
                }
            }
        }
        else
        {
            isCoveringLoadWithBlack = true;
        }

        myMenuManager.StartFadeMiniMap();
        yield return new WaitForSeconds(0.5f);

        if (myCryptMaster.coverDoor)
        {
            foreach (ParticleSystem _psys in myCryptMaster.coverDoor.allParticles)
            {
                _psys.Play();
            }
        }

        string loadMap = _mapName;

        // Level names are matched case-insensitively and only the first match loads. If no level
        // matches, nothing loads, but the rest of the sequence still runs and unlocks the party.
        foreach (LevelFile _level in myCryptMaster.allLoadableLevels)
        {
            if (_level.levelName.ToLower() == loadMap.ToLower())
            {
                LoadMap(_level, _doesReloadAtSave, _isFromDeath);

                break;
            }
        }


        yield return new WaitForSeconds(0.5f);


        if (myCryptMaster.coverDoor)
        {
            // The "Open" trigger is sent only if the animator really has that parameter.
            if ((myCryptMaster.coverDoor.doorAnimator) && HasParameter("Open", myCryptMaster.coverDoor.doorAnimator))
            {
                myCryptMaster.coverDoor.doorAnimator.SetTrigger("Open");
            }

            if (myCryptMaster.coverDoor.allOpenClips != "")
            {
                myAudioManager.PlayPoolOrGeneric(myCryptMaster.coverDoor.allOpenClips.ToLower());
            }
        }


        yield return new WaitForSeconds(0.4f);

        // The cover door lerps out only when it is not a portal.
        isCoverDoorLerpingOut = true;
        if (myCryptMaster.coverDoor && myCryptMaster.coverDoor.isPortal)
        {
            isCoverDoorLerpingOut = false;
        }
        // Input and position are unlocked here, before the door has closed and been destroyed.
        blockInput = 0f;
        lockMovementPosition = false;

        yield return new WaitForSeconds(0.2f);
        blackFadeInDelay = 0f;

        if (myCryptMaster.coverDoor)
        {
            coverDoorBlackLerpOut = false;

            if (myCryptMaster.coverDoor.allCloseClips != "")
            {
                myAudioManager.PlayPoolOrGeneric(myCryptMaster.coverDoor.allCloseClips.ToLower());
            }
        }


        yield return new WaitForSeconds(0.3f);

        if (myCryptMaster.coverDoor)
        {
            Destroy(myCryptMaster.coverDoor.gameObject);
            myCryptMaster.coverDoor = null;
        }

        // The warp GameObjects are first copied into a separate list, so the overworld list can be
        // cleared before the objects are destroyed.
        List<GameObject> allWarps = new List<GameObject>();

        foreach (WarpObject _warp in myOverworld.allWarps)
        {
            allWarps.Add(_warp.gameObject);
        }

        myOverworld.allWarps.Clear();


        foreach (GameObject _warp in allWarps)
        {
            Destroy(_warp);
        }


        // The black cover only lerps out when the crypt master is not activated.
        if (!myCryptMaster.isCryptMasterActivated)
        {
            coverDoorBlackLerpOut = true;
        }

        isCoverDoorLerpingOut = false;
        blackFadeInDelay = 0f;

        partyCapsuleRigid.isKinematic = false;
        partyRigid.isKinematic = false;

        fadeSpeed = 1f;
        canQueMovement = true;
    }

    /// <summary>
    /// Scans the animator's parameters by exact, case-sensitive name.
    /// </summary>
    bool HasParameter(string paramName, Animator animator)
    {
        foreach (AnimatorControllerParameter param in animator.parameters)
        {
            if (param.name == paramName)
                return true;
        }
        return false;
    }

    /// <summary>
    /// Three recognised storefront names, compared case-insensitively, choose prefab index 0, 1 or
    /// 2 and store the name upper-cased. An unknown name creates no manager, but the version text
    /// is still refreshed.
    /// </summary>
    public void SetupStorefront(string _storefrontName)
    {
        print("setting up storefront: " + _storefrontName);

        GameObject targStorefront = null;

        if (_storefrontName.ToLower() == "steam")
        {
            targStorefront = allStoreManagerPrefabs[0];
            mySaveManager.storefrontName = _storefrontName.ToUpper();
        }


        if (_storefrontName.ToLower() == "gog")
        {
            targStorefront = allStoreManagerPrefabs[1];
            mySaveManager.storefrontName = _storefrontName.ToUpper();
        }

        if (_storefrontName.ToLower() == "egs")
        {
            targStorefront = allStoreManagerPrefabs[2];
            mySaveManager.storefrontName = _storefrontName.ToUpper();
        }

        if (targStorefront != null)
        {
            // Only one manager named "STOREFRONT_MANAGER" is created. It is kept across scene
            // loads, so later calls find it and skip creating another.
            if (!GameObject.Find("STOREFRONT_MANAGER"))
            {
                GameObject _pushStore = (GameObject)Instantiate(targStorefront);
                _pushStore.name = "STOREFRONT_MANAGER";
                DontDestroyOnLoad(_pushStore);
            }
        }

        SetVersionText();
    }


    public void LoadSpecificMap(string _mapName, bool doesFade, float _fadeSpeed, bool _doesReloadAtSave = false, bool _isFromDeath = false)
    {
        isRespawnLoading = false;
        FadeandLoadMap(_mapName, _fadeSpeed, doesFade, _doesReloadAtSave, _isFromDeath);
    }

    /// <summary>
    /// Respawn path: it ends the current battle, resets the orchestral and overlay music, then
    /// reloads. With a save point it reloads that point's level with reload-at-save on; without one
    /// it reloads the current level from its start zone. Both use a fade speed of 12.
    /// </summary>
    public void ReloadAtSavePoint()
    {
        debugText.text += "/starting reloading at save point";

        myCombatManager.isBlockingCombat = true;
        currentlyLoadedEnemy = null;

        myCombatManager.EndBattleGraphics();

        myAudioManager.currentOrchestralMusic = -1;
        myAudioManager.overlayTrackVolume = 0f;

        if (mySaveManager.currentSavePoint != null && mySaveManager.hasSavePoint)
        {
            MonoBehaviour.print("USING SAVE NODE TO RELOAD!");
            mySaveManager.isFirstLoadSavePoint = true;
            forceLoadOnStartZone = false;
            FadeandLoadMap(mySaveManager.currentSavePoint.levelName.ToLower(), 12f, true, true, true);
        }
        else
        {
            MonoBehaviour.print("WARNING: CANNOT FIND CURRENT SAVE FILE, LOADING FROM START NODE INSTEAD!");
            isRespawnLoading = false;
            forceLoadOnStartZone = true;
            FadeandLoadMap(currentLevelFile.levelName.ToLower(), 12f, true, false, true);
        }
    }

    /// <summary>
    /// Sets the layer on every descendant of trans, but not on trans itself.
    /// </summary>
    public void ChangeLayersRecursively(Transform trans, string name)
    {
        foreach (Transform child in trans)
        {
            child.gameObject.layer = LayerMask.NameToLayer(name);
            ChangeLayersRecursively(child, name);
        }
    }

    /// <summary>
    /// Turns the party one step counter-clockwise through 3, 2, 1, 0 and wraps 0 back to 3. It
    /// needs canTurn together with either canKickDoor or canFlee. It then recomputes the look
    /// target, cancels any fake push, and refreshes the wall, world text and the piece ahead.
    /// </summary>
    public void RotateLeft()
    {
        if ((canKickDoor && canTurn) || (canFlee && canTurn))
        {
            blockLookTarget = false;

            if (mySaveManager.myTwitchChat)
            {
                mySaveManager.myTwitchChat.MovementResetCountdown();
            }

            if (lookDirection > 0)
            {
                lookDirection--;
            }
            else
            {
                lookDirection = 3;
            }

            foreach (var myCharUI in allCharacterUI)
            {
                // Head rotation 0 marks a left turn; RotateRight uses 1 and forward or back moves
                // use 0.5.
                myCharUI.animHeadRot = 0f;
            }

            SetMapLookTarget(false);
            StopFakePush();

            GetPontentialMapWall(myCurrentMapPiece, lookDirection);
            myTextManager.SetWorldText();

            potentialMapPiece = GetPotentialMapPiece(myCurrentMapPiece, lookDirection, false);
        }
    }

    /// <summary>
    /// Stops both fake-push coroutines, clears the position offset and allows a new push. Stopping
    /// by name only affects coroutines started by name, which is how FakeMoveFoward and
    /// FakeMoveBackward start them.
    /// </summary>
    void StopFakePush()
    {
        StopCoroutine("DelayedFakeMoveForward");
        StopCoroutine("DelayedFakeMoveBackward");
        partyForwardPosOffset = 0f;
        canFakePush = true;
    }

    /// <summary>
    /// Clockwise counterpart of RotateLeft: 0, 1, 2, 3, with 3 wrapping to 0, under the same
    /// permission rule.
    /// </summary>
    public void RotateRight()
    {
        if ((canKickDoor && canTurn) || (canFlee && canTurn))
        {
            blockLookTarget = false;

            if (mySaveManager.myTwitchChat)
            {
                mySaveManager.myTwitchChat.MovementResetCountdown();
            }

            if (lookDirection < 3)
            {
                lookDirection++;
            }
            else
            {
                lookDirection = 0;
            }

            foreach (var myCharUI in allCharacterUI)
            {
                myCharUI.animHeadRot = 1f;
            }

            SetMapLookTarget(false);
            StopFakePush();

            GetPontentialMapWall(myCurrentMapPiece, lookDirection);
            myTextManager.SetWorldText();

            potentialMapPiece = GetPotentialMapPiece(myCurrentMapPiece, lookDirection, false);
        }
    }

    /// <summary>
    /// Gives the opposite facing: 0 and 2 swap, and 1 and 3 swap. Any other value returns 0.
    /// </summary>
    public int InverseMapVal(int _startingVal)
    {
        int returnVal = 0;

        if (_startingVal == 2)
        {
            returnVal = 0;
        }

        if (_startingVal == 1)
        {
            returnVal = 3;
        }

        if (_startingVal == 0)
        {
            returnVal = 2;
        }

        if (_startingVal == 3)
        {
            returnVal = 1;
        }

        return returnVal;
    }

    /// <summary>
    /// Chooses partyMoveType and its height offset, then plays that type's sounds. The type is
    /// either forced by index or found by comparing names case-insensitively with the next piece's
    /// movement type. If no name matches, type 0 is used, so allMoveTypes must not be empty and
    /// forceMove must be a valid index.
    /// </summary>
    void GetMapMoveType(MapPiece _nextMap, bool forceMoveType, int forceMove)
    {
        int storeNum = 0;
        bool foundType = false;

        if (!forceMoveType)
        {
            foreach (moveType _movetype in allMoveTypes)
            {
                if (_movetype.movementName.ToLower() == _nextMap.movementType.ToLower())
                {
                    partyMoveType = storeNum;
                    moveHeightOffset = _movetype.heightOffset;
                    foundType = true;
                    break;
                }
                storeNum++;
            }
        }
        else
        {
            partyMoveType = forceMove;
            moveHeightOffset = allMoveTypes[forceMove].heightOffset;
            foundType = true;
        }

        if (foundType == false)
        {
            partyMoveType = 0;
            moveHeightOffset = allMoveTypes[0].heightOffset;
        }

        if (allMoveTypes[partyMoveType].doesUseAudioPool)
        {
           myAudioManager.PlayPoolAudio(allMoveTypes[partyMoveType].movementAudioPool.ToLower());
        }

        if (allMoveTypes[partyMoveType].doesUseSingularFootsteps)
        {
            myAudioManager.PlayFootSteps(allMoveTypes[partyMoveType].footStepType.ToLower());
        }
    }

    /// <summary>
    /// Decides the movement type for a step from oldMap to nextMap. Later calls override earlier
    /// ones, and each call plays its sounds, so one step can play several. A blocked direction with
    /// world words on either piece forces the blocked type. Blocking on nextMap's side facing back
    /// also forces nextMap's own blocked type. A positive generic override on oldMap is applied
    /// last and always wins.
    /// </summary>
    void ProcessMovementType(MapPiece oldMap, MapPiece nextMap)
    {
        if (oldMap.myNode != null)
        {
            if ((oldMap.allWorldWords.Count > 0) && (lookDirection == oldMap.myNode.blockDirection) && (oldMap.myNode.blockDirection != -1))
            {
                GetMapMoveType(nextMap, true, oldMap.myNode.blockedMovementType);
            }
            else if ((nextMap.allWorldWords.Count > 0) && (InverseMapVal(lookDirection) == nextMap.myNode.blockDirection) && (nextMap.myNode.blockDirection != -1))
            {
                GetMapMoveType(nextMap, true, oldMap.myNode.blockedMovementType);
            }
            else
            {
                GetMapMoveType(nextMap, false, 0);
            }
        }
        else
        {
            GetMapMoveType(nextMap, false, 0);
        }

        if (myCurrentMapPiece.myNode != null)
        {
            int reverse = InverseMapVal(lookDirection);
            if ((nextMap.allWorldWords.Count > 0) && (reverse == nextMap.myNode.blockDirection) && (nextMap.myNode.blockDirection != -1))
            {
                GetMapMoveType(nextMap, true, nextMap.myNode.blockedMovementType);
            }
        }

        if (oldMap.myNode != null && oldMap.myNode.genericMovementTypeOverride > 0)
        {
            GetMapMoveType(nextMap, true, oldMap.myNode.genericMovementTypeOverride);
        }
    }

    /// <summary>
    /// Reverses only when kicking and reversing are both allowed, but the head animation is reset
    /// to centre in every case.
    /// </summary>
    public void ProcessBackwards()
    {
        if ((canKickDoor && canReverse))
        {
            ReverseMove();
        }

        foreach (var myCharUI in allCharacterUI)
        {
            myCharUI.animHeadRot = 0.5f;
        }
    }

    /// <summary>
    /// Moves forward when canKickDoor is set, and always centres the head animation.
    /// </summary>
    public void ProcessCenterClick()
    {
        if ((canKickDoor))
        {
            MoveForward();
        }

        foreach (var myCharUI in allCharacterUI)
        {
            myCharUI.animHeadRot = 0.5f;
        }
    }

    /// <summary>
    /// Points lookTarget 10 units past the standing node toward the door node for lookDirection: 0
    /// is left, 1 up, 2 right, and 3 or more down. It also refreshes potentialMapPiece. It returns
    /// early while the isReversing field is set, whatever the argument.
    /// </summary>
    public void SetMapLookTarget(bool _isReversing)
    {
        Vector3 standingPoint = Vector3.zero;

        if (myCurrentMapPiece)
        {
            if (isReversing)
            {
                return;
            }

            if (lookDirection == 0)
            {
                standingPoint = myCurrentMapPiece.leftDoorNode.transform.position;
            }

            if (lookDirection == 1)
            {
                standingPoint = myCurrentMapPiece.upDoorNode.transform.position;
            }

            if (lookDirection == 2)
            {
                standingPoint = myCurrentMapPiece.rightDoorNode.transform.position;
            }

            if (lookDirection >= 3)
            {
                standingPoint = myCurrentMapPiece.downDoorNode.transform.position;
            }

            Vector3 lookDir = (myCurrentMapPiece.standingNode.transform.position - standingPoint).normalized;
            lookTarget = myCurrentMapPiece.standingNode.transform.position - (lookDir * 10f);

            potentialMapPiece = GetPotentialMapPiece(myCurrentMapPiece, lookDirection, false);
        }
    }

    /// <summary>
    /// Alternates direction: if the last move was backward it moves forward, otherwise it reverses.
    /// </summary>
    public void PushBackward()
    {
        print("push backward " + prevMoveBackward);

        if (prevMoveBackward)
        {
            MoveForward();
        }
        else
        {
            ReverseMove();
        }
    }

    /// <summary>
    /// Marks a reverse in progress and starts the backward coroutine, unless a blocking check is
    /// already running.
    /// </summary>
    public void ReverseMove()
    {
        blockLookTarget = true;
        isReversing = true;
        prevMoveBackward = true;

        if (mySaveManager.myTwitchChat)
        {
            mySaveManager.myTwitchChat.MovementResetCountdown();
        }

        if (!isBlockingKickingToCheck)
        {
            StartCoroutine("DelayedMoveBackward");
        }
    }

    /// <summary>
    /// Waits for any running check, takes the check flag, and after 0.05 s tests the side behind
    /// the party. If something blocks, it steps back into the piece in lookDirection unless that
    /// piece's events include a "fadeandloadmap" warp or blocking-between-movement is on. If
    /// nothing blocks, it plays a short fake backward nudge. Flags are released after 0.3 s.
    /// </summary>
    IEnumerator DelayedMoveBackward()
    {
        while (isBlockingKickingToCheck)
        {
            yield return null;
        }

        if (!isBlockingKickingToCheck)
        {
            isBlockingKickingToCheck = true;
            yield return new WaitForSeconds(0.05f);

            bool isBlocked = CheckBlockers(false, lookDirection, myCurrentMapPiece, true, GetPotentialMapPiece(myCurrentMapPiece, InverseMapVal(lookDirection), false));
            bool ignoreBlocked = false;
            if (isBlockingBetweenMovement)
            {
                ignoreBlocked = true;
            }


            if (isBlocked && !ignoreBlocked)
            {
                potentialMapPiece = GetPotentialMapPiece(myCurrentMapPiece, lookDirection, true);
                if (potentialMapPiece != null)
                {
                    if ((potentialMapPiece.myNode.eventStrings.Count > 0) && !myEditManager.isActive)
                    {
                        foreach (string _event in potentialMapPiece.myNode.eventStrings)
                        {
                            if (_event != "")
                            {
                                char[] delimiterChars = { '/' };
                                // Events are '/'-separated, and only the first field is checked
                                // against "fadeandloadmap".
                                string[] parseString = _event.ToString().Split(delimiterChars);

                                if (parseString.Length > 0)
                                {
                                    if (parseString[0] == "fadeandloadmap")
                                    {
                                        ignoreBlocked = true;
                                        MonoBehaviour.print("WARNING: BLOCKING REVERSE INTO WARP!");
                                    }
                                }
                            }
                        }
                    }

                    if (!ignoreBlocked)
                    {
                        // oldMapPiece must be stored before myCurrentMapPiece changes, because
                        // ProcessMovementType compares the two.
                        oldMapPiece = myCurrentMapPiece;
                        myCurrentMapPiece = potentialMapPiece;
                        ProcessMovementType(oldMapPiece, potentialMapPiece);


                        currentStandTarget = myCurrentMapPiece.standingNode;
                        SetMapLookTarget(true);

                        canKickDoor = false;
                        hasKicked = false;

                        myTextManager.ResetTopText();

                        // On a sliding piece the move chains. ReverseMove runs while the check
                        // flag is still held, so it only sets flags; the coroutine started next
                        // waits in the loop above until this one clears the flag, then steps
                        // again.
                        if (myCurrentMapPiece.doesSlide && !myEditManager.isActive)
                        {
                            UpdateToNewPosition(true);
                            ReverseMove();
                            StartCoroutine("DelayedMoveBackward");
                        }
                        else
                        {
                            UpdateToNewPosition(true);
                        }
                    }
                }
            }
            else if (!isBlocked)
            {
                if (canFakePush)
                {
                    FakeMoveBackward();
                }
            }

            yield return new WaitForSeconds(0.3f);

            isReversing = false;
            isBlockingKickingToCheck = false;
        }
    }

    void FakeMoveFoward()
    {
        canFakePush = false;
        StartCoroutine("DelayedFakeMoveForward");
    }

    /// <summary>
    /// Nudges the party forward by 0.7 for 0.2 s, then keeps pushes blocked for another 0.5 s.
    /// </summary>
    IEnumerator DelayedFakeMoveForward()
    {
        partyForwardPosOffset = 0.7f;
        yield return new WaitForSeconds(0.2f);
        partyForwardPosOffset = 0f;
        yield return new WaitForSeconds(0.5f);
        canFakePush = true;
    }

    void FakeMoveBackward()
    {
        canFakePush = false;
        StartCoroutine("DelayedFakeMoveBackward");
    }

    /// <summary>
    /// Nudges backward by 0.7 for 0.2 s and allows a new push as soon as the offset is cleared,
    /// with no further wait.
    /// </summary>
    IEnumerator DelayedFakeMoveBackward()
    {
        partyForwardPosOffset = -0.7f;
        yield return new WaitForSeconds(0.2f);
        partyForwardPosOffset = 0f;
        canFakePush = true;
    }

    /// <summary>
    /// Clears the backward-move flag so PushBackward reverses next time, and starts the forward
    /// coroutine only when no blocking check is running.
    /// </summary>
    void MoveForward()
    {
        blockLookTarget = false;
        prevMoveBackward = false;

        if (!isBlockingKickingToCheck)
        {
            StartCoroutine("DelayedMoveForward");
        }
    }
}
