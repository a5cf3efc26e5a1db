/*
 * Runs plain-text script commands against the game state reached through myGameManager.
 * ProcessEvent takes a command string and passes on only the text before the first '|'.
 * EventUpdate splits that text on '/' into a lowercased verb and positional arguments, and a large
 * switch hands the arguments to the save, audio, world, crypt-master, menu, mini-game and
 * character objects. Some commands set state that later commands read: setnpc picks the NPC that
 * the animation commands drive, and resetallmainbars stops PlayEmote. Map loads and some effects
 * run as coroutines or a delayed Invoke, so they finish after the call returns.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.ResourceManagement.AsyncOperations;
using UnityEngine.ResourceManagement.ResourceProviders;
using UnityEngine.SceneManagement;

public class EventManager : MonoBehaviour
{
    /// <summary>
    /// Hidden from the Inspector and refilled on every ProcessEvent call. It holds all
    /// '|'-separated segments of the last command, but only the first segment is acted on here.
    /// </summary>
    [HideInInspector]
    public List<string> processedEventNames = new List<string>();

    /// <summary>
    /// Every command reaches the game through this reference, so it must be assigned before any
    /// event is processed.
    /// </summary>
    public GameManager myGameManager;
    public int storedCost;
    public bool blockEvent;

    /// <summary>
    /// Entry point for a command line. For example, "print/hi|emote/syn/0/laugh" stores two
    /// segments, and only "print/hi" is dispatched. An input that starts with '|' gives an empty
    /// first segment, so nothing runs.
    /// </summary>
    public void ProcessEvent(string eventName)
    {
        char[] delimiterChars = { '|' };
        string[] words = eventName.Split(delimiterChars);
        // Cleared before refilling so the list never keeps segments from an earlier command.
        processedEventNames.Clear();

        foreach (string n in words)
        {
            processedEventNames.Add(n);
        }

        if (processedEventNames.Count > 0)
        {
            // An empty first segment has no verb, so it is skipped instead of reaching the default
            // branch of the switch.
            if (processedEventNames[0] != "")
            {
                EventUpdate(processedEventNames[0]);
            }

        }
    }
    /// <summary>
    /// Dispatches one command. For example, "playaudio/Door01/0.5" becomes words
    /// ["playaudio","Door01","0.5"]. Only words[0] is lowercased for matching. Arguments keep their
    /// case unless a branch lowers them, so some matches are case-sensitive. Each branch indexes
    /// words directly, so the command must supply every argument that its branch reads.
    /// </summary>
    private void EventUpdate(string eventName)
    {
        char[] delimiterChar = { '/' };
        string[] words = eventName.Split(delimiterChar);

        // Lowercasing the verb means "PlayAudio" and "playaudio" choose the same branch.
        switch (words[0].ToLower())
        {
            case "text":
                char[] delimiterText = { '<', '>' };
                string[] textWords = words[1].Split(delimiterText);

                string displayName = textWords[0];

                string dialogueText = "";
                for (int i = 0; i < textWords.Length; i++)
                {
                    dialogueText += textWords[i];
                }
                break;
            case "print":
                print(words[1]);
                break;
            case "iprint":
                // Same as print, but a pooled or generic sound is played before logging.
                myGameManager.myAudioManager.PlayPoolOrGeneric("annoying01");
                print(words[1]);
                break;
            case "logprint":
                // Logs a sentence found in the save manager's "sentence" lookup table, with
                // words[1] as the key, instead of logging the argument text itself.
                print("SecretLog: " + myGameManager.mySaveManager.ReturnLookup("sentence", words[1]));
                break;
            case "emote":
                // Arguments are character, delay and context, in that order. The delay is parsed
                // through FloatTryParse, and all three go to PlayEmote below.
                string emoteName = words[1];
                float emoteDelay = myGameManager.FloatTryParse(words[2], "emoteDelay");
                string emoteContext = words[3];
                PlayEmote(emoteName, emoteDelay, emoteContext);
                break;
            case "emoteevent":
                // Matches the event name case-insensitively and plays only the first match. The
                // return leaves the method, so later events with the same name are ignored.
                foreach (GameManager.EmoteEvent e in myGameManager.allStaticEmoteEvents)
                {
                    if (e.eventName.ToLower() == words[1].ToLower())
                    {
                        myGameManager.PlayEmote(e);
                        return;
                    }
                }
                break;
            case "characterlookat":
                // Both arguments are indices into allCharacterUI. The list is indexed directly, so
                // each index must be within its range.
                CharacterHUD primeLook = myGameManager.allCharacterUI[myGameManager.IntTryParse(words[1], "charlookat1")];
                CharacterHUD targetLook = myGameManager.allCharacterUI[myGameManager.IntTryParse(words[2], "charlookat1")];
                if (primeLook && targetLook)
                {
                    primeLook.LookAtCharacter(targetLook.myID);
                }
                break;
            case "loadhaltflag":
                // Sets the mini-game manager's halt flag. No other branch clears it.
                myGameManager.myMiniGameManager.hasHalted = true;
                break;
            case "distorteffect":
                myGameManager.myCryptMaster.DistortEffect(0.2f, 60, 0f);
                break;
            case "quickdistorteffect":
                myGameManager.myCryptMaster.DistortEffect(0.15f, 5, 0f);
                break;
            // Same arguments as quickdistorteffect, except that the last one is parsed from
            // words[1] instead of being zero.
            case "delayedquickdistorteffect":
                myGameManager.myCryptMaster.DistortEffect(0.15f, 5, myGameManager.FloatTryParse(words[1], "quickdisort01"));
                break;
            case "hideallhealthbars":
                // Blocking health bars is a per-character flag. showallhealthbars clears the same
                // flag on every character.
                foreach (CharacterHUD c in myGameManager.allCharacterUI)
                {
                    c.isBlockingHealthBar = true;
                }
                break;
            case "hideallcharacterseditor":
                foreach (CharacterHUD c in myGameManager.allCharacterUI)
                {
                    c.gameObject.SetActive(false);
                }
                break;
            case "checkallflags":
                myGameManager.mySaveManager.CheckAllFlags(false);
                break;
            case "collectquippy":
                myGameManager.mySaveManager.doesHavePoliceBook = true;
                myGameManager.mySaveManager.SaveGameplay(false, false);
                break;
            case "enablefishingrod":
                myGameManager.mySaveManager.doesHaveFishingRod = true;
                myGameManager.myAudioManager.PlayPoolAudio("genericItemCollectPool");
                myGameManager.mySaveManager.SaveGameplay(false, false);
                break;
            case "enablebugcatcher":
                myGameManager.mySaveManager.doesHaveBugCatcher = true;
                myGameManager.mySaveManager.SaveGameplay(false, false);
                break;
            case "questionmarkhealthbars":
                foreach (CharacterHUD c in myGameManager.allCharacterUI)
                {
                    c.IsQuestionMarked(true);
                }
                break;
            case "unquestionmark":
                // Only the character whose ID, turned into text, equals words[1] exactly loses its
                // question mark. For example, "unquestionmark/2" clears character 2.
                foreach (CharacterHUD c in myGameManager.allCharacterUI)
                {
                    if (c.myID.ToString() == words[1])
                    {
                        c.IsQuestionMarked(false);
                    }
                }
                break;
            case "showallhealthbars":
                foreach (CharacterHUD c in myGameManager.allCharacterUI)
                {
                    c.isBlockingHealthBar = false;
                }
                break;
            case "worldaudiovolume":
                // Every world audio object whose detection name matches, ignoring case, gets the
                // new volume. The loop does not stop at the first match.
                foreach (WorldAudio w in myGameManager.myAudioManager.allWorldAudio)
                {
                    if (w.scriptDetectionName.ToLower() == words[1].ToLower())
                    {
                        w.audioVolume = myGameManager.FloatTryParse(words[2], "worldaudiovolume");
                    }
                }
                break;
            case "restartgame":
                // Reloads the addressable "MainScene" in Single mode, which replaces every loaded
                // scene. It activates on load with priority 100, and WaitForCompletion blocks the
                // frame until the load finishes.
                AsyncOperationHandle<SceneInstance> mainScene = Addressables.LoadSceneAsync("MainScene", LoadSceneMode.Single, true, 100);
                mainScene.WaitForCompletion();
                break;
            case "resetallmainbars":
                // The GameManager-level flag is also read by PlayEmote, so no emote plays until
                // showallmainbars clears it.
                myGameManager.blockMainBars = true;
                foreach (CharacterHUD c in myGameManager.allCharacterUI)
                {
                    c.isBlockingMainBar = true;
                }
                break;
            case "showallmainbars":
                myGameManager.blockMainBars = false;
                foreach (CharacterHUD c in myGameManager.allCharacterUI)
                {
                    c.isBlockingMainBar = false;
                }
                break;
            case "enabletutorialflags":
                // Each call raises the tutorial counter by one. No branch here lowers it.
                myGameManager.tutorialCounter++;
                break;
            case "shownpcmesh":
                // Every NPC with a matching name is visited. Within each one, the counter x walks
                // allHideObjects, so only the object at the parsed index is shown. For example,
                // "shownpcmesh/guard/1" shows the second hide object.
                foreach (NPC n in myGameManager.allNPCs)
                {
                    if (n.npcName.ToLower() == words[1].ToLower())
                    {
                        int x = 0;
                        foreach (GameObject g in n.allHideObjects)
                        {
                            // The index is parsed again on each pass of the loop. The value is the
                            // same every time, and the comparison is all that changes.
                            if (x == myGameManager.IntTryParse(words[2], "shownpcmesh"))
                            {
                                g.SetActive(true);
                            }
                            x += 1;
                        }
                    }
                }
                break;
            case "hidenpcmesh":
                // Mirror of shownpcmesh. It turns off the object at the parsed index for each NPC
                // with a matching name.
                foreach (NPC n in myGameManager.allNPCs)
                {
                    if (n.npcName.ToLower() == words[1].ToLower())
                    {
                        int x = 0;
                        foreach (GameObject g in n.allHideObjects)
                        {
                            if (x == myGameManager.IntTryParse(words[2], "hidenpcmesh"))
                            {
                                g.SetActive(false);
                            }
                            x += 1;
                        }
                    }
                }
                break;
            case "setnpc":
                // Stores the first NPC with a matching name as currentlyLoadedNPC.
                // setnpcanimationbool and setnpcanimationfloat act on that NPC, so setnpc has to
                // run before them.
                foreach (NPC n in myGameManager.allNPCs)
                {
                    if (n.npcName.ToLower() == words[1].ToLower())
                    {
                        myGameManager.currentlyLoadedNPC = n;
                        return;
                    }
                }
                break;
            case "movenpc":
                foreach (NPC n in myGameManager.allNPCs)
                {
                    if (n.npcName.ToLower() == words[1].ToLower())
                    {
                        n.doesMove = true;
                        return;
                    }
                }
                break;
            case "setnpcandanimationbool":
                // Looks through the active map pieces instead of allNPCs. The node's display name
                // is compared to the lowercased argument, so it only matches a display name stored
                // in lowercase. The argument order is name, bool, parameter.
                foreach (MapPiece mp in myGameManager.myWorldManager.allActiveMapPieces)
                {
                    if (mp.myNode.NPCDisplayName == words[1].ToLower())
                    {
                        NPC myNPC = mp.myMapNPC;
                        if (myNPC.myAnimator != null)
                        {
                            bool val = false;
                            // Only the exact text "true" gives true. "True" or any other text sets
                            // the animator bool to false.
                            if (words[2] == "true")
                            {
                                val = true;
                            }
                            myNPC.myAnimator.SetBool(words[3], val);
                        }
                    }
                }
                break;
            case "setnpcanimationbool":
                // Argument order here is parameter, bool. Nothing happens when no NPC has been
                // chosen or when the chosen NPC has no animator.
                if (myGameManager.currentlyLoadedNPC != null && myGameManager.currentlyLoadedNPC.myAnimator != null)
                {
                    bool val = false;
                    if (words[2] == "true")
                    {
                        val = true;
                    }
                    myGameManager.currentlyLoadedNPC.myAnimator.SetBool(words[1], val);
                }
                break;
            case "setnpcanimationfloat":
                if (myGameManager.currentlyLoadedNPC != null && myGameManager.currentlyLoadedNPC.myAnimator != null)
                {
                    myGameManager.currentlyLoadedNPC.myAnimator.SetFloat(words[1], myGameManager.FloatTryParse(words[2], "setnpcanimationfloat"));
                }
                break;
            case "setorchestralstate":
                myGameManager.myAudioManager.SetMapAudio(words[1]);
                break;
            case "createsavepoint":
                // Saves the current level name, grid position and look direction. The two variants
                // differ only in the last boolean passed to CreateSavePoint.
                myGameManager.mySaveManager.CreateSavePoint(myGameManager.currentLevelFile.levelName, myGameManager.myCurrentMapPiece.xPos, myGameManager.myCurrentMapPiece.yPos, myGameManager.lookDirection, true, true);
                break;
            case "createsavepointsingular":
                myGameManager.mySaveManager.CreateSavePoint(myGameManager.currentLevelFile.levelName, myGameManager.myCurrentMapPiece.xPos, myGameManager.myCurrentMapPiece.yPos, myGameManager.lookDirection, true, false);
                break;
            case "reveallocation":
                // The three reveal variants pass different pairs of booleans to RevealLocation:
                // (true,false), (false,false) and (false,true).
                myGameManager.myOverworld.RevealLocation(words[1], true, false);
                break;
            case "reveallocationhidden":
                myGameManager.myOverworld.RevealLocation(words[1], false, false);
                break;
            case "reveallocationinvisible":
                myGameManager.myOverworld.RevealLocation(words[1], false, true);
                break;
            case "reveallocationtext":
                myGameManager.myOverworld.RevealLocationText(words[1]);
                break;
            case "setdifficulty":
                // 0 sets normal (no cards, no hints) and 1 sets easy (one card, hints on). Any
                // other value changes nothing, but the options are still saved.
                int diff = myGameManager.IntTryParse(words[1], "setdifficulty");
                if (diff == 0)
                {
                    myGameManager.mySaveManager.cards = 0;
                    myGameManager.mySaveManager.hints = false;
                    print("setting difficulty ingame to NORMAL!");
                }
                if (diff == 1)
                {
                    myGameManager.mySaveManager.cards = 1;
                    myGameManager.mySaveManager.hints = true;
                    print("setting difficulty ingame to EASY!");
                }
                myGameManager.mySaveManager.SaveOptions();
                break;
            case "setskulldifficulty":
                // 0 turns skull hints off and 1 turns them on. As with setdifficulty, other values
                // leave the setting alone and only re-save the options.
                int skullDiff = myGameManager.IntTryParse(words[1], "setskulldifficulty");
                if (skullDiff == 0)
                {
                    myGameManager.mySaveManager.skullHints = false;
                    print("setting skull difficulty ingame to NORMAL!");
                }
                if (skullDiff == 1)
                {
                    myGameManager.mySaveManager.skullHints = true;
                    print("setting skull difficulty ingame to EASY!");
                }
                myGameManager.mySaveManager.SaveOptions();
                break;
            case "playaudio":
                // A third word is read as a delay in seconds and the clip is played from a
                // coroutine. With any other word count, it plays at once.
                if (words.Length == 3)
                {
                    StartCoroutine(myGameManager.myAudioManager.DelayedPlayGenericAudio(words[1], myGameManager.FloatTryParse(words[2], "playaudio")));
                }
                else
                {
                    myGameManager.myAudioManager.PlayGenericAudio(words[1]);
                }
                break;
            case "upskilllevel":
                int upValue = myGameManager.IntTryParse(words[1], "upskilllevel");
                // Skill level only rises. For example, with a level of 3, "upskilllevel/2" does
                // nothing, while "upskilllevel/3" or "/5" sets the level and saves. An equal value
                // also triggers a save.
                if (myGameManager.partySkillLevel <= upValue)
                {
                    myGameManager.partySkillLevel = upValue;
                    myGameManager.mySaveManager.SaveGameplay(false, false);
                }
                break;
            case "opencontainer":
                // Opens every active container whose map piece sits at the parsed x and y. Both
                // coordinates are parsed again for each container checked.
                foreach (CollectionContainer cc in myGameManager.allActiveContainers)
                {
                    if (cc.myMapPiece.xPos == myGameManager.IntTryParse(words[1], "opencontainer") && cc.myMapPiece.yPos == myGameManager.IntTryParse(words[2], "opencontainer"))
                    {
                        cc.Opened();
                    }
                }
                break;
            case "showhiddenrig":
                myGameManager.myCryptMaster.hideRigOnStart = false;
                break;
            case "playaudiopool":
                // Same word-count rule as playaudio: three words mean a delayed pool sound,
                // otherwise the sound plays at once.
                if (words.Length == 3)
                {
                    myGameManager.myAudioManager.DelayedPlayPoolAudio(words[1], myGameManager.FloatTryParse(words[2], "playaudiopool"));
                }
                else
                {
                    myGameManager.myAudioManager.PlayPoolAudio(words[1]);
                }
                break;
            case "stopworldaudio":
                // Stops every world audio source on the map piece the party stands on.
                if (myGameManager.myCurrentMapPiece.allWorldAudio.Count > 0)
                {
                    foreach (WorldAudio wa in myGameManager.myCurrentMapPiece.allWorldAudio)
                    {
                        wa.StopAudio();
                    }
                }
                break;
            case "activateblockertext":
                // Two-level match, both ignoring case: blocker ID from words[1], then sub-object
                // name from words[2]. Every matching sub-object starts tracking its text.
                foreach (Blockers b in myGameManager.allActiveBlockers)
                {
                    if (b.blockerID.ToLower() == words[1].ToLower())
                    {
                        foreach (Blockers.SubText s in b.allSubDoorObjs)
                        {
                            if (s.subName.ToLower() == words[2].ToLower())
                            {
                                s.isTrackingText = true;
                            }
                        }
                    }
                }
                break;
            case "activateblocker":
                foreach (Blockers b in myGameManager.allActiveBlockers)
                {
                    if (b.blockerID.ToLower() == words[1].ToLower())
                    {
                        b.ActivateBlocker();
                    }
                }
                break;
            case "deactivateblocker":
                foreach (Blockers b in myGameManager.allActiveBlockers)
                {
                    if (b.blockerID.ToLower() == words[1].ToLower())
                    {
                        b.DeactivateBlocker();
                    }
                }
                break;
            case "activateboulder":
                foreach (CollectionContainer cc in myGameManager.allActiveContainers)
                {
                    // Same position match as opencontainer. Only containers that have a boulder
                    // are affected.
                    if (cc.myMapPiece.xPos == myGameManager.IntTryParse(words[1], "opencontainer") && cc.myMapPiece.yPos == myGameManager.IntTryParse(words[2], "opencontainer"))
                    {
                        if (cc.myBoulder)
                        {
                            cc.myBoulder.Activate();
                        }
                    }
                }
                break;
            case "shakecamera":
                // Needs exactly three words, giving two camera-shake floats. Any other count only
                // logs a warning.
                if (words.Length == 3)
                {
                    myGameManager.ShakeCamera(myGameManager.FloatTryParse(words[1], "shakecamera01"), myGameManager.FloatTryParse(words[2], "shakecamera02"));
                }
                else
                {
                    print("WARNING: cannot shake!  Not enough vars.");
                }
                break;
            case "activateveil":
                // activateveil and blurcamera both call ActivateVeil with the same arguments. Only
                // blurcamera also sets isCameraBlurring, and unblurcamera undoes both.
                myGameManager.ActivateVeil(0.3f, 0.2f);
                break;
            case "deactivateveil":
                myGameManager.DeactivateVeil();
                break;
            case "blurcamera":
                myGameManager.ActivateVeil(0.3f, 0.2f);
                myGameManager.isCameraBlurring = true;
                break;
            case "showmap":
                myGameManager.mySaveManager.SaveGameplay(false, false);
                break;
            case "showsoulstone":
                // Sets the mana-orb visibility from the argument. It also plays the item sound,
                // refreshes the counter by a zero change, and saves.
                myGameManager.mySaveManager.isManaOrbVisible = myGameManager.BoolTryParse(words[1], "showsoulstone");
                myGameManager.myAudioManager.PlayPoolAudio("genericItemCollectPool");
                myGameManager.myManaContainer.UpdateCounter(0);
                myGameManager.mySaveManager.SaveGameplay(false, false);
                break;
            case "showinventory":
                myGameManager.mySaveManager.isCollectableIconVisible = myGameManager.BoolTryParse(words[1], "showinventory");
                myGameManager.mySaveManager.SaveGameplay(false, false);
                break;
            case "getachievement":
                myGameManager.mySaveManager.GetAchievement(words[1]);
                break;
            case "setjoypadsettings":
                // Only a test bot that uses a joypad switches on enter-to-collect. Nothing here
                // ever switches it off.
                if (myGameManager.myTestBot.useJoypad)
                {
                    myGameManager.mySaveManager.enterToCollect = true;
                }
                break;
            case "isbuyingstuff":
                myGameManager.myInventory.isBuyingStuff = true;
                // Marks a purchase as in progress and stores the price for the inventory to use.
                // isnotbuyingstuff clears the flag but leaves the stored price as it is.
                myGameManager.myInventory.savedBuyPrice = myGameManager.IntTryParse(words[1], "savedbuyprice");
                break;
            case "isnotbuyingstuff":
                myGameManager.myInventory.isBuyingStuff = false;
                break;
            case "readdcontainer":
                // Puts the crypt master's current container back on the current map piece, but
                // only when the piece has no container of its own. An existing container is never
                // overwritten.
                if (myGameManager.myCurrentMapPiece && myGameManager.myCryptMaster.currentCollectionContainer && myGameManager.myCurrentMapPiece.myCollectionContainer == null)
                {
                    myGameManager.myCurrentMapPiece.myCollectionContainer = myGameManager.myCryptMaster.currentCollectionContainer;
                }
                break;
            case "hidecontainer":
                bool isSoloContainer = false;
                // Prefers hiding the crypt master's current container mesh. The map piece's own
                // container is hidden only when no such mesh exists, so at most one mesh is hidden
                // per call.
                if (myGameManager.myCryptMaster.currentCollectionContainer && myGameManager.myCryptMaster.currentCollectionContainer.myMesh)
                {
                    myGameManager.myCryptMaster.currentCollectionContainer.myMesh.SetActive(false);
                    isSoloContainer = true;
                }
                if (!isSoloContainer && myGameManager.myCurrentMapPiece.myCollectionContainer && myGameManager.myCurrentMapPiece.myCollectionContainer.myMesh)
                {
                    myGameManager.myCurrentMapPiece.myCollectionContainer.myMesh.SetActive(false);
                }
                break;
            case "hidespecificcontainer":
                foreach (CollectionContainer cc in myGameManager.allActiveContainers)
                {
                    // Hides the first container found at the given coordinates and returns at
                    // once. Any further containers at the same spot keep their mesh.
                    if (cc.myMapPiece.xPos == myGameManager.IntTryParse(words[1], "hidespecificcontainer1") && cc.myMapPiece.yPos == myGameManager.IntTryParse(words[2], "hidespecificcontainer2"))
                    {
                        cc.myMesh.SetActive(false);
                        return;
                    }
                }
                break;
            case "clearpotion":
                foreach (Inventory.CollectableItem i in myGameManager.myInventory.ReturnInventoryScroll("potions").allCollectableItems)
                {
                    // The stored name is lowercased but words[1] is not, so the argument must be
                    // lowercase to match. Revealed letters are cleared only for potions that have
                    // been collected.
                    if (i.collectableDetectionName.ToLower() == words[1] && i.hasCollected)
                    {
                        i.allRevealedPotionLetters.Clear();
                    }
                }
                break;
            case "scaleoutcontainer":
                if (myGameManager.myCurrentMapPiece && myGameManager.myCurrentMapPiece.myCollectionContainer)
                {
                    // The scale-out flag comes from the argument. Nothing happens when the party
                    // has no map piece or the piece has no container.
                    myGameManager.myCurrentMapPiece.myCollectionContainer.isScalingOut = myGameManager.BoolTryParse(words[1], "scaleoutcontainer");
                }
                break;
            case "snapcmblackbackground":
                // Puts the black backdrop fader straight to full, with no fade in between.
                myGameManager.blackBackdropFader = 1f;
                break;
            case "endingsequence":
                // Hides the character bars before starting the end fader. The parsed argument is
                // the ending index given to ActivateEndFader.
                myGameManager.HideCharacterBars(true);
                myGameManager.myMenuManager.ActivateEndFader(myGameManager.IntTryParse(words[1], "ending_Seq"));
                break;
            case "forceshowsoulstone":
                myGameManager.myMenuManager.forceShowOrb = true;
                break;
            case "forcehidesoulstone":
                myGameManager.myMenuManager.forceShowOrb = false;
                // Besides ending the forced display, this zeroes the mana container's base scaler,
                // so the orb shrinks away instead of just losing its forced state.
                myGameManager.myManaContainer.baseScaler = 0f;
                break;
            case "endingsequencestart":
                myGameManager.myMenuManager.EndingStartEffect();
                break;
            case "endingsequenceend":
                myGameManager.myMenuManager.EndingEndEffect();
                break;
            case "endingsequencedarken":
                myGameManager.myMenuManager.EndingEndEffectDarken();
                break;
            case "endingsequencepost":
                myGameManager.myMenuManager.PostEnding();
                break;
            case "clearminigametext":
                myGameManager.myMiniGameManager.ClearMiniGameText();
                break;
            case "endingoptiontext":
                // Places two looked-up words, "kill" and "smash", as world text in the mini-game
                // text container at fixed positions.
                myGameManager.myTextManager.AddWorldText(myGameManager.mySaveManager.ReturnLookup("word", "kill"), myGameManager.myTextManager.miniGameTextContainer, "minigame", null, null, null, null, new Vector3(-0.4f, 0.4f, 1f));
                myGameManager.myTextManager.AddWorldText(myGameManager.mySaveManager.ReturnLookup("word", "smash"), myGameManager.myTextManager.miniGameTextContainer, "minigame", null, null, null, null, new Vector3(1.1f, 0.5f, 1f));
                break;
            case "endinghideoffset":
                myGameManager.myMenuManager.isEndFaderActive = true;
                myGameManager.myMenuManager.endingHideOffset = true;
                break;
            case "blursettings":
                // Arguments: fisheye amount, radial amount, blur speed, then an apply-now flag.
                // For example, with fisheyeIntensity 0.3 and an add of 0.1, distortion becomes
                // 0.2. With radialIntensity 0.5 and an add of 0.7, intensity is clamped from 1.2
                // to 1.
                myGameManager.addFisheyeIntensity = myGameManager.FloatTryParse(words[1], "blursettings_intensity");
                myGameManager.addRadialIntensity = myGameManager.FloatTryParse(words[2], "blursettings_radial");
                myGameManager.cameraBlurSpeed = myGameManager.FloatTryParse(words[3], "blursettings_speed");
                // Compared ignoring case, so "True" also applies the values at once. Otherwise the
                // added amounts are only stored for later use by the GameManager.
                if (words[4].ToLower() == "true")
                {
                    myGameManager.myFisheye.Distortion = Mathf.Clamp(myGameManager.fisheyeIntensity - myGameManager.addFisheyeIntensity, 0f, 0.5001f);
                    myGameManager.myRadial.Intensity = Mathf.Clamp(myGameManager.radialIntensity + myGameManager.addRadialIntensity, 0f, 1f);
                }
                break;
            case "unblurcamera":
                myGameManager.DeactivateVeil();
                myGameManager.isCameraBlurring = false;
                break;
            case "animateblockertrigger":
                foreach (Blockers b in myGameManager.allActiveBlockers)
                {
                    if (b.blockerID.ToLower() == words[1].ToLower())
                    {
                        // words[2] indexes the blocker's animator array and words[3] names the
                        // trigger to fire on that animator.
                        b.objectAnimator[myGameManager.IntTryParse(words[2], "animateblockertrigger")].SetTrigger(words[3]);
                    }
                }
                break;
            case "deactivatesingle":
                foreach (Blockers b in myGameManager.allActiveBlockers)
                {
                    if (b.blockerID.ToLower() == words[1].ToLower())
                    {
                        b.DeactivateSingle(words[2]);
                    }
                }
                break;
            case "runscript":
                // Compares the script asset name ignoring case, and runs only the first match
                // through ProcessScript.
                foreach (CryptmasterScript cs in myGameManager.myCryptMaster.allCryptScripts)
                {
                    if (cs.name.ToLower() == words[1].ToLower())
                    {
                        myGameManager.myCryptMaster.ProcessScript(cs);
                        print("running new script via script!");
                        return;
                    }
                }
                break;
            case "cardcompetitionon":
                myGameManager.myMiniGameManager.cardCompetition = true;
                break;
            case "cardcompetitionoff":
                myGameManager.myMiniGameManager.cardCompetition = false;
                break;
            case "scatternpcswarm":
                foreach (NPC n in myGameManager.allNPCs)
                {
                    if (n.npcName.ToLower() == words[1].ToLower())
                    {
                        // Every swarm mesh on every NPC with a matching name is knocked upward.
                        // Names are compared ignoring case.
                        foreach (SwarmMesh s in n.allSwarmMeshes)
                        {
                            s.HitUpwards();
                        }
                    }
                }
                break;
            case "playnpcparticles":
                foreach (NPC n in myGameManager.allNPCs)
                {
                    if (n.npcName.ToLower() == words[1].ToLower())
                    {
                        foreach (ParticleSystem p in n.allActivationParticles)
                        {
                            p.Play();
                        }
                    }
                }
                break;
            case "setcardcompetitionenemy":
                myGameManager.myMiniGameManager.SetCardCompetitionEnemy(words[1].ToLower());
                break;
            case "setcardcompetitionspecific":
                myGameManager.myMiniGameManager.SetCardCompetitionEnemyByName(words[1].ToLower());
                break;
            case "exitcardhead":
                myGameManager.myMiniGameManager.ExitCardHead();
                break;
            case "disableallblockers":
                // Null entries in the blocker list are skipped, so destroyed blockers do not stop
                // the loop.
                if (myGameManager.allActiveBlockers.Count > 0)
                {
                    foreach (Blockers b in myGameManager.allActiveBlockers)
                    {
                        if (b != null)
                        {
                            b.DeactivateBlocker();
                        }
                    }
                }
                break;
            case "setportraitdarkness":
                foreach (CharacterHUD c in myGameManager.allCharacterUI)
                {
                    // The argument is parsed once per character and gives every portrait the same
                    // tint.
                    c.portraitTint = myGameManager.FloatTryParse(words[1], "setpotraitdarkness");
                }
                break;
            case "updateportraits":
                foreach (CharacterHUD c in myGameManager.allCharacterUI)
                {
                    c.SetupPortraits();
                }
                break;
            case "setchardarkness":
                int charIndex = 0;
                // charIndex counts through allCharacterUI so that only the character at the given
                // index gets the new tint. For example, "setchardarkness/2/0.5" tints the third
                // character.
                foreach (CharacterHUD c in myGameManager.allCharacterUI)
                {
                    if (charIndex == myGameManager.IntTryParse(words[1], "setcharacterdarkness_01"))
                    {
                        c.portraitTint = myGameManager.FloatTryParse(words[2], "setcharacterdarkness_02");
                    }
                    charIndex += 1;
                }
                break;
            case "setpartyspeed":
                // Sets a target speed, not the speed itself. resetpartyspeed puts the target back
                // to 1.
                myGameManager.partyMoveSpeedTarg = myGameManager.FloatTryParse(words[1], "setpartyspeed");
                break;
            case "resetpartyspeed":
                myGameManager.partyMoveSpeedTarg = 1f;
                break;
            case "topplecontainer":
                if (myGameManager.myCurrentMapPiece.myCollectionContainer != null)
                {
                    myGameManager.myCurrentMapPiece.myCollectionContainer.ToppleContainer();
                }
                break;
            case "skullspawneffect":
                myGameManager.myAudioManager.PlayPoolAudio("skullRevivePool");
                break;
            case "disablereverse":
                myGameManager.canReverse = false;
                break;
            case "enablereverse":
                myGameManager.canReverse = true;
                break;
            case "disableturning":
                myGameManager.canTurn = false;
                break;
            case "enableturning":
                myGameManager.canTurn = true;
                break;
            case "spawneffect":
                // With fewer than five words, the effect spawns at the spell mount with
                // "TextRender" and no offset. With five or more, it spawns on the party
                // sub-controller with "Default" and an x,y,z offset taken from words 2 to 4.
                if (words.Length < 5)
                {
                    myGameManager.mySpellManager.SpawnEffect(myGameManager.SpellMountEffectSpawn.gameObject, words[1].ToLower(), 1f, "TextRender", Vector3.zero);
                }
                else
                {
                    myGameManager.mySpellManager.SpawnEffect(myGameManager.partySubController, words[1].ToLower(), 1f, "Default", new Vector3(myGameManager.FloatTryParse(words[2], "spawneffect01"), myGameManager.FloatTryParse(words[3], "spawneffect02"), myGameManager.FloatTryParse(words[4], "spawneffect03")));
                }
                break;
            case "activatechestflag":
                // Opens the container on the current map piece. If the container blocks
                // respawning, it also records an external flag under the container's block-flag
                // name, so the container stays opened in the save data.
                if (myGameManager.myCurrentMapPiece && myGameManager.myCurrentMapPiece.myCollectionContainer != null)
                {
                    myGameManager.myCurrentMapPiece.myCollectionContainer.Opened();
                    if (myGameManager.myCurrentMapPiece.myCollectionContainer.doesBlockContainerRespawn)
                    {
                        myGameManager.mySaveManager.AddExternalFlags(myGameManager.myCurrentMapPiece.myCollectionContainer.extBlockFlagName, 0f, myGameManager.myCurrentMapPiece.myCollectionContainer.doesRespawnMesh, "", true);
                    }
                }
                break;
            case "spawnmimic":
                // Same open and flag steps as activatechestflag, followed by spawning a chest
                // monster from that container.
                if (myGameManager.myCurrentMapPiece && myGameManager.myCurrentMapPiece.myCollectionContainer != null)
                {
                    print("here");
                    myGameManager.myCurrentMapPiece.myCollectionContainer.Opened();
                    if (myGameManager.myCurrentMapPiece.myCollectionContainer.doesBlockContainerRespawn)
                    {
                        myGameManager.mySaveManager.AddExternalFlags(myGameManager.myCurrentMapPiece.myCollectionContainer.extBlockFlagName, 0f, myGameManager.myCurrentMapPiece.myCollectionContainer.doesRespawnMesh, "", true);
                    }
                    myGameManager.myWorldManager.SpawnChestMonster(myGameManager.myCurrentMapPiece.myCollectionContainer);
                }
                break;
            case "gameover":
                // Order of steps: drop the enemy, end combat visuals, move to game state 99, mark
                // the party as dead, and reset souls to the starting minimum. Only then is the
                // game reloaded at the save point.
                myGameManager.currentlyLoadedEnemy = null;
                myGameManager.myCombatManager.EndBattleGraphics();
                myGameManager.MainGameState = 99;
                myGameManager.haveAllDied = true;
                myGameManager.myManaContainer.myCount = myGameManager.startMinSouls;
                myGameManager.myManaContainer.UpdateCounter(0);
                myGameManager.ReloadAtSavePoint();
                break;
            case "setminsouls":
                int newMinVal = myGameManager.IntTryParse(words[1], "setminsouls");
                // A floor, not a set. For example, with 20 souls, "setminsouls/50" raises the
                // count to 50, while with 80 souls nothing changes.
                if (myGameManager.myManaContainer.myCount < newMinVal)
                {
                    myGameManager.myManaContainer.myCount = newMinVal;
                    myGameManager.myManaContainer.UpdateCounter(0);
                }
                break;
            case "setsouls":
                int newVal = myGameManager.IntTryParse(words[1], "setsouls");
                // Unlike setminsouls, this overwrites the count even when it goes down.
                // UpdateCounter(0) refreshes the display without adding anything.
                myGameManager.myManaContainer.myCount = newVal;
                myGameManager.myManaContainer.UpdateCounter(0);
                break;
            case "addsouls":
                int addVal = myGameManager.IntTryParse(words[1], "addsouls");
                myGameManager.myManaContainer.Collect(addVal);
                break;
            case "subtractsouls":
                int subtractVal = myGameManager.IntTryParse(words[1], "addsouls");
                myGameManager.myManaContainer.SubtractCount(subtractVal);
                break;
            case "setcolorprofile":
                int colorIndex = 0;
                // colorIndex follows the position in allColorProfiles. The first profile whose
                // name matches exactly is stored as the saved index, and the world tints are
                // refreshed.
                foreach (GameManager.ColorProfile c in myGameManager.allColorProfiles)
                {
                    if (c.profileName == words[1])
                    {
                        print("setting color profile via script!");
                        myGameManager.mySaveManager.colorProfile = colorIndex;
                        myGameManager.myWorldManager.RefreshColorProfileTints();
                        return;
                    }
                    colorIndex += 1;
                }
                break;
            case "addsoulsskull":
                // Gives 60 souls, twice the 30 of addsoulsskullauto. When a current item guess
                // exists, its letters are spawned lowercased near the top of the screen.
                myGameManager.myManaContainer.Collect(60);
                if (myGameManager.myCryptMaster.currentItemGuess != "")
                {
                    myGameManager.myTextManager.SpawnCollectedLetters(myGameManager.myCryptMaster.currentItemGuess.ToLower(), false, new Vector2(0, 500), 20f, true, true);
                }
                break;
            case "chickeneffect":
                StartCoroutine(ChickenEffect());
                break;
            case "addsoulsskullauto":
                myGameManager.myManaContainer.Collect(30);
                if (myGameManager.myCryptMaster.currentItemGuess != "")
                {
                    myGameManager.myTextManager.SpawnCollectedLetters(myGameManager.myCryptMaster.currentItemGuess.ToLower(), false, new Vector2(0, 500), 20f, true, true);
                }
                break;
            case "addriddlehint":
                if (myGameManager.mySaveManager.skullHints)
                {
                    myGameManager.mySaveManager.ActivateRiddleHint();
                }
                break;
            case "cardreward":
                // Grade maps to souls: 1 gives 30, 2 gives 50, 3 gives 70, and 4 or more gives
                // 100. For example, grade 7 also gives 100. Zero or a negative grade gives
                // nothing.
                int grade = myGameManager.IntTryParse(words[1], "soulgrade");
                if (grade > 0)
                {
                    if (grade == 1)
                    {
                        myGameManager.myManaContainer.Collect(30);
                    }
                    if (grade == 2)
                    {
                        myGameManager.myManaContainer.Collect(50);
                    }
                    if (grade == 3)
                    {
                        myGameManager.myManaContainer.Collect(70);
                    }
                    if (grade >= 4)
                    {
                        myGameManager.myManaContainer.Collect(100);
                    }
                }
                break;
            case "disabletutorialmode":
                myGameManager.myToolTip.ClearAll();
                break;
            case "flashwhitefader":
                myGameManager.myMenuManager.FlashWhiteFader();
                // The white flash and a short distortion happen together.
                myGameManager.myCryptMaster.DistortEffect(0.15f, 3, 0f);
                break;
            case "setoverlaytrackvolume":
                myGameManager.myAudioManager.overlayTrackVolume = myGameManager.FloatTryParse(words[1], "setoverlaytrackvolume");
                break;
            case "clearallsaves":
                    myGameManager.mySaveManager.ClearAllSaves(false, true, false);
                break;
            case "clearallsavessafely":
                if (myGameManager.mySaveManager) {
                    // Saves are cleared only while no external flags exist. Otherwise the command
                    // does nothing.
                    if (myGameManager.mySaveManager.allExternalFlags.Count <= 0)
                    {
                        myGameManager.mySaveManager.ClearAllSaves(false, true, false);
                    }

                }
                break;
            case "settooltipstate":
                myGameManager.myToolTip.SetTooltipState(words[1]);
                break;
            case "hidetooltips":
                myGameManager.myToolTip.HideAll(true);
                break;
            case "hidespecifictooltip":
                myGameManager.myToolTip.HideSpecificTooltip(words[1]);
                break;
            case "spawnwarp":
                // Looks for location nodes whose name matches, ignoring case, across all discs.
                // The break leaves only the inner loop, so the search goes on over the remaining
                // discs.
                foreach (OverworldDisc d in myGameManager.myOverworld.allDiscs) {
                    foreach (OverworldNode n in d.allLocationNodes)
                    {
                        if (n.myLocationName.ToLower() == words[1].ToLower())
                        {
                            myGameManager.myOverworld.SpawnWarp(n, myGameManager.myCurrentMapPiece, myGameManager.lookDirection);
                            break;
                        }
                    }
                }
                break;
            case "enablefishing":
                // Starts fishing aim only when no cast or fishing is already under way and the
                // GameManager reports nothing blocking.
                if (!myGameManager.myMiniGameManager.isAimingToCast && !myGameManager.myMiniGameManager.isFishing && !myGameManager.IsBlockedCheck())
                {
                    myGameManager.myMiniGameManager.ActivateAiming(false);
                }
                break;
            case "checknpcmove":
                myGameManager.myWorldManager.CheckNPCScriptMove();
                break;
            case "spawnwarpspecific":
                // Arguments: x, y, direction, then a node base name compared exactly, case
                // included. The warp is spawned at the map piece found at x and y, and the method
                // returns after that first piece.
                int _xPos = myGameManager.IntTryParse(words[1], "spawnwarp1");
                int _yPos = myGameManager.IntTryParse(words[2], "spawnwarp2");
                int _dir = myGameManager.IntTryParse(words[3], "spawnwarp3");
                foreach (MapPiece mp in myGameManager.myWorldManager.allActiveMapPieces)
                {
                    if (mp.xPos == _xPos && mp.yPos == _yPos)
                    {
                        foreach (OverworldDisc d in myGameManager.myOverworld.allDiscs)
                        {
                            foreach (OverworldNode n in d.allLocationNodes)
                            {
                                if (n.myBaseName == words[4])
                                {
                                    myGameManager.myOverworld.SpawnWarp(n, mp, _dir);
                                    break;
                                }
                            }
                        }
                        return;
                    }
                }
                break;
            case "enableandshowtextinput":
                // Enters spell mode, shows the virtual keyboard and clears earlier spell text and
                // typed characters, then allows typing again.
                myGameManager.isInSpellMode = true;
                myGameManager.myVirtualKeyboard.UnhideKeys();
                myGameManager.ClearSpellTexts();
                myGameManager.allTypedSpellChars.Clear();
                myGameManager.isBlockingTyping = false;
                break;
            case "enableandshowtextinputafteraudio":
                // Only sets a flag on the crypt master. The text input is opened later, by the
                // crypt master, when its audio ends.
                myGameManager.myCryptMaster.endAudioRevealTextInput = true;
                break;
            case "unlockskills":
                foreach (CharacterHUD c in myGameManager.allCharacterUI)
                {
                    // Each character rediscovers its current spell, with the flags set as given.
                    c.NewSpellDiscovered(c.currentSpellName, true, false, "", false, true);
                }
                break;
            case "openwebsite":
                myGameManager.mySaveManager.OpenWebsite(words[1]);
                break;
            case "rotateleft":
                myGameManager.RotateLeft();
                break;
            case "rotateright":
                myGameManager.RotateRight();
                break;
            case "hideallportraits":
                foreach (CharacterHUD c in myGameManager.allCharacterUI) {
                    c.isBlockingPortraitBar = true;
                }
                break;
            case "showallportraits":
                foreach (CharacterHUD c in myGameManager.allCharacterUI)
                {
                    c.isBlockingPortraitBar = false;
                }
                break;
            case "blockmovement":
                myGameManager.blockMovement = true;
                break;
            case "unblockmovement":
                myGameManager.blockMovement = false;
                break;
            case "refreshscriptactivation":
                // Resets the current map piece. Nothing happens when the party has no current
                // piece.
                if (myGameManager.myCurrentMapPiece != null)
                {
                    myGameManager.myCurrentMapPiece.Reset();
                }
                break;
            case "refreshotherscriptactivation":
                int _oXP = myGameManager.IntTryParse(words[1], "refreshotherscriptactivation");
                int _oYP = myGameManager.IntTryParse(words[2], "refreshotherscriptactivation");
                foreach (MapPiece mp in myGameManager.myWorldManager.allActiveMapPieces)
                {
                    // Null map pieces are skipped. Only the first piece at the given coordinates
                    // is reset before returning.
                    if (mp && mp.xPos == _oXP && mp.yPos == _oYP)
                    {
                        mp.Reset();
                        return;
                    }
                }
                break;
            case "endcombat":
                if (myGameManager.currentlyLoadedEnemy != null)
                {
                    // Kills the loaded enemy through the combat manager, passing true. Without a
                    // loaded enemy, nothing happens.
                    myGameManager.myCombatManager.KillEnemy(myGameManager.currentlyLoadedEnemy, true);
                }
                break;
            case "chatbot":
                myGameManager.myMiniGameManager.StartChatbot(myGameManager.BoolTryParse(words[1], "CHATBOT"));
                break;
            case "pushbackward":
                myGameManager.PushBackward();
                break;
            case "delayedpushbackward":
                // delayedpushbackward and pushbackwardonend both only ask the crypt master to push
                // when it ends. pushbackward pushes at once.
                myGameManager.myCryptMaster.doesPushOnEnd = true;
                break;
            case "pushbackwardonend":
                myGameManager.myCryptMaster.doesPushOnEnd = true;
                break;
            case "setmusicvolume":
                myGameManager.myAudioManager.myOrchestralVolume = myGameManager.FloatTryParse(words[1], "setmusicvolume");
                break;
            case "changetalkingmusic":
                // Quiets the current talking music first, then records the lowercased override and
                // switches to it.
                myGameManager.myAudioManager.QuietTalkingMusics();
                myGameManager.myCryptMaster.overrideScriptMusic = words[1].ToLower();
                myGameManager.myAudioManager.SetTalkingAudio(words[1].ToLower());
                break;
            case "showitem":
                // Item and companion-item display differ only in the vertical offset (+5 or −5)
                // and the final flag.
                myGameManager.myCryptMaster.ShowItem(words[1], new Vector3(0,5f,0), false);
                break;
            case "showcompanionitem":
                myGameManager.myCryptMaster.ShowItem(words[1], new Vector3(0,-5f,0), true);
                break;
            case "setcompanion":
                myGameManager.mySaveManager.companionName = words[1];
                myGameManager.mySaveManager.SaveGameplay(false,false);
                myGameManager.myWorldManager.SetupCompanions();
                break;
            case "getportablecauldron":
                myGameManager.mySaveManager.hasPortableCauldron = true;
                myGameManager.mySaveManager.SaveGameplay(false, false);
                break;
            case "quickshowitem":
                myGameManager.myCryptMaster.QuicklyShowItem(words[1], myGameManager.FloatTryParse(words[2], "quickshowitem"));
                break;
            case "setitemtext":
                myGameManager.myCryptMaster.SetItemText(words[1], myGameManager.IntTryParse(words[2], "setitemtext"));
                break;
            case "setitemstatictext":
                myGameManager.myCryptMaster.SetStaticItemText(words[1], myGameManager.IntTryParse(words[2], "setitemstatictext"));
                break;
            case "linkitemtext":
                myGameManager.myCryptMaster.LinkItemText(myGameManager.IntTryParse(words[1], "linkitemtext"));
                break;
            case "hideitem":
                myGameManager.myCryptMaster.HideItem();
                break;
            case "animateitem":
                if (myGameManager.myCryptMaster.ingameRig && myGameManager.myCryptMaster.ingameRig.myAnimator)
                {
                    myGameManager.myCryptMaster.ingameRig.myAnimator.SetTrigger(words[1]);
                }
                break;
            case "loadfacerig":
                myGameManager.myCryptMaster.LoadRig(words[1], false, Vector3.zero);
                break;
            case "waittoadvance":
                // Holds crypt-master advancing until the parsed time has been waited.
                myGameManager.myCryptMaster.waitToAdvance = true;
                myGameManager.myCryptMaster.waitToAdvanceTime = myGameManager.FloatTryParse(words[1], "waittoadvance");
                break;
            case "pancamera":
                myGameManager.camPanOffset = myGameManager.FloatTryParse(words[1], "pancamera");
                break;
            case "orbon":
                myGameManager.mySaveManager.isManaOrbVisible = true;
                break;
            case "orboff":
                myGameManager.mySaveManager.isManaOrbVisible = false;
                break;
            case "provokeenemies":
                // Only enemies of the given race that can be provoked and are still alive become
                // attackable and aggressive.
                string raceName = words[1].ToLower();
                foreach (Enemy e in myGameManager.allEnemies)
                {
                    if (e.raceName.ToLower() == raceName && e.canBeProvoked && !e.isDead)
                    {
                        e.canBeAttacked = true;
                        e.doesAttack = true;
                        print("provoking enemy!");
                    }
                }
                break;
            case "startclimbing":
                myGameManager.myMiniGameManager.StartClimbing(true);
                break;
            case "showlocationtext":
                myGameManager.myTextManager.ShowNewLocationText(words[1], words[2], true);
                break;
            case "showsmalllocationtext":
                myGameManager.myTextManager.ShowNewLocationText(words[1], words[2], false);
                break;
            case "endclimbing":
                myGameManager.myMiniGameManager.StartClimbing(false);
                break;
            case "startspecialmusic":
                myGameManager.myCombatManager.StartSpecialMusic(words[1]);
                break;
            case "ressurectall":
                // Every dead character is brought back with a heal of 1. Living characters are
                // left alone.
                foreach (CharacterHUD c in myGameManager.allCharacterUI)
                {
                    if (c.isDead)
                    {
                        c.Heal(1);
                    }
                }
                break;
            case "ressurect":
                // The index is clamped to 0 to 3, so "ressurect/7" acts on the fourth character.
                // The character is healed only if it is dead.
                CharacterHUD ch = myGameManager.allCharacterUI[Mathf.Clamp(myGameManager.IntTryParse(words[1], "resurect"), 0, 3)];
                if (ch && ch.isDead)
                {
                    ch.Heal(1);
                }
                break;
            case "damageenemy":
                // The float is cut down to an int for the damage, while the hit text shows the
                // parsed float. For example, "2.7" deals 2 and displays "2.7". Words 2 and 3 are
                // passed on as further damage arguments.
                float dmgAmount = myGameManager.FloatTryParse(words[1], "damageenemy01");
                if (myGameManager.currentlyLoadedEnemy != null)
                {
                    myGameManager.currentlyLoadedEnemy.RecieveDamage((int)dmgAmount, 0f, myGameManager.FloatTryParse(words[2], "damageenemy02"), myGameManager.FloatTryParse(words[3], "damageenemy03"));
                    myGameManager.myCombatManager.ProcessEnemyHitText(dmgAmount.ToString(), 1f);
                }
                break;
            case "setenemyanimationtrigger":
                int xPos = myGameManager.IntTryParse(words[1], "setenemyanimationtrigger01");
                int yPos = myGameManager.IntTryParse(words[2], "setenemyanimationtrigger02");
                foreach (MapPiece um in myGameManager.myWorldManager.allActiveMapPieces)
                {
                    // Fires the named trigger on the map enemy at the given coordinates. Pieces
                    // without an enemy are skipped.
                    if (um.xPos == xPos && um.yPos == yPos)
                    {
                        if (um.myMapEnemy != null)
                        {
                            um.myMapEnemy.myAnimator.SetTrigger(words[3]);
                            print("Setting enemy trigger!");
                        }
                    }
                }
                break;
            case "unfriendenemy":
                int unfriendX = myGameManager.IntTryParse(words[1], "unfriendenemy01");
                int unfriendY = myGameManager.IntTryParse(words[2], "unfriendenemy02");
                foreach (MapPiece mp in myGameManager.myWorldManager.allActiveMapPieces)
                {
                    if (mp.xPos == unfriendX && mp.yPos == unfriendY)
                    {
                        if (mp.myMapEnemy != null)
                        {
                            // Makes the enemy at the given coordinates aggressive, then calls
                            // SetEnemy with it.
                            mp.myMapEnemy.doesAttack = true;
                            myGameManager.SetEnemy(myGameManager.myCurrentMapPiece, true, true, mp.myMapEnemy);
                            print("Found enemy, unfriending");
                        }
                    }
                }
                break;
            case "setvoice":
                myGameManager.myAudioManager.SetVoiceProfile(words[1]);
                break;
            case "activatelipsync":
                // activatelipsync passes false and deactivatelipsync passes true to StopLipSync.
                myGameManager.myCryptMaster.StopLipSync(false);
                break;
            case "deactivatelipsync":
                myGameManager.myCryptMaster.StopLipSync(true);
                break;
            case "activateflag":
                // Arguments: flag name, then two booleans parsed from words 2 and 3.
                myGameManager.mySaveManager.ActivateFlag(words[1], myGameManager.BoolTryParse(words[2], "activateflag01"), myGameManager.BoolTryParse(words[3], "activateflag02"));
                break;
            case "modifyint-flag":
                // The flag commands come in two families, src- for script flags and ext- for
                // external flags. The four-argument forms take name, float, bool and string in
                // that order.
                myGameManager.mySaveManager.ModifyInternalFlags(words[1], myGameManager.FloatTryParse(words[2], "modifyint-flag01"), myGameManager.BoolTryParse(words[3], "modifyint-flag02"), words[4]);
                break;
            case "addsrc-flag":
                myGameManager.mySaveManager.AddScriptFlags(words[1], myGameManager.FloatTryParse(words[2], "addsrc-flag01"), myGameManager.BoolTryParse(words[3], "addsrc-flag02"), words[4]);
                break;
            case "modifysrc-flag":
                myGameManager.mySaveManager.ModifyScriptFlags(words[1], myGameManager.FloatTryParse(words[2], "modifysrc-flag01"), myGameManager.BoolTryParse(words[3], "modifysrc-flag02"), words[4]);
                break;
            case "src-flagval":
                myGameManager.mySaveManager.ModifyScriptFlagsFloat(words[1], myGameManager.FloatTryParse(words[2], "src-flagval"));
                break;
            case "src-randflagval":
                // The int overload of Random.Range leaves out its upper bound. For example, 1 and
                // 4 give 1, 2 or 3. ext-randflagval below uses the float overload, which can
                // return the upper bound itself.
                myGameManager.mySaveManager.ModifyScriptFlagsFloat(words[1],UnityEngine.Random.Range(myGameManager.IntTryParse(words[2], "src-randflagval01"), myGameManager.IntTryParse(words[3], "src-randflagval02")));
                break;
            case "src-flagvaladd":
                myGameManager.mySaveManager.AddScriptFlagsFloat(words[1], myGameManager.FloatTryParse(words[2], "src-flagvaladd"));
                break;
            case "src-flagbool":
                myGameManager.mySaveManager.ModifyScriptFlagsBool(words[1], myGameManager.BoolTryParse(words[2], "src-flagbool"));
                break;
            case "src-toggleflagbool":
                myGameManager.mySaveManager.ToggleScriptFlagsBool(words[1]);
                break;
            case "src-flagstring":
                myGameManager.mySaveManager.ModifyScriptFlagsString(words[1], words[2]);
                break;
            case "removeext-flag":
                myGameManager.mySaveManager.RevoveExternalFlag(words[1]);
                break;
            case "addext-flag":
                myGameManager.mySaveManager.AddExternalFlags(words[1], myGameManager.FloatTryParse(words[2], "addext-flag01"), myGameManager.BoolTryParse(words[3], "addext-flag02"), words[4]);
                break;
            case "modifyext-flag":
                myGameManager.mySaveManager.ModifyExternalFlags(words[1], myGameManager.FloatTryParse(words[2], "modifyext-flag01"), myGameManager.BoolTryParse(words[3], "modifyext-flag02"), words[4]);
                break;
            case "ext-flagval":
                myGameManager.mySaveManager.ModifyExternalFlagsFloat(words[1], myGameManager.FloatTryParse(words[2], "ext-flagval"));
                break;
            case "ext-randflagval":
                myGameManager.mySaveManager.ModifyExternalFlagsFloat(words[1], UnityEngine.Random.Range(myGameManager.FloatTryParse(words[2], "ext-randflagval01"), myGameManager.FloatTryParse(words[3], "ext-randflagval02")));
                break;
            case "ext-flagvaladd":
                myGameManager.mySaveManager.AddExternalFlagsFloat(words[1], myGameManager.FloatTryParse(words[2], "ext-flagvaladd"));
                break;
            case "ext-flagbool":
                myGameManager.mySaveManager.ModifyExternalFlagsBool(words[1], myGameManager.BoolTryParse(words[2], "ext-flagbool"));
                break;
            case "ext-toggleflagbool":
                myGameManager.mySaveManager.ToggleExternalFlagsBool(words[1]);
                break;
            case "ext-flagstring":
                myGameManager.mySaveManager.ModifyExternalFlagsString(words[1], words[2]);
                break;
            case "exittomenu":
                myGameManager.ExitToMenu();
                break;
            case "demoexit":
                // Only in demo mode: clears the saves, then loads "MainScene" the same blocking
                // way as restartgame.
                if (myGameManager.myTestBot.isInDemoMode) {
                    myGameManager.mySaveManager.ClearAllSaves(false,false,false);
                    AsyncOperationHandle<SceneInstance> _mainMenu = Addressables.LoadSceneAsync("MainScene", LoadSceneMode.Single, true, 100);
                    _mainMenu.WaitForCompletion();
                }
                break;
            case "fadeandloadmap":
                // With more than two words, words 2 to 4 are read as x, y and direction, and the
                // map loads at that position. With exactly two, the map loads at its start zone.
                // In both cases the load runs in DelayedReload.
                if (words.Length != 2)
                {
                    StartCoroutine(DelayedReload(true, words[1].ToLower(), myGameManager.FloatTryParse(words[2], "fadeandloadmap01"), myGameManager.FloatTryParse(words[3], "fadeandloadmap02"), myGameManager.FloatTryParse(words[4], "fadeandloadmap03")));
                }
                else
                {
                    StartCoroutine(DelayedReload(false, words[1].ToLower(), 0f, 0f, 0f));
                }
                break;
            case "fadeandloadmapclimb":
                if (words.Length != 2)
                {
                    StartCoroutine(DelayedReload(true, words[1].ToLower(), myGameManager.FloatTryParse(words[2], "fadeandloadmap01"), myGameManager.FloatTryParse(words[3], "fadeandloadmap02"), myGameManager.FloatTryParse(words[4], "fadeandloadmap03")));
                }
                else
                {
                    StartCoroutine(DelayedReload(false, words[1].ToLower(), 0f, 0f, 0f));
                }
                // These climbing values are set right away, before the coroutine's delayed load
                // happens.
                myGameManager.myMiniGameManager.currentClimbingHeight = -3f;
                myGameManager.myMiniGameManager.currClimbMiniHeightLerp = -3f;
                myGameManager.myMiniGameManager.isClimbingEnding = true;
                break;
            case "quickfadeandloadmap":
                // Same position rules as fadeandloadmap, but the flags are set and LoadSpecificMap
                // is called at once, passing 5 instead of the 12 that DelayedReload passes.
                if (words.Length != 2)
                {
                    
                    myGameManager.mapLoadPosition = new Vector3(myGameManager.FloatTryParse(words[2], "quickfadeandloadmap01"), myGameManager.FloatTryParse(words[3], "quickfadeandloadmap02"), myGameManager.FloatTryParse(words[4], "quickfadeandloadmap03"));
                    myGameManager.loadingMapAtPosition = true;
                    myGameManager.forceLoadOnStartZone = false;
                }
                else
                {
                    myGameManager.forceLoadOnStartZone = true;
                    myGameManager.loadingMapAtPosition = false;
                }
                myGameManager.LoadSpecificMap(words[1].ToLower(), true, 5f, false, false);
                break;
            case "fadeandreloadmap":
                myGameManager.ReloadAtSavePoint();
                break;
            case "blureffect":
                myGameManager.QuickBlur();
                break;
            case "killallcharacters":
                foreach (CharacterHUD c in myGameManager.allCharacterUI)
                {
                    // A damage of 99 is used to kill every character.
                    c.RecieveDamage(99);
                }
                break;
            case "damageallcharacters":
                foreach (CharacterHUD c in myGameManager.allCharacterUI)
                {
                    c.RecieveDamage(1);
                }
                break;
            case "damageallcharacterssafely":
                bool hasAlivePlayer = false;
                // Damage is dealt only if some living character has more than 1 HP. For example,
                // if every living character is at 1 HP, nobody is hit.
                foreach (CharacterHUD c in myGameManager.allAliveCharacterUI)
                {
                    if (c.nameHP > 1)
                    {
                        hasAlivePlayer = true;
                    }
                }
                if (hasAlivePlayer)
                {
                    foreach (CharacterHUD c in myGameManager.allCharacterUI)
                    {
                        c.RecieveDamage(1);
                    }
                }
                break;
            case "damagerandomcharacter":
                // Two words mean the damage amount comes from words[1]. Otherwise 1 damage goes to
                // a random character.
                if (words.Length == 2)
                {
                    myGameManager.myCombatManager.DamageRandomCharacter(myGameManager.IntTryParse(words[1], "DAMAGERANDOMCHAR"));
                }
                else
                {
                    myGameManager.myCombatManager.DamageRandomCharacter(1);
                }
                break;
            case "healallcharacters":
                foreach (CharacterHUD c in myGameManager.allCharacterUI)
                {
                    c.Heal(99);
                }
                myGameManager.myAudioManager.PlayGenericAudio("PlayerHeal01");
                break;
            case "showcharacterbar":
                myGameManager.hideCharacterBars = false;
                break;
            case "hidecharacterbar":
                myGameManager.hideCharacterBars = true;
                break;
            case "tutorialeffects":
                // Invoke calls TutorialEffects by name after 8 seconds, so renaming that method
                // would break this call without any compile error.
                Invoke("TutorialEffects", 8f);
                break;
            case "giftitem":
                myGameManager.mySaveManager.isCollectableIconVisible = true;
                myGameManager.myInventory.AddCollectable(words[1].ToLower());
                break;
            case "giftrarecard":
                // Random.Range(0f,100f) < 35 gives about a 35 percent chance of a rare card. The
                // collectable icon is shown only when one is given.
                if (UnityEngine.Random.Range(0f,100f) < 35f)
                {
                    myGameManager.mySaveManager.isCollectableIconVisible = true;
                    myGameManager.myInventory.GiftRareCard();
            }
                break;
            case "setcardcompdetails":
                myGameManager.myMiniGameManager.SetCardCompetitionDetails(words[1].ToLower(),words[2].ToLower());
                break;
            case "setbonushint":
                // Adds one bonus card and clamps the total to 0 to 3, so a fourth call leaves it
                // at 3. The game is saved each time.
                myGameManager.mySaveManager.bonusCards = Mathf.Clamp(myGameManager.mySaveManager.bonusCards + 1, 0, 3);
                myGameManager.mySaveManager.SaveGameplay(false, false);
                break;
            case "savegameplay":
                myGameManager.mySaveManager.SaveGameplay(false, false);
                break;
            case "giftletters":
                // The three gift-letter commands need a running crypt script and show the main
                // bars first. They differ in the source word (the current guess or words[1]), the
                // screen position and the value 20 or 40 passed on.
                if (myGameManager.myCryptMaster.currentCryptScript != null)
                {
                    foreach (CharacterHUD c in myGameManager.allCharacterUI)
                    {
                        c.isBlockingMainBar = false;
                    }
                    myGameManager.myTextManager.SpawnCollectedLetters(myGameManager.myCryptMaster.currentItemGuess.ToLower(), false, Vector2.zero, 20f, false, true);
                }
                break;
            case "giftletterspecific":
                if (myGameManager.myCryptMaster.currentCryptScript != null)
                {
                    foreach (CharacterHUD c in myGameManager.allCharacterUI)
                    {
                        c.isBlockingMainBar = false;
                    }
                    myGameManager.myTextManager.SpawnCollectedLetters(words[1], false, Vector2.zero, 40f, false, true);
                }
                break;
            case "giftletterspecifictop":
                if (myGameManager.myCryptMaster.currentCryptScript != null)
                {
                    foreach (CharacterHUD c in myGameManager.allCharacterUI)
                    {
                        c.isBlockingMainBar = false;
                    }
                    myGameManager.myTextManager.SpawnCollectedLetters(words[1], false, new Vector2(0f, 750f), 40f, false, true);
                }
                break;
            case "holdsubtitle":
                // A very large extra timer keeps the current subtitle on screen.
                myGameManager.mySubtitleManager.additionalTimer = 9999f;
                break;
            case "lootletters":
                myGameManager.myTextManager.StartHover(words[1].ToLower());
                break;
            case "blocktopbar":
                myGameManager.myTextManager.blockTopContainer = true;
                break;
            case "unblocktopbar":
                myGameManager.myTextManager.blockTopContainer = false;
                break;
            case "block1234":
                myGameManager.canShow1234 = myGameManager.BoolTryParse(words[1], "block1234");
                break;
            case "marcopolo":
                myGameManager.myMiniGameManager.CheckMarcoPolo();
                break;
            case "allowforcewarp":
                myGameManager.myOverworld.allowForceWarp = true;
                break;
            case "shakerig":
                myGameManager.myCryptMaster.ShakeRig(myGameManager.FloatTryParse(words[1], "shakerig"));
                break;
            case "hidebuyorb":
                myGameManager.myTextManager.miniManaContainer.gameObject.SetActive(false);
                break;
            case "enabletextinput":
                // Matched so that it never reaches the default branch's warning. It does nothing.
                break;
            default:
                // Unknown verbs are logged with the full event text and, if one is running, the
                // crypt script's name.
                string nameScript = "";
                if (myGameManager.myCryptMaster.currentCryptScript)
                {
                    nameScript = myGameManager.myCryptMaster.currentCryptScript.name;
                }
                print("CANNOT FIND EVENT: " + eventName + " in script:" + nameScript);
                break;

        }
    }

    /// <summary>
    /// Waits the given number of seconds, then pushes the party back.
    /// </summary>
    private IEnumerator DelayedPushBack(float _delayTime)
    {
        yield return new WaitForSeconds(_delayTime);
        myGameManager.PushBackward();
    }

    /// <summary>
    /// After 0.2 seconds, movement is blocked. After another 0.1 seconds, the load flags are set
    /// and the map is loaded. The x, y and direction values are packed into one Vector3 for
    /// mapLoadPosition.
    /// </summary>
    private IEnumerator DelayedReload(bool _isSpecificLoad, string _mapName, float _mapX, float _mapY, float _mapDir)
    {
        yield return new WaitForSeconds(0.2f);
        myGameManager.blockMovement = true;
        yield return new WaitForSeconds(0.1f);
        if (_isSpecificLoad)
        {
            myGameManager.mapLoadPosition = new Vector3(_mapX, _mapY, _mapDir);
            myGameManager.loadingMapAtPosition = true;
            myGameManager.forceLoadOnStartZone = false;
        }
        else
        {
            myGameManager.forceLoadOnStartZone = true;
            myGameManager.loadingMapAtPosition = false;
        }
        myGameManager.LoadSpecificMap(_mapName, true, 12f, false, false);
    }

    /// <summary>
    /// Runs from the delayed Invoke in tutorialeffects. It shows the character bars again and turns
    /// on tutorial effects.
    /// </summary>
    private void TutorialEffects()
    {
        myGameManager.hideCharacterBars = false;
        myGameManager.tutorialEffects = true;
    }

    /// <summary>
    /// Plays an emote clip for one character. Nothing plays while blockMainBars is set, or when the
    /// character is unknown or dead.
    /// </summary>
    public void PlayEmote(string _emoteChar, float _delay, string _emoteContext)
    {
        if (!myGameManager.blockMainBars)
        {
            bool canEmote = true;
            CharacterHUD charToEmote = null;
            AudioClip emoteClip = null;
            _emoteChar = _emoteChar.ToLower();
            _emoteContext = _emoteContext.ToLower();
            // Fixed names map to indices 0 to 3. "any" picks an index at random (the int Range
            // leaves out its upper bound) and does not pick again when it lands on a dead
            // character.
            switch (_emoteChar)
            {
                case "joro":
                    charToEmote = myGameManager.allCharacterUI[0];
                    break;
                case "syn":
                    charToEmote = myGameManager.allCharacterUI[1];
                    break;
                case "maz":
                    charToEmote = myGameManager.allCharacterUI[2];
                    break;
                case "nix":
                    charToEmote = myGameManager.allCharacterUI[3];
                    break;
                case "any":
                    charToEmote = myGameManager.allCharacterUI[UnityEngine.Random.Range(0, myGameManager.allCharacterUI.Count)];
                    break;
            }
            if (charToEmote && charToEmote.isDead)
            {
                canEmote = false;
            }
            if (!charToEmote)
            {
                canEmote = false;
            }

            if (canEmote)
            {
                // Known contexts use the character's own pool. Any other context is used as a pool
                // name itself, so "emote/maz/0/somePool" plays from that pool.
                switch (_emoteContext)
                {
                    case "laugh":
                        emoteClip = myGameManager.myAudioManager.ReturnPoolAudio(charToEmote.laughPool);
                        break;
                    case "idle":
                        emoteClip = myGameManager.myAudioManager.ReturnPoolAudio(charToEmote.idlePool);
                        break;
                    case "converse":
                        emoteClip = myGameManager.myAudioManager.ReturnPoolAudio(charToEmote.conversePool);
                        break;
                    case "gasp":
                        emoteClip = myGameManager.myAudioManager.ReturnPoolAudio(charToEmote.gaspPool);
                        break;
                    case "disgust":
                        emoteClip = myGameManager.myAudioManager.ReturnPoolAudio(charToEmote.disgustPool);
                        break;
                    case "name":
                        emoteClip = myGameManager.myAudioManager.ReturnPoolAudio(charToEmote.namePool);
                        break;
                    default:
                        emoteClip = myGameManager.myAudioManager.ReturnPoolAudio(_emoteContext);
                        break;
                }
                if (emoteClip && charToEmote)
                {
                    charToEmote.Emote(emoteClip, _delay);
                }
            }
        }
    }
    /// <summary>
    /// Plays a clip from the chicken-disgust pool when the crypt master is not running. After the
    /// clip's length plus one second, a follow-up comment may play.
    /// </summary>
    IEnumerator ChickenEffect()
    {
        if (!myGameManager.myCryptMaster.isCryptmasterRunningOrAttemptingToRun())
        {
            AudioClip ac = myGameManager.myAudioManager.ReturnPoolAudio("chickenDisgustPool");
            if (ac)
            {
                print("playing chicken effect");
                myGameManager.myAudioManager.PlayVOClip(ac);
                yield return new WaitForSeconds(ac.length + 1f);
                // Checked again after the wait, because a crypt script may have started in the
                // meantime. The follow-up plays only when the language is "ENG".
                if (!myGameManager.myCryptMaster.isCryptmasterRunningOrAttemptingToRun() && myGameManager.mySaveManager.language == "ENG")
                {
                    // Range(0,100) gives 0 to 99, so values below 40 give a 40 percent chance of
                    // the follow-up line.
                    if (UnityEngine.Random.Range(0, 100) < 40)
                    {
                        AudioClip ac02 = myGameManager.myAudioManager.ReturnPoolAudio("chickenDisgustCommentPool");
                        if (ac02) {
                            myGameManager.myAudioManager.PlayVOClip(ac02);
                        }
                    }
                }
            }
        }
    }
}
