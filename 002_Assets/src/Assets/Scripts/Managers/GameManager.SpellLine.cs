/*
 * Drives the first-person camera and party movement, and handles the typed spell line.
 * UpdateCamera blends post-processing and shader globals, moves the party controller toward its
 * stand target or a warp, and turns the camera toward an enemy, a fish or the party's heading.
 * Typed letters flow from UpdateSpellLine or BackspaceSpellLine into allTypedSpellChars. That list
 * is rebuilt into a string and passed to UpdateSpellLetterLine, which refreshes displays, HUD
 * guesses and movement letters and then calls CheckEffects for shield, cooldown and cost checks.
 * BreakSpellText and FalseEnterSpell reset that shared state, and the two coroutines destroy the
 * floating letters after a delay.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.Rendering.PostProcessing;
using UnityEngine.UI;

public partial class GameManager : MonoBehaviour
{

    /// <summary>
    /// Scales every blend by Time.deltaTime, so the smoothing rates below are per second, not per
    /// call. Movement and rotation are skipped while lockMovementPosition is set, but the camera
    /// position, shake and blur at the end still update.
    /// </summary>
    private void UpdateCamera()
    {
        // Publishes the brightness values to every shader that reads these global property names.
        Shader.SetGlobalFloat("GlobalBright", this.globalShaderBrighten);
        Shader.SetGlobalFloat("GlobalShadow", this.globalShadow);
        Shader.SetGlobalFloat("GlobalDarken", this.globalDarken);
        // isEditorActive later skips the enemy proximity check; isCameraTracking records whether
        // an enemy or fish took over camera rotation, so the party-heading follow is skipped.
        bool isEditorActive = false;
        bool isCameraTracking = false;
        if (this.myTestBot.showEditor && this.myEditManager.isActive)
        {
            isEditorActive = true;
        }
        this.addFisheyeIntensityLerp = Mathf.Lerp(this.addFisheyeIntensityLerp, this.addFisheyeIntensity, Time.deltaTime * 3f);
        // The fisheye target is fisheyeIntensity minus the smoothed extra amount, clamped to
        // 0..0.5001. For example, 0.3 - 0.1 gives 0.2, and any negative difference gives 0.
        this.myFisheye.Distortion = Mathf.Lerp(this.myFisheye.Distortion, Mathf.Clamp(this.fisheyeIntensity - this.addFisheyeIntensityLerp, 0, 0.5001f), Time.deltaTime * (this.cameraBlurSpeed / 1.3f));
        this.myRadial.Intensity = Mathf.Lerp(this.myRadial.Intensity, Mathf.Clamp(this.radialIntensity + this.addRadialIntensity, 0, 1), Time.deltaTime * this.cameraBlurSpeed);
        if (this.currentlyLoadedEnemy == null)
        {
            // With no enemy the field of view aims at 40.
            this.camFOVTarget = 40f;
        }
        else
        {
            // The FOV narrows as the battle runs. For example, battleCounter 40 and
            // battleAttackEffect 1 give 40 - 2 - 1 = 37.
            this.camFOVTarget = 40f - this.myCombatManager.battleCounter / 20f - this.myCombatManager.battleAttackEffect;
        }
        if (!this.currentlyLoadedEnemy && !this.myCryptMaster.isCryptmasterRunningOrAttemptingToRun())
        {
            // Pan offset resets only when there is no enemy and the crypt master is neither
            // running nor trying to run.
            this.camPanOffset = 0f;
        }
        if (!this.lockMovementPosition)
        {
            if (this.isAtTarget)
            {
                // Standing still, the bob settles to 0.2 unless a move is queued.
                if (!this.isQueingMovement)
                {
                    this.bobLerp = Mathf.Lerp(this.bobLerp, 0.2f, Time.deltaTime * 4f);
                }
                this.bobDirection = 1;
                // blockLookTarget is released only once the party has stopped and is not
                // reversing.
                if (!this.isReversing)
                {
                    this.blockLookTarget = false;
                }
            }
            else
            {
                // While moving, the bob follows bobTarget at twice the resting rate.
                this.bobLerp = Mathf.Lerp(this.bobLerp, this.bobTarget, Time.deltaTime * 8f);
            }
            // The clamp keeps the speed multiplier at 0.1 or above, so movement never fully stalls
            // through this factor.
            this.partyMoveSpeedLerp = Mathf.Clamp(Mathf.Lerp(this.partyMoveSpeedLerp, this.partyMoveSpeedTarg, Time.deltaTime * 3f), 0.1f, 99f);
            // The dampener recovers toward 1, so any lower value set elsewhere slows the party
            // only briefly.
            this.partySpeedDampener = Mathf.Lerp(this.partySpeedDampener, 1f, Time.deltaTime * 8f);
            // Warp movement replaces normal stand-target movement for as long as isMovingToWarp is
            // set.
            if (this.isMovingToWarp)
            {
                if (this.myOverworld.currentWarp && this.currentStandTarget != null)
                {
                    // Uses the warp's x and z with the stand target's height plus camera height
                    // and move offset, the same height rule as normal movement.
                    Vector3 warpTarget = new Vector3(this.myOverworld.currentWarp.transform.position.x, this.currentStandTarget.transform.position.y + this.cameraHeight + this.moveHeightOffset, this.myOverworld.currentWarp.transform.position.z);
                    if (Vector3.Distance(this.PartyControllerObj.transform.position, warpTarget) > 0.75f)
                    {
                        // Grows the offset by 2·dt of itself each frame, so it rises roughly
                        // exponentially. A zero offset stays zero, and the clamp caps it at 100.
                        this.warpMoveOffset += this.warpMoveOffset * (2f * Time.deltaTime);
                        this.warpMoveOffset = Mathf.Clamp(this.warpMoveOffset, 0f, 100f);
                        this.movementSmoother = Vector3.MoveTowards(this.movementSmoother, warpTarget, Time.deltaTime * (1f + this.warpMoveOffset));
                        // The controller is placed on warpTarget directly, while movementSmoother
                        // only advances toward it.
                        this.PartyControllerObj.transform.position = warpTarget;
                        // Drives fisheye negative as the warp speeds up. For example, offset 25
                        // gives -0.5.
                        this.fisheyeIntensity = -this.warpMoveOffset / 50f;
                    }
                }
            }
            else if (this.hasMapProcessed && this.currentStandTarget != null)
            {
                Vector3 standTarget = new Vector3(this.currentStandTarget.transform.position.x, this.currentStandTarget.transform.position.y + this.cameraHeight + this.moveHeightOffset, this.currentStandTarget.transform.position.z);
                float targetDistance = Vector3.Distance(this.PartyControllerObj.transform.position, standTarget);
                Vector3 forwardOffset = this.partySubController.transform.forward * this.partyForwardPosOffset;
                // partyMoveType must be a valid index into allMoveTypes.
                GameManager.moveType moveType = this.allMoveTypes[this.partyMoveType];
                if (moveType.doesUseSinkSpeed)
                {
                    // movementSpeed is treated as a percentage of defaultPartySpeed; 100 means
                    // full speed. Speed eases toward that target rather than jumping to it.
                    this.partyMoveSpeed = Mathf.Lerp(this.partyMoveSpeed, this.defaultPartySpeed * this.partyMoveSpeedLerp * (moveType.movementSpeed / 100f), Time.deltaTime) * this.partySpeedDampener;
                    this.partyAdditionalHeightMove = 0f + moveType.heightOffset;
                    this.fallSpeed = 4f;
                }
                else if (moveType.isJump)
                {
                    // Jump speed grows with distance. For example, distance 20 with movementSpeed
                    // 100 gives defaultPartySpeed × (1.5 + 1) = 2.5×, applied at once without
                    // easing.
                    this.partyMoveSpeed = this.defaultPartySpeed * (targetDistance * 0.075f + moveType.movementSpeed / 100f) * this.partySpeedDampener;
                    if (targetDistance > 15f)
                    {
                        // Jumps longer than 15 units lift the party by movementSpeed × 0.15 plus
                        // the height offset, and that value also becomes the fall rate (100 gives
                        // 15 + offset).
                        this.partyAdditionalHeightMove = moveType.movementSpeed * 0.15f + moveType.heightOffset;
                        this.fallSpeed = this.partyAdditionalHeightMove;
                    }
                    else
                    {
                        this.partyAdditionalHeightMove = 0f + moveType.heightOffset;
                        // Short jumps keep only the height offset, and the fall rate climbs 0.3
                        // per frame so the drop quickens.
                        this.fallSpeed += 0.3f;
                    }
                }
                else
                {
                    this.partyMoveSpeed = Mathf.Lerp(this.partyMoveSpeed, this.defaultPartySpeed * this.partyMoveSpeedLerp * (moveType.movementSpeed / 100f), Time.deltaTime) * this.partySpeedDampener;
                    this.partyAdditionalHeightMove = 0f + moveType.heightOffset;
                    this.fallSpeed = 4f;
                }
                // The clamp to 0.01..95 runs before the editor override, so in the editor the
                // speed is 160 regardless.
                this.partyMoveSpeed = Mathf.Clamp(this.partyMoveSpeed, 0.01f, 95f);
                if (this.myEditManager.isActive)
                {
                    this.partyMoveSpeed = 160f;
                }
                this.partyAdditionalHeightMoveTarg = Mathf.Lerp(this.partyAdditionalHeightMoveTarg, this.partyAdditionalHeightMove, Time.deltaTime * this.fallSpeed);
                // The height offset is applied on the sub controller's local y, leaving the parent
                // controller's path flat.
                this.partySubController.transform.localPosition = new Vector3(0f, this.partyAdditionalHeightMoveTarg, 0f);
                // 0.75 units is the arrival threshold, the same one the warp branch uses.
                if (targetDistance > 0.75f)
                {
                    this.isPartyTooClose = false;
                    if (!isEditorActive)
                    {
                        foreach (Enemy enemy in this.allEnemies)
                        {
                            // A living enemy within 4.5 units, or any enemy that is strafing at
                            // whatever distance, stops the approach.
                            if ((Vector3.Distance(this.PartyControllerObj.transform.position, enemy.transform.position) < 4.5f && !enemy.hasDied) || enemy.isStrafeActive)
                            {
                                this.isPartyTooClose = true;
                                break;
                            }
                        }
                    }
                    this.partyMoveSpeedActual = Mathf.Lerp(this.partyMoveSpeedActual, 1f, Time.deltaTime * 5f);
                    // Proximity only halts movement when an enemy is actually loaded.
                    if (this.isPartyTooClose && this.currentlyLoadedEnemy != null)
                    {
                        this.ProcessStopMovement();
                        this.isAtTarget = true;
                    }
                    else
                    {
                        // Two-stage smoothing: movementSmoother advances at a constant
                        // partyMoveSpeed, and the controller then eases toward it at rate 16.
                        this.movementSmoother = Vector3.MoveTowards(this.movementSmoother, standTarget + forwardOffset, Time.deltaTime * this.partyMoveSpeed);
                        this.PartyControllerObj.transform.position = Vector3.Lerp(this.PartyControllerObj.transform.position, this.movementSmoother, Time.deltaTime * 16f);
                        this.isAtTarget = false;
                    }
                }
                else
                {
                    // On arrival, a queued move, a movement block or the camera-rotate key stops
                    // the party. Held up or down arrows skip the stop and check the move queue
                    // instead. Anything else stops the party.
                    if (this.isQueingMovement || this.blockMovement || this.myControlManager.CameraRotateKeyboardButton())
                    {
                        this.additionalSmoothing = 1f;
                        this.ProcessStopMovement();
                        this.isAtTarget = true;
                    }
                    else if (this.myControlManager.DownArrow(true, true, "moving") || this.myControlManager.UpArrow(true, true, "moving"))
                    {
                        this.isAtTarget = true;
                        this.myControlManager.CheckQueMovement(false, 0);
                    }
                    else
                    {
                        this.additionalSmoothing = 1f;
                        this.ProcessStopMovement();
                        this.isAtTarget = true;
                    }
                    // Even at the target the smoother keeps creeping toward standTarget plus
                    // forwardOffset at speed/5 + 2. For example, speed 10 gives 4 units per
                    // second.
                    this.movementSmoother = Vector3.MoveTowards(this.movementSmoother, standTarget + forwardOffset, Time.deltaTime * (this.partyMoveSpeed / 5f + 2f));
                    this.PartyControllerObj.transform.position = Vector3.Lerp(this.PartyControllerObj.transform.position, this.movementSmoother, Time.deltaTime * 16f);
                    this.partyMoveSpeedActual = Mathf.Lerp(this.partyMoveSpeedActual, 0f, Time.deltaTime * 5f);
                }
                float panLerpSpeed = 1f;
                // Small pan offsets (1 or less) settle quickly at rate 8; larger ones move slowly
                // at rate 1.
                if (this.camPanOffset <= 1f)
                {
                    panLerpSpeed = 8f;
                }
                this.camPanOffsetLerp = Mathf.Lerp(this.camPanOffsetLerp, this.camPanOffset, Time.deltaTime * panLerpSpeed);
                Vector3 lookDirection = this.lookTarget - this.cameraRotTarget.transform.position;
                // The look direction is flattened so the only vertical tilt comes from the pan,
                // climb and effect offsets added below.
                lookDirection.y = 0f;
                this.partyRotSpeedTarg = 410f;
                this.partyRotSpeed = Mathf.Lerp(this.partyRotSpeed, this.partyRotSpeedTarg, Time.deltaTime * 9f);
                this.subtleCamRotLerp = Vector3.Lerp(this.subtleCamRotLerp, this.subtleCamRot, Time.deltaTime * 1.5f);
                Quaternion lookRotation = Quaternion.LookRotation(lookDirection + new Vector3(0f, this.camPanOffsetLerp + this.myMiniGameManager.climbRotateAdder, 0f) + this.myMiniGameManager.camEffectOffsetLerp + this.subtleCamRotLerp);
                // The rotation target blends from the party's current rotation toward the look
                // rotation. The party then turns toward it at up to 410 degrees per second, scaled
                // by instantRotateSpeed.
                this.cameraRotTarget.transform.rotation = Quaternion.Lerp(this.PartyControllerObj.transform.rotation, lookRotation, Time.deltaTime * 11f * this.mySaveManager.instantRotateSpeed);
                this.PartyControllerObj.transform.rotation = Quaternion.RotateTowards(this.PartyControllerObj.transform.rotation, this.cameraRotTarget.transform.rotation, this.partyRotSpeed * this.mySaveManager.instantRotateSpeed * Time.deltaTime);
            }
            if (this.currentlyLoadedEnemy)
            {
                // The camera tracks the loaded enemy. Distance from its base strafe position sets
                // how fast the camera turns.
                float strafeDistance = Vector3.Distance(this.currentlyLoadedEnemy.baseStrafePosition, this.currentlyLoadedEnemy.transform.position);
                float maxRotateSpeed = 200f;
                Vector3 lookPoint = this.currentlyLoadedEnemy.transform.position;
                // While the enemy is within its strafe range, the camera looks at the base
                // position instead, with a slower cap of 145 and a 0.8 scale on the distance.
                if (strafeDistance < this.currentlyLoadedEnemy.strafeDistance)
                {
                    strafeDistance *= 0.8f;
                    maxRotateSpeed = 145f;
                    lookPoint = this.currentlyLoadedEnemy.baseStrafePosition;
                }
                // The turn rate is clamped to at least 45 and divided by 40 below. For example, a
                // strafe distance of 10 inside range becomes 8, then 45, giving a lerp rate of
                // 1.125.
                float rotateSpeed = Mathf.Clamp(strafeDistance, 45f, maxRotateSpeed);
                Vector3 enemyLookDirection = lookPoint - this.PartyControllerObj.transform.position + this.myMiniGameManager.camEffectOffsetLerp;
                // The look direction's height comes from the enemy's cameraLookOffset, not from
                // the real height difference.
                enemyLookDirection.y = 0f + this.currentlyLoadedEnemy.cameraLookOffset.y;
                this.partyMoveSpeedActual = Mathf.Lerp(this.partyMoveSpeedActual, 0f, Time.deltaTime * 5f);
                Quaternion enemyRotation = Quaternion.LookRotation(enemyLookDirection);
                this.myCameraObj.transform.rotation = Quaternion.Lerp(this.myCameraObj.transform.rotation, enemyRotation, Time.deltaTime * (rotateSpeed / 40f));
                isCameraTracking = true;
            }
            if (this.myMiniGameManager.isFishing && !this.myMiniGameManager.BlockFishCameraTrack && (this.myMiniGameManager.potentialFish || this.myMiniGameManager.caughtFish))
            {
                Transform fishTransform = null;
                if (this.myMiniGameManager.potentialFish)
                {
                    fishTransform = this.myMiniGameManager.potentialFish.transform;
                }
                // When both are set, the caught fish overrides the potential fish.
                if (this.myMiniGameManager.caughtFish)
                {
                    fishTransform = this.myMiniGameManager.caughtFish.transform;
                }
                if (fishTransform)
                {
                    Quaternion fishRotation = Quaternion.LookRotation(fishTransform.position - this.PartyControllerObj.transform.position + this.myMiniGameManager.camEffectOffsetLerp);
                    this.myCameraObj.transform.rotation = Quaternion.Lerp(this.myCameraObj.transform.rotation, fishRotation, Time.deltaTime * 2f);
                    isCameraTracking = true;
                }
            }
            if (!isCameraTracking)
            {
                // With nothing tracked, the wind-up speed builds toward 50, so the camera's return
                // to the party heading accelerates. The final rate also grows with the player's
                // rotationalSpeed setting.
                this.cameraWindUpRotate = Mathf.Lerp(this.cameraWindUpRotate, 50f, Time.deltaTime * 2f);
                this.myCameraObj.transform.rotation = Quaternion.RotateTowards(this.myCameraObj.transform.rotation, this.partySubController.transform.rotation, Time.deltaTime * this.cameraWindUpRotate * (this.mySaveManager.rotationalSpeed * this.mySaveManager.instantRotateSpeed + 3f));
            }
            else
            {
                // While tracking, the wind-up decays to 0, so the next return starts slowly.
                this.cameraWindUpRotate = Mathf.Lerp(this.cameraWindUpRotate, 0f, Time.deltaTime * 2f);
            }
        }
        // Keeps the camera 0.8 units behind the sub controller, minus the smoothed forward push,
        // blended at a rate scaled by the additional smoothing factor.
        this.cameraMoveBlend = Vector3.Lerp(this.cameraMoveBlend, this.partySubController.transform.position + -this.partySubController.transform.forward * (0.8f + -this.cameraForwardPushLerp), Time.deltaTime * (15f * this.additionalSmoothingLerp * this.mySaveManager.instantRotateSpeed));
        this.additionalSmoothingLerp = Mathf.Lerp(this.additionalSmoothingLerp, this.additionalSmoothing, Time.deltaTime * 8f);
        // Shake adds the same random value on all three axes, chosen between -cameraShaker and
        // cameraShaker, on top of bob, climbing offset and the movement blend.
        this.myCameraObj.transform.localPosition = this.baseCamPosition + this.myMiniGameManager.climbingOffset + (Vector3.one * UnityEngine.Random.Range(this.cameraShaker, -this.cameraShaker) + new Vector3(0f, this.bobLerp, 0f)) + this.cameraMoveBlend;
        this.cameraForwardPushLerp = Mathf.Lerp(this.cameraForwardPushLerp, this.cameraForwardPush, Time.deltaTime * 2f);
        // Shake fades out by itself, so setting cameraShaker once gives a decaying shake.
        this.cameraShaker = Mathf.Lerp(this.cameraShaker, 0f, Time.deltaTime * 6f);
        if (this.myCryptMaster.isCryptMasterActivated && !this.isBlockingBackdropBlur)
        {
            // The backdrop blurs while the crypt master is activated, unless backdrop blur is
            // blocked.
            this.blurTarg = 1.2f;
        }
        else
        {
            this.blurTarg = 0f;
        }
        this.myBeautify.blurIntensity = Mathf.Lerp(this.myBeautify.blurIntensity, this.blurTarg, Time.deltaTime * 7f);
    }

    /// <summary>
    /// Can run every frame while the party stands still. For that reason the map update and world
    /// text are guarded by flags that make them fire once until reset. Each call also stops the
    /// foot particles and releases the map look target.
    /// </summary>
    private void ProcessStopMovement()
    {
        if (!this.myWorldManager.hasCheckedDist)
        {
            this.myWorldManager.hasCheckedDist = true;
            this.myWorldManager.UpdateMapDetails();
        }
        if (this.canSetWorldText)
        {
            this.myTextManager.SetWorldText();
            this.canSetWorldText = false;
        }
        ParticleSystem.EmissionModule emission = this.footParticles.emission;
        emission.enabled = false;
        this.SetMapLookTarget(false);
    }

    /// <summary>
    /// Restores every spell letter in each non-inventory HUD to its stored colour, across all spell
    /// containers.
    /// </summary>
    public void ClearSpellTexts()
    {
        foreach (CharacterHUD characterHUD in this.allCharacterUI)
        {
            if (!characterHUD.isInventory)
            {
                foreach (CharacterHUD.SpellSubContainer spellSubContainer in characterHUD.allSpellContainers)
                {
                    foreach (SpellLetter spellLetter in spellSubContainer.allSpellLetters)
                    {
                        spellLetter.myText.color = spellLetter.myColor;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Ends spell mode by clearing the typed characters, the letter colours, the virtual keys and
    /// the letter displays. A failed break leaves blockSpellStart at 0.01 instead of 0.
    /// </summary>
    public void BreakSpellText(bool isSucessful)
    {
        this.allTypedSpellChars.Clear();
        this.currentTypedSpell = "";
        this.ClearSpellTexts();
        this.isInSpellMode = false;
        this.myVirtualKeyboard.HideAllKeys();
        if (isSucessful)
        {
            this.blockSpellStart = 0f;
        }
        else
        {
            this.blockSpellStart = 0.01f;
        }
        foreach (SpellLetterDisplay spellLetterDisplay in this.allSpellLetterDisplays)
        {
            spellLetterDisplay.isActive = false;
        }
        this.caratBlockTimer = 1f;
        // Invoke finds the method by its name string, so renaming DelayedBreakSpellText silently
        // stops caratBlockTimer from being cleared after 0.3 seconds.
        base.Invoke("DelayedBreakSpellText", 0.3f);
    }

    private void DelayedBreakSpellText()
    {
        this.caratBlockTimer = 0f;
    }

    /// <summary>
    /// Removes the last typed character and its floating world letter, then rebuilds the line. An
    /// empty typed list does nothing.
    /// </summary>
    private void BackspaceSpellLine()
    {
        if (this.allTypedSpellChars.Count <= 0)
        {
            return;
        }

        this.allTypedSpellChars.RemoveAt(this.allTypedSpellChars.Count - 1);
        string typedSpell = "";
        // With no animated letters, the character is still removed but the line refresh below is
        // skipped.
        if (this.myTextManager.allAnimatedWorldLetters.Count <= 0)
        {
            return;
        }

        AnimatedLetter animatedLetter = this.myTextManager.allAnimatedWorldLetters[this.myTextManager.allAnimatedWorldLetters.Count - 1];
        // Sets the crypt master's isTyping value to 0.7.
        this.myCryptMaster.isTyping = 0.7f;
        this.myTextManager.allAnimatedWorldLetters.RemoveAt(this.myTextManager.allAnimatedWorldLetters.Count - 1);
        UnityEngine.Object.Destroy(animatedLetter.gameObject);
        foreach (string typedChar in this.allTypedSpellChars)
        {
            typedSpell += typedChar;
        }
        // Movement letters are cleared so UpdateSpellLetterLine can reveal them again from the
        // shorter string.
        foreach (SpellLetter spellLetter in this.allMovementLetters)
        {
            spellLetter.hasRevealed = false;
            spellLetter.myGuessText.text = "";
            spellLetter.myBaseText = "";
        }
        this.UpdateSpellLetterLine(typedSpell);
    }

    /// <summary>
    /// Accepts one typed character, only while MainGameState is 1 and the party is alive.
    /// </summary>
    private void UpdateSpellLine(string _char, bool _doesUpdate)
    {
        bool hasFoundChar = false;
        AudioClip audioClip = null;
        if (this.MainGameState != 1 || this.haveAllDied)
        {
            return;
        }

        // The danger letter pulses before the length cap is checked, so it reacts even when the
        // line is full.
        if (_char.ToLower() == this.currentLevelFile.dangerLetter.ToLower() && !this.IsBlockedCheck(false, true) && !this.myCryptMaster.isCryptMasterActivated)
        {
            this.myTextManager.PulseDangerLetter();
            this.mySpellManager.SpawnEffect(this.SpellMountEffectSpawn.gameObject, this.currentLevelFile.dangerLetterName, 1f, "TextRender", Vector3.zero);
        }
        // The line holds at most totalSpellText - 1 characters. For example, 12 allows 11.
        if (this.allTypedSpellChars.Count >= this.totalSpellText - 1)
        {
            return;
        }

        foreach (SpellManager.AZLookup azlookup in this.mySpellManager.allAZLookup)
        {
            // The character must match an A–Z lookup entry, ignoring case. Unmatched input is
            // dropped with no sound and no state change.
            if (_char.ToLower() == azlookup.actualChar.ToLower() && _char != null && azlookup != null)
            {
                this.myTextManager.SpawnUISpellText(_char, azlookup, false, "");
                audioClip = azlookup.charClip;
                hasFoundChar = true;
                break;
            }
        }
        if (!hasFoundChar)
        {
            return;
        }

        if (audioClip != null)
        {
            this.myAudioManager.PlayClip(audioClip);
        }
        this.allTypedSpellChars.Add(_char);
        string typedSpell = "";
        foreach (string typedChar in this.allTypedSpellChars)
        {
            typedSpell += typedChar;
        }
        if (this.myTextManager.allMurderWords.Count > 0)
        {
            this.myTextManager.UpdateMurderLine(typedSpell);
        }
        // In turn-based mode, each accepted letter advances the battle counter by turnBasedAdder
        // divided by the swarm divider. For example, 10 / 2 adds 5, and the HUDs and enemy update
        // their turn-based stats.
        if (this.myCombatManager.hourGlassCanPush && this.myCombatManager.CanAttackEnemy(true) && this.mySaveManager.turnBased && !this.myCombatManager.blockBattleCounterAdvance)
        {
            this.myCombatManager.battleCounter += this.myCombatManager.turnBasedAdder / this.myCombatManager.ReturnSwarmDivider();
            this.myCombatManager.PulseHourGlass();
            foreach (CharacterHUD characterHUD in this.allCharacterUI)
            {
                characterHUD.UpdateTurnBasedStats(1);
            }
            if (this.currentlyLoadedEnemy)
            {
                this.currentlyLoadedEnemy.UpdateTurnBasedStats();
            }
        }
        this.UpdateSpellLetterLine(typedSpell);
    }

    /// <summary>
    /// Checks the typed string against enemy shields, known spells, cooldowns and mana. It sets
    /// hasCompletedWordDisplay and noCast, updates the cost counters, and flags running out of
    /// souls.
    /// </summary>
    public void CheckEffects(string _fullstring)
    {
        bool isKnownSpell = false;
        bool isShieldBlocked = false;
        this.myManaContainer.isOutOfSouls = false;
        this.noCast = false;
        // Any typed character that matches a shield letter, ignoring case, pulses the shield.
        if (this.currentlyLoadedEnemy != null && this.currentlyLoadedEnemy.doesHaveShield && this.currentlyLoadedEnemy.myEnemyShield)
        {
            foreach (EnemyShield.ShieldLetter shieldLetter in this.currentlyLoadedEnemy.myEnemyShield.allShieldLetters)
            {
                char[] typedChars = _fullstring.ToCharArray();
                for (int i = 0; i < typedChars.Length; i++)
                {
                    if (typedChars[i].ToString().ToLower() == shieldLetter.myShieldChar.ToLower())
                    {
                        this.currentlyLoadedEnemy.PulseShield();
                        // In predictive or speech mode the shield only pulses; otherwise the spell
                        // is broken and failed, and the method returns before any spell lookup.
                        if (this.mySaveManager.predictive || this.mySaveManager.doesUseSpeech)
                        {
                            break;
                        }
                        this.BreakSpellText(false);
                        this.FalseEnterSpell(0f, true);
                        isShieldBlocked = true;
                        break;
                    }
                }
            }
        }
        if (isShieldBlocked)
        {
            return;
        }

        // In predictive mode a non-empty prediction replaces the typed string for every check
        // below.
        if (this.mySaveManager.predictive && this.myTextManager.currentPrediction != "")
        {
            _fullstring = this.myTextManager.currentPrediction;
        }
        foreach (CharacterHUD characterHUD in this.allCharacterUI)
        {
            characterHUD.currentSkillPotentialDamage = 0;
            foreach (string spellName in characterHUD.allCurrentSpellNames)
            {
                // Compares each HUD spell's raw name with the string, ignoring case. Every HUD's
                // potential damage is reset to 0 along the way.
                if (this.mySpellManager.ReturnRawSkillName(spellName, false).ToLower() == _fullstring.ToLower())
                {
                    isKnownSpell = true;
                }
            }
        }
        if (isKnownSpell)
        {
            this.hasCompletedWordDisplay = true;
            this.myAudioManager.PlayPoolOrGeneric("confirm01");
        }
        else
        {
            this.hasCompletedWordDisplay = false;
        }
        foreach (CharacterHUD characterHUD2 in this.allCharacterUI)
        {
            // Stops at the first HUD that is on cooldown or dead and owns the spell. Contains
            // compares against the lowercased string exactly.
            if ((characterHUD2.isOnCoolDown && characterHUD2.allCurrentSpellNames.Contains(_fullstring.ToLower())) || (characterHUD2.isDead && characterHUD2.allCurrentSpellNames.Contains(_fullstring.ToLower())))
            {
                this.noCast = true;
                this.myAudioManager.PlayPoolAudio("noSkillPool");
                characterHUD2.PulseClock();
                break;
            }
            this.noCast = false;
        }
        // With the mana orb hidden, no cost is shown and the out-of-souls check is skipped.
        if (!this.mySaveManager.isManaOrbVisible)
        {
            return;
        }

        int castCost = this.mySpellManager.ReturnCastCost(this.mySpellManager.ReturnRawSkillName(_fullstring, true));
        // While buying, the counters show the saved buy price. For a known spell with a positive
        // cost they show the cast cost. Otherwise a scaler of 0 hides both counters.
        if (isKnownSpell && castCost > 0 || this.myInventory.isBuyingStuff)
        {
            if (this.myInventory.isBuyingStuff)
            {
                this.myManaCostContainer.baseScaler = 3.5f;
                this.myManaCostContainer.myCount = this.myInventory.savedBuyPrice;
                this.myManaCostContainer.UpdateCounter(this.myInventory.savedBuyPrice);
                this.myManaMainCostContainer.baseScaler = 2.2f;
                this.myManaMainCostContainer.myCount = this.myInventory.savedBuyPrice;
                this.myManaMainCostContainer.UpdateCounter(this.myInventory.savedBuyPrice);
            }
            else
            {
                this.myManaCostContainer.baseScaler = 3.5f;
                this.myManaCostContainer.myCount = castCost;
                this.myManaCostContainer.UpdateCounter(castCost);
                this.myManaMainCostContainer.baseScaler = 2.2f;
                this.myManaMainCostContainer.myCount = castCost;
                this.myManaMainCostContainer.UpdateCounter(castCost);
            }
        }
        else
        {
            this.myManaCostContainer.baseScaler = 0f;
            this.myManaMainCostContainer.baseScaler = 0f;
        }
        // Out-of-souls handling only applies when casting is not blocked, mana count is 0 or less
        // and the cost is positive.
        if (this.noCast || this.myManaContainer.myCount > 0 || castCost <= 0)
        {
            return;
        }

        if (isKnownSpell)
        {
            foreach (CharacterHUD characterHUD3 in this.allCharacterUI)
            {
                characterHUD3.currentSkillPotentialDamage = 1;
            }
            // The tooltip shows when CheckFlag returns true, and the external flag is recorded at
            // the same step.
            if (this.mySaveManager.CheckFlag("ext-null/0/outofsoulswarning01/"))
            {
                this.mySaveManager.AddExternalFlags("outofsoulswarning01", 0f, true, "Y", true);
                this.myToolTip.SetTooltipState("outofsouls");
            }
            this.myManaContainer.isOutOfSouls = true;
            this.myManaContainer.Pulse();
            return;
        }
    }

    /// <summary>
    /// Refreshes every view of the typed line from a single string. An empty string clears guesses
    /// and disables all but the first display.
    /// </summary>
    private void UpdateSpellLetterLine(string _fullString)
    {
        for (int i = 0; i < this.allSpellLetterDisplays.Count; i++)
        {
            // Index i stays active while i is at most the length, so one more slot than typed is
            // lit. For example, "ab" lights displays 0, 1 and 2.
            if (i > _fullString.Length)
            {
                this.allSpellLetterDisplays[i].isActive = false;
            }
            else
            {
                this.allSpellLetterDisplays[i].isActive = true;
            }
        }
        if (this.allItemLetters.Count > 0 && this.myCryptMaster.isCryptMasterActivated)
        {
            foreach (SpellLetter spellLetter in this.allItemLetters)
            {
                spellLetter.myGuessText.text = "";
            }
            // Letters beyond allItemLetters are ignored, and the rest are shown uppercase.
            for (int j = 0; j < _fullString.Length; j++)
            {
                bool isInRange = true;
                char letter = _fullString[j];
                if (j >= this.allItemLetters.Count)
                {
                    isInRange = false;
                }
                if (isInRange && this.allItemLetters[j] != null)
                {
                    this.allItemLetters[j].myGuessText.text = letter.ToString().ToUpper();
                }
            }
        }
        if (this.mySaveManager.predictive)
        {
            this.myTextManager.UpdatePrediction(_fullString);
            // A non-empty prediction drives the murder line; otherwise the prediction is requested
            // again from the raw string.
            if (this.myTextManager.currentPrediction != "")
            {
                this.myTextManager.UpdateMurderLine(this.myTextManager.currentPrediction);
            }
            else
            {
                this.myTextManager.UpdatePrediction(_fullString);
            }
            // Linked item text prefers the prediction and falls back to the uppercased typed
            // string when that is non-empty.
            if (this.activeLinkedItemText != null && this.myTextManager.currentPrediction != "")
            {
                this.activeLinkedItemText.text = this.myTextManager.currentPrediction;
            }
            else if (this.activeLinkedItemText != null && _fullString != "")
            {
                this.activeLinkedItemText.text = _fullString.ToUpper();
            }
        }
        else
        {
            if (this.activeLinkedItemText != null)
            {
                this.activeLinkedItemText.text = _fullString.ToUpper();
            }
            this.myTextManager.UpdateMurderLine(_fullString);
        }
        this.myTextManager.savedFullString = _fullString;
        this.myTextManager.UpdateActiveWords(_fullString);
        this.myTextManager.UpdateWorldWords(_fullString);
        this.myVirtualKeyboard.UpdateSkillKeys();
        // One flag per HUD, indexed by characterHUD.myID. Each myID must be below the HUD count,
        // and each HUD needs at least one spell container.
        List<bool> isMatching = new List<bool>();
        foreach (CharacterHUD characterHUD in this.allCharacterUI)
        {
            foreach (SpellLetter spellLetter2 in characterHUD.allSpellContainers[0].allSpellLetters)
            {
                spellLetter2.myGuessText.text = "";
            }
            isMatching.Add(true);
        }
        for (int k = 0; k < _fullString.Length; k++)
        {
            char letter = _fullString[k];
            // Needs at least as many letter displays as typed characters.
            this.allSpellLetterDisplays[k].myBaseText = letter.ToString();
            foreach (CharacterHUD characterHUD2 in this.allCharacterUI)
            {
                bool canGuess = true;
                if (k >= characterHUD2.allSpellContainers[0].allSpellLetters.Count || !isMatching[characterHUD2.myID])
                {
                    canGuess = false;
                }
                if (canGuess && characterHUD2.allSpellContainers[0].allSpellLetters[k] != null)
                {
                    // Once a revealed letter disagrees, that HUD gets no further guesses. For
                    // example, revealed "F?R" against typed "FIX" shows F and I, then stops at X;
                    // guesses already written stay.
                    if (characterHUD2.allSpellContainers[0].allSpellLetters[k].hasRevealed && letter.ToString().ToLower() != characterHUD2.allSpellContainers[0].allSpellLetters[k].myBaseText.ToLower())
                    {
                        canGuess = false;
                        isMatching[characterHUD2.myID] = false;
                    }
                    else
                    {
                        characterHUD2.allSpellContainers[0].allSpellLetters[k].myGuessText.text = letter.ToString().ToUpper();
                    }
                }
            }
        }
        // While a movement word is active, typed letters fill and reveal the movement letters in
        // order, stopping at the end of that list.
        if (this.currentMoveWordName != "")
        {
            for (int l = 0; l < _fullString.Length; l++)
            {
                char letter = _fullString[l];
                if (l >= this.allMovementLetters.Count)
                {
                    break;
                }
                if (this.allMovementLetters[l] != null)
                {
                    this.allMovementLetters[l].myBaseText = letter.ToString().ToUpper();
                    this.allMovementLetters[l].myText.text = letter.ToString().ToUpper();
                    this.allMovementLetters[l].myGuessText.text = letter.ToString().ToUpper();
                    this.allMovementLetters[l].hasRevealed = true;
                }
            }
        }
        // A crypt master question step that accepts a single letter submits at once through
        // EnterSpell("") on every line update.
        if (this.myCryptMaster.isActiveAndEnabled && this.myCryptMaster.currentCryptScript != null && this.myCryptMaster.currentCryptScript.allEventSteps[this.myCryptMaster.currentCryptScriptStep].isQuestion && this.myCryptMaster.currentCryptScript.allEventSteps[this.myCryptMaster.currentCryptScriptStep].acceptSingleLetter)
        {
            this.EnterSpell("");
        }
        this.CheckEffects(_fullString);
        this.myTextManager.UpdateAZText(_fullString, false, false, 0f);
    }

    /// <summary>
    /// Explodes and detaches all world letters at once so new typing starts fresh, then destroys
    /// them after _clearSpeed seconds.
    /// </summary>
    private IEnumerator DelayedAnimatedLetterFail(float _clearSpeed, bool _doesPlayAudio)
    {
        List<GameObject> delList = new List<GameObject>();
        if (this.myTextManager.allAnimatedWorldLetters.Count > 0)
        {
            this.myAudioManager.PlayPoolAudio("wordFailPool");
            foreach (AnimatedLetter animatedLetter in this.myTextManager.allAnimatedWorldLetters)
            {
                delList.Add(animatedLetter.gameObject);
                animatedLetter.Explode(1f);
            }
            this.myTextManager.allAnimatedWorldLetters.Clear();
        }
        yield return new WaitForSeconds(_clearSpeed);
        foreach (GameObject obj in delList)
        {
            UnityEngine.Object.Destroy(obj.gameObject);
        }
        yield break;
    }

    /// <summary>
    /// Marks world letters, and predictive letters in predictive mode, as confirmed with the
    /// confirmed material. Spell mode ends at once, and after 0.2 seconds the letters are destroyed
    /// and the A–Z text cleared.
    /// </summary>
    private IEnumerator DelayedAnimatedLetterSucess()
    {
        List<GameObject> delList = new List<GameObject>();
        this.myAudioManager.PlayPoolAudio("wordWinPool");
        this.isInSpellMode = false;
        if (this.myTextManager.allAnimatedWorldLetters.Count > 0)
        {
            foreach (AnimatedLetter animatedLetter in this.myTextManager.allAnimatedWorldLetters)
            {
                delList.Add(animatedLetter.gameObject);
                animatedLetter.isConfirming = true;
                animatedLetter.myRend.sharedMaterial = this.myTextManager.confirmedTextMat;
            }
            this.myTextManager.allAnimatedWorldLetters.Clear();
        }
        if (this.mySaveManager.predictive && this.myTextManager.allAnimatedPredictiveLetters.Count > 0)
        {
            foreach (AnimatedLetter animatedLetter2 in this.myTextManager.allAnimatedPredictiveLetters)
            {
                delList.Add(animatedLetter2.gameObject);
                animatedLetter2.isConfirming = true;
                animatedLetter2.myRend.sharedMaterial = this.myTextManager.confirmedTextMat;
            }
            this.myTextManager.allAnimatedPredictiveLetters.Clear();
        }
        yield return new WaitForSeconds(0.2f);
        foreach (GameObject obj in delList)
        {
            UnityEngine.Object.Destroy(obj.gameObject);
        }
        this.myTextManager.UpdateAZText("", true, false, 0f);
        yield break;
    }

    /// <summary>
    /// Fails the current entry by starting the failure animation, wiping movement letters, clearing
    /// noCast and out-of-souls, and refreshing the line with an empty string. allTypedSpellChars
    /// itself is left as is; the shield path in CheckEffects clears it first through
    /// BreakSpellText.
    /// </summary>
    public void FalseEnterSpell(float _clearSpeed, bool _doesPlayAudio)
    {
        this.enterSpellSucess = false;
        string typedSpell = "";
        if (this.mySaveManager.predictive)
        {
            typedSpell = this.myTextManager.currentPrediction;
        }
        else
        {
            foreach (string typedChar in this.allTypedSpellChars)
            {
                typedSpell += typedChar;
            }
        }
        typedSpell = this.mySpellManager.ReturnRawSkillName(typedSpell, true);
        base.StartCoroutine(this.DelayedAnimatedLetterFail(_clearSpeed, _doesPlayAudio));
        foreach (SpellLetter spellLetter in this.allMovementLetters)
        {
            spellLetter.hasRevealed = false;
            spellLetter.myText.text = "";
            spellLetter.myGuessText.text = "";
            spellLetter.myBaseText = "";
        }
        this.noCast = false;
        this.myManaContainer.isOutOfSouls = false;
        this.myTextManager.UpdateAZText("", false, false, 0f);
        // Passing "" also reruns CheckEffects with an empty string, which hides the cost counters.
        this.UpdateSpellLetterLine("");
    }
}
