/*
 * Applies the player's options to the menu, renderer, audio and screen, and maintains three kinds
 * of flags: inspector-defined SaveFlags, script flags that can only be edited while the
 * Cryptmaster runs, and external SmplFlags mirrored to a text file for each save slot. SetOptions
 * writes each value twice: once to a SaveManager field or game system, and once as the matching
 * GameOption's selected index. It then walks every options list so the slider nodes match those
 * indices. All edits to external flags funnel into ModifyExternalFlags, which creates missing
 * entries and rewrites the file. Process runs the first-boot load sequence, and the remaining
 * helpers translate words, find audio clips, track food per map and fill the swear jar.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using TMPro;
using UnityEngine.UI;
using System.IO;
using UnityEngine.EventSystems;
using UnityEngine.Networking;
using System.Linq;
using System;

using static MenuManager;
using static CombatManager;

using Rewired;
using Whisper;

using UnityEngine.UIElements;

using JetBrains.Annotations;

public partial class SaveManager : MonoBehaviour
{

    /// <summary>
    /// Toggle options store index 0 for on and 1 for off. Slider options find their index by
    /// matching the value's text against the slider's option strings. The final loop over
    /// allOptionsLists must run last, because it reads every index set above.
    /// </summary>
    public void SetOptions(int _quality, int _drawDistance, bool _fullscreen, bool _subtitles, float _speechVolume, float _ambientVolume, float _musicVolume, string _language, bool _hints
        , int _cards, int _colorProfile, float _moveSpeed, int _xRes, int _yRes, bool _canvas, int _resolution, bool _autoSpeechWorld, bool _autoSpeechCombat, bool _autoSpeechTalk, float _joypadSensitivity, bool _enterToCollect, bool _predictive
        , bool _twitch, string _twitchOAuth, string _twitchRoom, float _twitchSpeed, bool _twitchSameVote, bool _tutorial, bool _enableBlurEffects, bool _pointer, bool _skipDialog, bool _speechButton, bool _speechOn, bool _tutorialControls, bool _useMiniMap, float _miniMapFade, bool _turnbased, bool _skullHints, int _FOV, bool _instantSnap, bool _headBob,
        bool _mapRotation, bool _screenshake, int _fingers, bool _enableFoodSounds, int _speechAuto) {
        myGameManager.myMenuManager.sliderOptionID = 0;

        // Every option is fetched once here by its bracketed key. The rest of the method only
        // assigns currentlySelectedOption on these references.
        GameOption resGameOption = myGameManager.myMenuManager.ReturnGameOption("[RESOLUTION]");
        GameOption qualGameOption = myGameManager.myMenuManager.ReturnGameOption("[QUALITY]");
        GameOption drawGameOption = myGameManager.myMenuManager.ReturnGameOption("[DRAWDISTANCE]");
        GameOption blurGameOption = myGameManager.myMenuManager.ReturnGameOption("[BLUR]");
        GameOption soundGameOption = myGameManager.myMenuManager.ReturnGameOption("[MISCSOUNDS]");
        GameOption fullGameOption = myGameManager.myMenuManager.ReturnGameOption("[FULLSCREEN]");
        GameOption turnGameOption = myGameManager.myMenuManager.ReturnGameOption("[TURNBASED]");
        GameOption subGameOption = myGameManager.myMenuManager.ReturnGameOption("[SUBTITLES]");
        GameOption mapGameOption = myGameManager.myMenuManager.ReturnGameOption("[MINIMAP]");
        GameOption speechGameOption = myGameManager.myMenuManager.ReturnGameOption("[SPEECHVOLUME]");
        GameOption ambientGameOption = myGameManager.myMenuManager.ReturnGameOption("[AMBIENTVOLUME]");
        GameOption orchestralGameOption = myGameManager.myMenuManager.ReturnGameOption("[MUSICVOLUME]");
        GameOption mapFadeGameOption = myGameManager.myMenuManager.ReturnGameOption("[MINIMAPFADE]");
        GameOption langGameOption = myGameManager.myMenuManager.ReturnGameOption("[LANGUAGE]");
        GameOption hintGameOption = myGameManager.myMenuManager.ReturnGameOption("[HINTS]");
        GameOption skullGameOption = myGameManager.myMenuManager.ReturnGameOption("[SKULLHINTS]");
        GameOption skipDialogGameOption = myGameManager.myMenuManager.ReturnGameOption("[SKIPDIALOG]");
        GameOption cardGameOption = myGameManager.myMenuManager.ReturnGameOption("[CARDS]");
        GameOption fingerGameOption = myGameManager.myMenuManager.ReturnGameOption("[FINGERS]");
        GameOption colorGameOption = myGameManager.myMenuManager.ReturnGameOption("[COLOR]");
        GameOption speechOnOption = myGameManager.myMenuManager.ReturnGameOption("[SPEECHON]");
        GameOption joypadGameOption = myGameManager.myMenuManager.ReturnGameOption("[JOYSENSITIVITY]");
        GameOption collectGameOption = myGameManager.myMenuManager.ReturnGameOption("[ENTERTOCOLLECT]");
        GameOption moveGameOption = myGameManager.myMenuManager.ReturnGameOption("[MOVESPEED]");
        GameOption speechAutoOption = myGameManager.myMenuManager.ReturnGameOption("[SPEECHAUTO]");
        GameOption tutorialOption = myGameManager.myMenuManager.ReturnGameOption("[TUTORIAL]");
        GameOption tutorialControlOption = myGameManager.myMenuManager.ReturnGameOption("[TUTORIALCONTROL]");
        GameOption fovOption = myGameManager.myMenuManager.ReturnGameOption("[FOV]");
        GameOption headBobOption = myGameManager.myMenuManager.ReturnGameOption("[HEADBOB]");
        GameOption mapRotationOption = myGameManager.myMenuManager.ReturnGameOption("[MAPROTATION]");
        GameOption screenShakePotion = myGameManager.myMenuManager.ReturnGameOption("[SCREENSHAKE]");
        GameOption instantSnapOption = myGameManager.myMenuManager.ReturnGameOption("[INSTANTSNAP]");

        bool forceCanvasOffTwitch = false;


        // The level is clamped to 0–4 and steps by 6 per level. For example, level 3 gives
        // FOVLevelActual 18, and any input of 4 or more gives 24.
        FOVLevel = Mathf.Clamp(_FOV, 0, 4);
        fovOption.currentlySelectedOption = _FOV;
        if (FOVLevel <= 0)
        { FOVLevelActual = 0.0f; }
        if (FOVLevel == 1)
        { FOVLevelActual = 6.0f; }
        if (FOVLevel == 2)
        { FOVLevelActual = 12.0f; }
        if (FOVLevel == 3)
        { FOVLevelActual = 18.0f; }
        if (FOVLevel >= 4)
        { FOVLevelActual = 24.0f; }

        //snap options
        if (_instantSnap)
        {
            // With snap on, the rotate speed is set to 9999999 instead of 1.0. instantSnapRotate
            // below records the same choice as a bool.
            instantRotateSpeed = 9999999.0f;
        }
        else
        {
            instantRotateSpeed = 1.0f;
        }

        //headbob options
        if (_headBob)
        { headBobOption.currentlySelectedOption = 0; }
        else
        { headBobOption.currentlySelectedOption = 1; }
        headBob = _headBob;

        if (_mapRotation)
        { mapRotationOption.currentlySelectedOption = 0; }
        else
        { mapRotationOption.currentlySelectedOption = 1; }
        mapRotation = _mapRotation;

        if (_screenshake)
        { screenShakePotion.currentlySelectedOption = 0; }
        else
        { screenShakePotion.currentlySelectedOption = 1; }
        screenShake = _screenshake;

        if (_instantSnap)
        { instantSnapOption.currentlySelectedOption = 0; }
        else
        { instantSnapOption.currentlySelectedOption = 1; }
        instantSnapRotate = _instantSnap;




        // Quality 0 disables the Beautify effect and the virtual keyboard highlighter, and sets
        // the UI pass to contrast 1.15 and brightness 0.95. Every other level enables both, with
        // contrast and brightness back at 1.0.
        if (_quality == 0 || forceCanvasOffTwitch)
        {
            myGameManager.myBeautify.enabled = false;
            myGameManager.myVirtualKeyboard.myHighlighter.enabled = false;
            myGameManager.myBeautifyUI.contrast = 1.15f;
            myGameManager.myBeautifyUI.brightness = 0.95f;
            if (forceCanvasOffTwitch)
            {
                myGameManager.myBeautifyUI.antialiasStrength = 2.5f;
            }
            else
            {
                myGameManager.myBeautifyUI.antialiasStrength = 0.0f;
            }
        }
        else
        {
            myGameManager.myBeautify.enabled = true;
            myGameManager.myVirtualKeyboard.myHighlighter.enabled = true;
            myGameManager.myBeautifyUI.contrast = 1.0f;
            myGameManager.myBeautifyUI.brightness = 1.0f;
            myGameManager.myBeautifyUI.antialiasStrength = 0.0f;
        }


        if (forceCanvasOffTwitch)
        {
            _quality = 0;
            quality = 0;
            _drawDistance = 0;
            drawDistance = 0;

            myGameManager.heightFogController.enabled = false;
            myGameManager.heightFogObj.gameObject.SetActive(false);
            myGameManager.waterDepthRend.enabled = false;
        }

        // The index is passed straight to QualitySettings, so it must be a valid quality level for
        // the project. The true argument makes Unity apply expensive changes such as anti-aliasing
        // at once.
        QualitySettings.SetQualityLevel(_quality, true);
        qualGameOption.currentlySelectedOption = _quality;

        //draw distance
        if (hideCanvas && myGameManager.myTestBot.releaseMode == false) //hide canvas overall
        {
            // This runs only when hideCanvas is set and the test bot is not in release mode. It
            // hides the main canvas, mana container, collectable animator and hourglass, and
            // widens input text spacing to 2.0.
            myGameManager.myTestBot.hideCanvases = true;
            myGameManager.canvasRect.GetComponent<Canvas>().enabled = false;
            myGameManager.myManaContainer.gameObject.SetActive(false);
            myGameManager.myMenuManager.collectableAnimator.gameObject.SetActive(false);
            myGameManager.myCombatManager.hourglass.gameObject.SetActive(false);
            myGameManager.myTextManager.inputTextSpaceMulti = 2.0f;
            myGameManager.myTextManager.inputTextScaleMulti = 1.0f;
            myGameManager.myTextManager.inputTextSpacerOffsetY = -0.02f;
        }

        // The table reads the stored drawDistance field, not the argument. Values 0, 1 and 2 give
        // 150, 200 and 300; any other value leaves myGameManager.drawDistance as it was.
        if (drawDistance == 0)
        { myGameManager.drawDistance = 150; }
        if (drawDistance == 1)
        { myGameManager.drawDistance = 200; }
        if (drawDistance == 2)
        { myGameManager.drawDistance = 300; }

        // Both fogs end inside the draw distance. At 200, Unity fog ends at 140 and the height fog
        // at 150.
        RenderSettings.fogEndDistance = myGameManager.drawDistance - 60.0f;
        myGameManager.heightFogController.fogDistanceEnd = myGameManager.drawDistance - 50.0f;

        drawGameOption.currentlySelectedOption = _drawDistance;

        // Skybox fog fill rises with draw distance: 0.0 for level 0 or anything unknown, 0.6 for
        // level 1, and 1.0 for level 2.
        if (drawDistance == 2)
        { myGameManager.heightFogController.skyboxFogFill = 1.0f; }
        else if (drawDistance == 1)
        { myGameManager.heightFogController.skyboxFogFill = 0.6f; }
        else
        { myGameManager.heightFogController.skyboxFogFill = 0.0f; }

        if (_enableBlurEffects)
        { blurGameOption.currentlySelectedOption = 0; }
        else
        { blurGameOption.currentlySelectedOption = 1; }
        enableBlurEffects = _enableBlurEffects;


        if (_enableFoodSounds)
        { soundGameOption.currentlySelectedOption = 0; }
        else
        { soundGameOption.currentlySelectedOption = 1; }
        enableFoodSounds = _enableFoodSounds;



        // Screen.fullScreen is assigned only when it differs from the requested mode. Reapplying
        // the same options therefore leaves the window mode untouched.
        if (_fullscreen)
        { if (Screen.fullScreen == false) { Screen.fullScreen = true; } } else { if (Screen.fullScreen) { Screen.fullScreen = false; } }
        if (_fullscreen)
        { fullGameOption.currentlySelectedOption = 0; }
        else
        { fullGameOption.currentlySelectedOption = 1; }


        if (_turnbased)
        { turnGameOption.currentlySelectedOption = 0; }
        else
        { turnGameOption.currentlySelectedOption = 1; }
        turnBased = _turnbased;
        // Every HUD in allCharacterUI gets one SwapTurnBased call per SetOptions call, whether or
        // not turnBased actually changed.
        foreach (CharacterHUD cHUD in myGameManager.allCharacterUI)
        {
            cHUD.SwapTurnBased();
        }

        // SetResolution also stores the index in resolution and the chosen size in xRes and yRes.
        SetResolution(_resolution, _fullscreen);
        resolution = _resolution;
        resGameOption.currentlySelectedOption = _resolution;


        enableBlurEffects = _enableBlurEffects;
        // The fisheye and radial effects are both switched by the single blur setting.
        myGameManager.myFisheye.enabled = enableBlurEffects;
        myGameManager.myRadial.enabled = enableBlurEffects;





        if (_subtitles)
        { subGameOption.currentlySelectedOption = 0; }
        else
        { subGameOption.currentlySelectedOption = 1; }

        // Subtitles are forced on outside release mode when the test bot's enforceSubtitles is
        // set, even if the player turned them off. The option index still shows the player's own
        // choice.
        if (_subtitles || (myGameManager.myTestBot.enforceSubtitles && myGameManager.myTestBot.releaseMode == false))
        { myGameManager.mySubtitleManager.isActive = true; }
        else
        { myGameManager.mySubtitleManager.isActive = false; }

        // Each option string is lowercased and compared with the value's ToString(), so a speech
        // volume of 50 selects the option "50". With no match the old index stays; with repeated
        // strings the last match wins, because the loop never breaks.
        int slideCount = 0;
        foreach (string s in speechGameOption.mySlider.allSliderOptions)
        {
            if (s.ToLower() == _speechVolume.ToString().ToLower())
            {
                speechGameOption.currentlySelectedOption = slideCount;
            }
            slideCount += 1;
        }
        // The speech volume is stored as a fraction of 100, so 50 becomes 0.5.
        myGameManager.myAudioManager.speechVolume = _speechVolume / 100.0f;


        int slideCount2 = 0;
        foreach (string s in ambientGameOption.mySlider.allSliderOptions)
        {
            if (s.ToLower() == _ambientVolume.ToString().ToLower())
            {
                ambientGameOption.currentlySelectedOption = slideCount2;
            }
            slideCount2 += 1;
        }
        myGameManager.myAudioManager.myAmbientVolume = _ambientVolume / 100.0f;

        int slideCount3 = 0;
        foreach (string s in orchestralGameOption.mySlider.allSliderOptions)
        {
            if (s.ToLower() == _musicVolume.ToString().ToLower())
            {
                orchestralGameOption.currentlySelectedOption = slideCount3;
            }
            slideCount3 += 1;
        }
        // Music uses a different divisor from speech and ambient: 75 becomes 0.5 here, while
        // ambient 75 would become 0.75.
        myGameManager.myAudioManager.myOrchestralBaseVolume = _musicVolume / 150.0f; //DIVIDE by 150


        int slideCount4 = 0;
        foreach (string s in mapFadeGameOption.mySlider.allSliderOptions)
        {
            if (s.ToLower() == _miniMapFade.ToString().ToLower())
            {
                mapFadeGameOption.currentlySelectedOption = slideCount4;
            }
            slideCount4 += 1;
        }
        minimapFade = _miniMapFade;



        // The language code is lowercased before the check, so "ENG" selects 0 and "SPA" selects
        // 1. Any other code leaves the language index unchanged.
        if (_language.ToLower() == "eng")
        { langGameOption.currentlySelectedOption = 0; }
        if (_language.ToLower() == "spa")
        { langGameOption.currentlySelectedOption = 1; }


        if (_hints)
        { hintGameOption.currentlySelectedOption = 0; }
        else
        { hintGameOption.currentlySelectedOption = 1; }
        hints = _hints;


        if (_skullHints)
        { skullGameOption.currentlySelectedOption = 0; }
        else
        { skullGameOption.currentlySelectedOption = 1; }
        skullHints = _skullHints;

        if (_useMiniMap)
        { mapGameOption.currentlySelectedOption = 0; }
        else
        { mapGameOption.currentlySelectedOption = 1; }
        useMiniMap = _useMiniMap;
        // Turning the minimap on clears minimapToggle. Turning it off leaves minimapToggle as it
        // was.
        if (_useMiniMap)
        { minimapToggle = false; }



        if (_skipDialog)
        { skipDialogGameOption.currentlySelectedOption = 0; }
        else
        { skipDialogGameOption.currentlySelectedOption = 1; }
        skipDialog = _skipDialog;

        if (_tutorial)
        { tutorialOption.currentlySelectedOption = 0; }
        else
        { tutorialOption.currentlySelectedOption = 1; }
        tutorialOn = _tutorial;

        if (_tutorialControls)
        { tutorialControlOption.currentlySelectedOption = 0; }
        else
        { tutorialControlOption.currentlySelectedOption = 1; }
        tutorialControlOn = _tutorialControls;


        int slideCount5 = 0;
        foreach (string s in cardGameOption.mySlider.allSliderOptions)
        {
            if (s.ToLower() == _cards.ToString().ToLower())
            {
                cardGameOption.currentlySelectedOption = slideCount5;
            }
            slideCount5 += 1;
        }
        cards = _cards;


        // The finger count follows the same slider matching as the volumes, with the last match
        // winning.
        int slideCount7 = 0; foreach (string s in fingerGameOption.mySlider.allSliderOptions)
        {
            if (s.ToLower() == _fingers.ToString().ToLower())
            {
                fingerGameOption.currentlySelectedOption = slideCount7;
            }
            slideCount7 += 1;
        }
        fingerCount = _fingers;

        // This is the only slider loop that breaks, so here the first matching option string wins.
        int slideCount6 = 0;
        foreach (string s in colorGameOption.mySlider.allSliderOptions)
        {
            if (s.ToLower() == _colorProfile.ToString().ToLower())
            {
                colorGameOption.currentlySelectedOption = slideCount6;
                break;
            }
            slideCount6 += 1;
        }

        // Backdrop and macro map are refreshed only when a current backdrop or level file exists,
        // so they pick up the new settings.
        if (myGameManager.myWorldManager.myCurrentBackdrop) { myGameManager.myWorldManager.UpdateBackdrop(myGameManager.myWorldManager.myCurrentBackdrop); }
        if (myGameManager.currentLevelFile) { myGameManager.myWorldManager.SetMacroMap(myGameManager.currentLevelFile.levelName); }

        if (_speechOn)
        { speechOnOption.currentlySelectedOption = 0; }
        else
        { speechOnOption.currentlySelectedOption = 1; }
        doesUseSpeech = _speechOn;
        speechAutoOption.currentlySelectedOption = _speechAuto;
        speechAutoMode = _speechAuto;

        // This runs after useMiniMap, minimapToggle and minimapFade are all stored, so the refresh
        // sees the new values.
        myGameManager.myMenuManager.UpdateMiniMap();

        enterToCollect = _enterToCollect;

        if (_enterToCollect)
        { collectGameOption.currentlySelectedOption = 0; }
        else
        { collectGameOption.currentlySelectedOption = 1; }

        int slideCount8 = 0;
        foreach (string s in joypadGameOption.mySlider.allSliderOptions)
        {
            if (s.ToLower() == _joypadSensitivity.ToString().ToLower())
            {
                joypadGameOption.currentlySelectedOption = slideCount8;
            }
            slideCount8 += 1;
        }

        int slideCount9 = 0;
        foreach (string s in moveGameOption.mySlider.allSliderOptions)
        {
            if (s.ToLower() == _moveSpeed.ToString().ToLower())
            {
                moveGameOption.currentlySelectedOption = slideCount9;
            }
            slideCount9 += 1;
        }
        // Rotation speed is the move-speed slider value divided by 10, so 25 gives 2.5.
        rotationalSpeed = _moveSpeed / 10.0f;



        //VR STUFF GOES HERE
        myGameManager.ResetVRCameras();


        // For each slider, node i is marked selected only when i equals the option's
        // currentlySelectedOption. Exactly one node lights when the index is in range, and none
        // when it is out of range.
        foreach (MenuManager.OptionsList oList in myGameManager.myMenuManager.allOptionsLists)
        {
            foreach (GameOption gOption in oList.allMenuOptions)
            {
                int sliceTarg = 0;
                if (gOption.mySlider)
                {
                    foreach (OptionsSlider.optionsNode opNode in gOption.mySlider.allOptionsNodes)
                    {
                        if (sliceTarg == gOption.currentlySelectedOption)
                        {
                            opNode.isSelected = true;
                        }
                        else
                        {
                            opNode.isSelected = false;
                        }
                        sliceTarg += 1;
                    }
                }
            }
        }


        if (myGameManager)
        {
            // Smaller resolution indices get a larger text-scale bonus: index 0 adds 5, index 1
            // adds 2, and 2 or higher adds 0.
            if (resolution == 0)
            { myGameManager.myMenuManager.lowResTextScaleAdder = 5; }
            if (resolution == 1)
            { myGameManager.myMenuManager.lowResTextScaleAdder = 2; }
            if (resolution > 1)
            { myGameManager.myMenuManager.lowResTextScaleAdder = 0; }
        }
    }

    /// <summary>
    /// Maps a resolution index to a size. Indices 0–4 are 16:9 sizes from 1280x720 to 3840x2160,
    /// and 5–10 are wider sizes up to 7680x2160. Any other index falls back to the initial
    /// 1280x720. Returns the applied size as [x, y].
    /// </summary>
    private List<int> SetResolution(int _targRes, bool _fullscreen)
    {

        int xRes = 1280;
        int yRes = 720;
        if (_targRes == 0)
        {
            xRes = 1280;
            yRes = 720;
        }
        if (_targRes == 1)
        {
            xRes = 1600;
            yRes = 900;
        }
        if (_targRes == 2)
        {
            xRes = 1920;
            yRes = 1080;
        }
        if (_targRes == 3)
        {
            xRes = 2560;
            yRes = 1440;
        }
        if (_targRes == 4)
        {
            xRes = 3840;
            yRes = 2160;
        }
        //ultrawides
        if (_targRes == 5)
        {
            xRes = 2560;
            yRes = 1080;
        }
        if (_targRes == 6)
        {
            xRes = 3440;
            yRes = 1440;
        }
        if (_targRes == 7)
        {
            xRes = 3840;
            yRes = 1600;
        }
        if (_targRes == 8)
        {
            xRes = 5120;
            yRes = 1440;
        }
        if (_targRes == 9)
        {
            xRes = 5120;
            yRes = 2160;
        }
        if (_targRes == 10)
        {
            xRes = 7680;
            yRes = 2160;
        }

        print("Attempting to set resolution: " + xRes + "x" + yRes + " ");

        // The chosen size and index are stored on the manager before Unity is asked to apply them.
        this.xRes = xRes;
        this.yRes = yRes;
        this.resolution = _targRes;
        Screen.SetResolution(xRes, yRes, _fullscreen);
        print("resolution " + Screen.currentResolution);

        List<int> revertRes = new List<int>();
        revertRes.Add(xRes);
        revertRes.Add(yRes);

        return revertRes;
    }

    /// <summary>
    /// Links each spell to the player speech clip named after it plus "_spell", compared without
    /// case. For example, a spell named "Fire" takes the clip "fire_spell". The first matching clip
    /// wins, and a spell with no clip keeps whatever clip it had.
    /// </summary>
    private void ReloadSpellData()
    {
        //load in spell audio
        foreach (SpellManager.SpellStats sStat in myGameManager.mySpellManager.allSpells)
        {
            foreach (AudioClip aClip in allPlayerSpeachAudio)
            {
                if (aClip.name.ToLower() == sStat.spellName.ToLower() + "_spell")
                {
                    sStat.spellNameClip = aClip;
                    break;
                }
            }
        }
    }

    /// <summary>
    /// Rebuilds each HUD's spell list from the lookup with the same ID. Release mode uses
    /// allSpells; otherwise allEditorSpells is used. Setup runs after the refill. If two lookups
    /// share an ID, the later one replaces the earlier, because each match clears the list first.
    /// </summary>
    public void ReloadCharacters()
    {
        //reload character skills
        foreach (CharacterHUD c in myGameManager.allCharacterUI)
        {
            foreach (SpellManager.CHUDSpellLookup cLook in myGameManager.mySpellManager.allCharacterSpells)
            {
                if (cLook.ID == c.myID)
                {
                    c.allSpells.Clear();

                    List<string> theGrab = cLook.allSpells;
                    if (!myGameManager.myTestBot.releaseMode)
                    {
                        theGrab = cLook.allEditorSpells;
                    }

                    foreach (string s in theGrab)
                    {
                        c.allSpells.Add(s);
                    }
                    c.Setup();
                }
            }
        }
    }
    /// <summary>
    /// Reads the slot's flag file, one flag per line. A line splits on '/' into name, bool, value
    /// and string. The trailing slash written by SaveExternalFlags makes a fifth, empty part.
    /// </summary>
    public void LoadExternalFlags()
    {
        string folderPath = Application.persistentDataPath + "/SaveFlags" + currSaveFileID.ToString() + ".txt";
        if (File.Exists(folderPath))
        {

            using (var reader = File.OpenText(folderPath))
            {
                string fileText;
                while ((fileText = reader.ReadLine()) != null)
                {
                    if (fileText != "")
                    {
                        char[] delimiterChars = { '/' };
                        char[] delimiterCharsBack = { '-' };

                        string[] words = fileText.ToString().Split(delimiterChars);
                        SmplFlag sFlg = new SmplFlag();
                        // For example, "gate/True/2/open/" splits into five parts and is kept. A
                        // line whose name or string contains '/' yields a different count and is
                        // skipped silently.
                        if (words.Length == 5)
                        {
                            sFlg.storedName = words[0];
                            sFlg.storedBool = myGameManager.BoolTryParse(words[1], "LoadExternalFlags01");
                            sFlg.storedVal = myGameManager.FloatTryParse(words[2], "LoadExternalFlags02");
                            sFlg.storedString = words[3];

                            string[] wordsBack = sFlg.storedName.ToString().Split(delimiterCharsBack);
                            // A name made of four '-'-separated parts that starts with "enemy" has
                            // its stored value reset to 0 on load.
                            if (wordsBack.Length == 4)
                            {
                                if (wordsBack[0] == "enemy")
                                {
                                    sFlg.storedVal = 0;
                                }
                            }
                            // Flags are appended as they are read. The list is not cleared or
                            // checked for duplicates here.
                            allExternalFlags.Add(sFlg);
                        }
                    }
                }
                reader.Close();
            }
        }
        else
        {
            // With no file, only a message is printed and allExternalFlags keeps its current
            // contents.
            print("ERROR: CANNOT FIND " + folderPath);
        }
    }
    /// <summary>
    /// Overwrites the slot's flag file with the whole in-memory list, writing
    /// name/bool/value/string/ per line. Bools are written as True or False. Nothing is written
    /// unless the file already exists.
    /// </summary>
    public void SaveExternalFlags(bool saveAsync = false)
    {
        string folderPath = Application.persistentDataPath + "/SaveFlags" + currSaveFileID.ToString() + ".txt";
        if (File.Exists(folderPath))
        {
            using (var loader = File.CreateText(folderPath))
            {
                foreach (SmplFlag sFlg in allExternalFlags)
                {
                    loader.WriteLine(sFlg.storedName + "/" + sFlg.storedBool + "/" + sFlg.storedVal + "/" + sFlg.storedString + "/");
                }
                loader.Close();
            }
        }
        else
        {
            print("ERROR: CANNOT FIND " + folderPath);
        }
    }

    /// <summary>
    /// Restores every flag marked doesResetOnMenu: the values are emptied, trigger state is
    /// cleared, and isActive is set back to isActiveOnReset. WarpReset does the same work for flags
    /// marked resetsOnWarp.
    /// </summary>
    public void ResetAll()
    {
        foreach (SaveFlag s in allFlags)
        {
            if (s.doesResetOnMenu)
            {
                s.storedVal = 0;
                s.storedBool = false;
                s.storedString = "";
                s.isActive = s.isActiveOnReset;
                s.isDelayTriggered = false;
                s.hasTriggered = false;
            }
        }
    }

    public void WarpReset()
    {
        foreach (SaveFlag s in allFlags)
        {
            if (s.resetsOnWarp)
            {
                s.storedVal = 0;
                s.storedBool = false;
                s.storedString = "";
                s.isActive = s.isActiveOnReset;
                s.isDelayTriggered = false;
                s.hasTriggered = false;
            }
        }
    }

    /// <summary>
    /// Stores the saved reveal line and its spell on the first HUD whose myID matches. No match
    /// changes nothing.
    /// </summary>
    private void AddRevealedChars(int _charID, string _currFilledLine, string _forSpell) //loading the revealed characters follow up
    {
        foreach (CharacterHUD c in myGameManager.allCharacterUI)
        {
            if (c.myID == _charID)
            {
                c.savedRevealString = _currFilledLine;
                c.savedRevealStringSpell = _forSpell;
                return;
            }
        }
    }

    /// <summary>
    /// Finds every character lookup that lists the cast name (compared without case) and marks the
    /// spell as discovered on that character. Release mode searches allSpells; otherwise
    /// allEditorSpells is searched.
    /// </summary>
    private void AddLoadedSkill(string _castingName, bool _doesFollowUp)
    {
        int cID = 0;
        string storedName = "";
        foreach (SpellManager.CHUDSpellLookup t in myGameManager.mySpellManager.allCharacterSpells)
        {
            List<string> theGrab = t.allSpells;
            if (!myGameManager.myTestBot.releaseMode)
            {
                theGrab = t.allEditorSpells;
            }

            foreach (string theName in theGrab)
            {
                if (theName.ToLower() == _castingName.ToLower())
                {


                    // The raw skill name goes into the predictive list lowercased and at most
                    // once. Names that IsSkillMemory reports as memory skills are left out.
                    string actualSpellName = myGameManager.mySpellManager.ReturnRawSkillName(theName.ToLower(), false);
                    if (!myGameManager.mySpellManager.IsSkillMemory(theName.ToLower()) && !allPredictiveSkills.Contains(actualSpellName.ToLower()))
                    {
                        allPredictiveSkills.Add(actualSpellName.ToLower());
                    }
                    // cID is the lookup's position in allCharacterSpells, used as an index into
                    // allCharacterUI. The two lists must therefore be in the same order. The break
                    // ends only the inner loop, so a name found in several lookups is applied to
                    // each of them.
                    myGameManager.allCharacterUI[cID].NewSpellDiscovered(actualSpellName, _doesFollowUp, true, storedName, false, false);
                    myGameManager.allCharacterUI[cID].hasNoMoreSkills = !_doesFollowUp;
                    break;
                }
            }
            cID += 1;
        }
    }
    /// <summary>
    /// Adds a save point and saves gameplay immediately, unless a point at the same level and x/y
    /// already exists and repeats are not allowed. lookDir and blockStartupScript are not part of
    /// the duplicate test.
    /// </summary>
    public void CreateSavePoint(string _levelname, int _xPos, int _yPos, int _lookDir, bool _blockStartupScript, bool _allowsRepeatSaves)
    {
        SavePoint newSavePoint = new SavePoint();

        newSavePoint.levelName = _levelname;
        newSavePoint.xPos = _xPos;
        newSavePoint.yPos = _yPos;
        newSavePoint.lookDir = _lookDir;
        newSavePoint.blockStartupScript = _blockStartupScript;

        // The shortcut counter is set to the total minus 2 on every call, including calls that end
        // as duplicates.
        myGameManager.currMacroMapShorcuts = myGameManager.totalMacroMapShortcutAppearances - 2;

        //check for repeat
        bool hasRepeat = false;
        bool allowSpecial = _allowsRepeatSaves;
        if (!allowSpecial)
        {
            foreach (SavePoint sPoint in allSavePoints)
            {
                if (sPoint.xPos == newSavePoint.xPos && sPoint.yPos == newSavePoint.yPos && sPoint.levelName == newSavePoint.levelName)
                {
                    hasRepeat = true;
                    break;
                }
            }
        }

        if (hasRepeat == false)
        {
            allSavePoints.Add(newSavePoint);
            // The new point becomes the current one before SaveGameplay runs, so the save includes
            // it.
            currentSavePoint = allSavePoints[allSavePoints.Count - 1];
            hasSavePoint = true;

            myGameManager.saveGameText.color = new Color(1, 1, 1, 1);
            SaveGameplay(true, false);
            isFirstLoadSavePoint = false;
        }
    }
    /// <summary>
    /// Sets isActive and hasTriggered on the first flag whose name matches without case. An unknown
    /// name changes nothing, though the message is still printed.
    /// </summary>
    public void ActivateFlag(string _flagName, bool _isActive, bool _hasTriggered)
    {
        print("activating flag: " + _flagName);

        foreach (SaveFlag s in allFlags)
        {
            if (s.flagName.ToLower() == _flagName.ToLower())
            {
                s.isActive = _isActive;
                s.hasTriggered = _hasTriggered;
                break;
            }
        }
    }

    public void ClearScriptFlags()
    {
        allScriptFlags.Clear();
    }

    /// <summary>
    /// This wrapper and the ones below find a script flag by case-insensitive name, keep the fields
    /// they don't change, and pass the result to ModifyScriptFlags. An unknown name creates
    /// nothing, and nothing happens unless the Cryptmaster is running or attempting to run.
    /// </summary>
    public void ModifyScriptFlagsFloat(string _flagname, float _storedval)
    {
        if (myGameManager.myCryptMaster.isCryptmasterRunningOrAttemptingToRun())
        {
            foreach (SmplFlag saveFlag in allScriptFlags)
            {
                if (saveFlag.storedName.ToLower() == _flagname.ToLower())
                {
                    ModifyScriptFlags(saveFlag.storedName, _storedval, saveFlag.storedBool, saveFlag.storedString);
                    break;
                }
            }
        }
    }

    public void AddScriptFlagsFloat(string _flagname, float _storedval)
    {
        if (myGameManager.myCryptMaster.isCryptmasterRunningOrAttemptingToRun())
        {
            foreach (SmplFlag saveFlag in allScriptFlags)
            {
                if (saveFlag.storedName.ToLower() == _flagname.ToLower())
                {
                    // The amount is added to the current value. For example, a stored value of 2
                    // with _storedval 3 becomes 5.
                    ModifyScriptFlags(saveFlag.storedName, saveFlag.storedVal + _storedval, saveFlag.storedBool, saveFlag.storedString);
                    break;
                }
            }
        }
    }

    public void ModifyScriptFlagsBool(string _flagname, bool _storedbool)
    {
        if (myGameManager.myCryptMaster.isCryptmasterRunningOrAttemptingToRun())
        {
            foreach (SmplFlag saveFlag in allScriptFlags)
            {
                if (saveFlag.storedName.ToLower() == _flagname.ToLower())
                {
                    ModifyScriptFlags(saveFlag.storedName, saveFlag.storedVal, _storedbool, saveFlag.storedString);
                    break;
                }
            }
        }
    }

    public void ToggleScriptFlagsBool(string _flagname)
    {
        if (myGameManager.myCryptMaster.isCryptmasterRunningOrAttemptingToRun())
        {
            foreach (SmplFlag saveFlag in allScriptFlags)
            {
                if (saveFlag.storedName.ToLower() == _flagname.ToLower())
                {
                    ModifyScriptFlags(saveFlag.storedName, saveFlag.storedVal, !saveFlag.storedBool, saveFlag.storedString);
                    break;
                }
            }
        }
    }

    public void ModifyScriptFlagsString(string _flagname, string _storedstring)
    {
        if (myGameManager.myCryptMaster.isCryptmasterRunningOrAttemptingToRun())
        {
            foreach (SmplFlag saveFlag in allScriptFlags)
            {
                if (saveFlag.storedName.ToLower() == _flagname.ToLower())
                {
                    ModifyScriptFlags(saveFlag.storedName, saveFlag.storedVal, saveFlag.storedBool, _storedstring);
                    break;
                }
            }
        }
    }

    /// <summary>
    /// Overwrites the value, bool and string of the first flag whose name matches without case,
    /// under the same Cryptmaster running check.
    /// </summary>
    public void ModifyScriptFlags(string _flagname, float _storedval, bool _storedbool, string _storedstring)
    {
        if (myGameManager.myCryptMaster.isCryptmasterRunningOrAttemptingToRun())
        {
            foreach (SmplFlag saveFlag in allScriptFlags)
            {
                if (saveFlag.storedName.ToLower() == _flagname.ToLower())
                {
                    saveFlag.storedVal = _storedval;
                    saveFlag.storedBool = _storedbool;
                    saveFlag.storedString = _storedstring;
                    break;
                }
            }
        }
    }
    /// <summary>
    /// Creates a script flag only while isCryptMasterActivated is set; this is a different check
    /// from the one the Modify methods use. Empty names are ignored. The duplicate test compares
    /// names exactly and keeps the existing entry's values.
    /// </summary>
    public void AddScriptFlags(string _flagname, float _storedval, bool _storedbool, string _storedstring)
    {
        if (myGameManager.myCryptMaster.isCryptMasterActivated)
        {
            SmplFlag saveFlag = new SmplFlag();
            saveFlag.storedName = _flagname;
            saveFlag.storedVal = _storedval;
            saveFlag.storedBool = _storedbool;
            saveFlag.storedString = _storedstring;

            if (saveFlag.storedName != "")
            {
                bool hasDupe = false;
                foreach (SmplFlag sFlagSearch in allScriptFlags)
                {
                    if (saveFlag.storedName == sFlagSearch.storedName)
                    {
                        hasDupe = true;
                        break;
                    }
                }
                if (hasDupe == false)
                {
                    allScriptFlags.Add(saveFlag);
                }
            }
        }

    }

    /// <summary>
    /// Like the script-flag wrappers but with no Cryptmaster check. These act only on flags that
    /// already exist, and each one ends in ModifyExternalFlags, which rewrites the file.
    /// </summary>
    public void ModifyExternalFlagsFloat(string _flagname, float _storedval)
    {
        foreach (SmplFlag sFlg in allExternalFlags)
        {
            if (sFlg.storedName.ToLower() == _flagname.ToLower())
            {
                ModifyExternalFlags(sFlg.storedName, _storedval, sFlg.storedBool, sFlg.storedString);
                break;
            }
        }
    }

    public void AddExternalFlagsFloat(string _flagname, float _storedval)
    {
        foreach (SmplFlag sFlg in allExternalFlags)
        {
            if (sFlg.storedName.ToLower() == _flagname.ToLower())
            {
                ModifyExternalFlags(sFlg.storedName, sFlg.storedVal + _storedval, sFlg.storedBool, sFlg.storedString);
                break;
            }
        }
    }

    public void ModifyExternalFlagsBool(string _flagname, bool _storedbool)
    {
        foreach (SmplFlag sFlg in allExternalFlags)
        {
            if (sFlg.storedName.ToLower() == _flagname.ToLower())
            {
                ModifyExternalFlags(sFlg.storedName, sFlg.storedVal, _storedbool, sFlg.storedString);
                break;
            }
        }
    }

    public void ToggleExternalFlagsBool(string _flagname)
    {
        foreach (SmplFlag sFlg in allExternalFlags)
        {
            if (sFlg.storedName.ToLower() == _flagname.ToLower())
            {
                ModifyExternalFlags(sFlg.storedName, sFlg.storedVal, !sFlg.storedBool, sFlg.storedString);
                break;
            }
        }
    }

    public void ModifyExternalFlagsString(string _flagname, string _storedstring)
    {
        foreach (SmplFlag sFlg in allExternalFlags)
        {
            if (sFlg.storedName.ToLower() == _flagname.ToLower())
            {
                ModifyExternalFlags(sFlg.storedName, sFlg.storedVal, sFlg.storedBool, _storedstring);
                break;
            }
        }
    }
    /// <summary>
    /// Updates the first case-insensitive match, or appends a new flag when none exists. Either way
    /// the whole list is saved to disk on every call.
    /// </summary>
    public void ModifyExternalFlags(string _flagname, float _storedval, bool _storedbool, string _storedstring)
    {
        bool hasSpot = false;
        foreach (SmplFlag sFlg in allExternalFlags)
        {
            if (sFlg.storedName.ToLower() == _flagname.ToLower())
            {
                sFlg.storedVal = _storedval;
                sFlg.storedBool = _storedbool;
                sFlg.storedString = _storedstring;
                hasSpot = true;
                break;
            }
        }

        if (hasSpot == false)
        {
            SmplFlag sFlg = new SmplFlag();
            sFlg.storedName = _flagname;
            sFlg.storedVal = _storedval;
            sFlg.storedBool = _storedbool;
            sFlg.storedString = _storedstring;
            allExternalFlags.Add(sFlg);
        }

        SaveExternalFlags();
    }

    /// <summary>
    /// Removes only the first matching flag, and only in memory. The file changes on the next
    /// SaveExternalFlags.
    /// </summary>
    public void RevoveExternalFlag(string _flagname)
    {
        foreach (SmplFlag sFlg in allExternalFlags)
        {
            if (sFlg.storedName.ToLower() == _flagname.ToLower())
            {
                allExternalFlags.Remove(sFlg);
                break;
            }
        }
    }

    /// <summary>
    /// Adds a flag unless one with exactly the same name exists. With _doesOverwrite, the existing
    /// flag takes the new values. The file is saved even when a duplicate is left unchanged; empty
    /// names skip both the add and the save.
    /// </summary>
    public void AddExternalFlags(string _flagname, float _storedval, bool _storedbool, string _storedstring, bool _doesOverwrite = false)
    {
        SmplFlag sFlg = new SmplFlag();
        sFlg.storedName = _flagname;
        sFlg.storedVal = _storedval;
        sFlg.storedBool = _storedbool;
        sFlg.storedString = _storedstring;
        if (sFlg.storedName != "")
        {
            bool hasDupe = false;
            foreach (SmplFlag sFlag in allExternalFlags)
            {
                if (sFlg.storedName == sFlag.storedName)
                {
                    if (_doesOverwrite == true)
                    {
                        sFlag.storedName = _flagname;
                        sFlag.storedVal = _storedval;
                        sFlag.storedBool = _storedbool;
                        sFlag.storedString = _storedstring;
                    }
                    hasDupe = true;
                    break;
                }
            }
            if (hasDupe == false)
            {
                allExternalFlags.Add(sFlg);
            }
            SaveExternalFlags(true);
        }
    }

    /// <summary>
    /// True only when an item in the "potions" inventory scroll has exactly this detection name and
    /// the inventory reports that potion as filled.
    /// </summary>
    public bool CheckPotionFilled(string _checkName)
    {
        bool hasPotion = false;
        List<Inventory.CollectableItem> cItems = myGameManager.myInventory.ReturnInventoryScroll("potions").allCollectableItems;
        foreach (Inventory.CollectableItem c in cItems)
        {
            if (c.collectableDetectionName == _checkName)
            {
                if (myGameManager.myInventory.HasFilledPotion(c.collectableDetectionName))
                {
                    hasPotion = true;
                    break;
                }
            }
        }
        return hasPotion;
    }

    /// <summary>
    /// Updates value, bool and string on every flag whose name matches without case, not just the
    /// first. isActive and trigger state are left alone.
    /// </summary>
    public void ModifyInternalFlags(string _flagname, float _storedval, bool _storedbool, string _storedstring)
    {
        foreach (SaveFlag sFlg in allFlags)
        {
            if (sFlg.flagName.ToLower() == _flagname.ToLower())
            {
                sFlg.storedVal = _storedval;
                sFlg.storedBool = _storedbool;
                sFlg.storedString = _storedstring;
            }
        }
    }

    //LOADS OPTIONS, LANGUAGE AND PREDICTIONS ON FIRST BOOT, THEN LETS GAMEPLAY LOAD
    public void Process(bool _isFirstSaveWrite)
    {
        // The order matters. The universal options text and any local settings load first. The
        // resolution may then be adjusted on a first save write, and options are saved only if
        // that changed the resolution. Options are always exported externally. Language-specific
        // text loads after the language lists are set, then predictive text and the mini games.
        // Gameplay loading is allowed last.
        SetupSaveCardLookup();
        LoadExternalLang("UNI", true, "/Language_", "options");
        if (File.Exists(Application.dataPath + "/LocalSettings.txt"))
        {
            CheckLocalSettings();
        }
        // The resolution is snapshotted here, so SaveOptions runs only when SetSteamDeckResolution
        // actually changed it.
        int loadedResolution = resolution;
        if (_isFirstSaveWrite)
        {
            SetSteamDeckResolution();
        }
        if (resolution != loadedResolution)
        {
            SaveOptions();
        }
        ExternallySaveOptions();
        SetLanguageLists(language.ToUpper());
        LoadExternalLang(language.ToUpper(), false, "/Language_", "core");
        LoadExternalLang("UNI", true, "/Predictive_", "predictive");
        myGameManager.myMiniGameManager.Process();
        isFirstLoad = false;
        canLoadGameplay = true;
    }

    /// <summary>
    /// Translates an English word into its native form from the list chosen by _type. Unknown types
    /// use allWordLookup. Null or empty input, and words with no entry, are returned unchanged.
    /// </summary>
    public string ReturnLookup(string _type, string _word)
    {
        if (string.IsNullOrEmpty(_word))
        {
            return _word;
        }
        string lowWord = _word.ToLower();
        List<WordLookup> targLookups = allWordLookup;
        switch (_type.ToLower())
        {
            case "sentence":
            // Both "sentence" and "setence" select the sentence list, so callers using either
            // spelling reach it.
            case "setence":
                targLookups = allSentenceLookup;
                break;
            case "name":
            case "murdername":
                targLookups = allNameLookup;
                break;
            case "quote":
                targLookups = allQuoteLookups;
                break;
            case "rhyme":
                targLookups = allRhymingLookup;
                break;
            case "tooltip":
            case "minijoy":
                targLookups = allWordTooltipLookup;
                break;
            case "worldtext":
                targLookups = allWorldTextLookup;
                break;
            // This case works in the other direction: a typed native word becomes the script's
            // English word, lowercased. Every alternative in allScriptWordLookup is checked first,
            // then the single nativeWord of each general lookup.
            case "scriptword": //typed native word back to the script's english word
                foreach (WordLookup currLookup in allScriptWordLookup)
                {
                    if (currLookup.allNativeWords.Exists(n => n.ToLower() == lowWord))
                    {
                        return currLookup.ENGWord.ToLower();
                    }
                }
                foreach (WordLookup currLookup in allWordLookup)
                {
                    if (currLookup.nativeWord.ToLower() == lowWord)
                    {
                        return currLookup.ENGWord.ToLower();
                    }
                }
                return _word;
        }
        // The match is on the English key without case, but the native word is returned with its
        // stored casing.
        foreach (WordLookup currLookup in targLookups)
        {
            if (currLookup.ENGWord.ToLower() == lowWord)
            {
                return currLookup.nativeWord;
            }
        }
        return _word;
    }

    /// <summary>
    /// Searches speech clips first, then generic clips, by name without case, skipping null
    /// entries. The first hit wins, so a speech clip hides a generic clip of the same name. With no
    /// match, noClipFound is returned.
    /// </summary>
    public AudioClip ReturnSpeachAudio(string _clipName)
    {
        foreach (AudioClip currClip in allSpeachAudio.Concat(allGenericAudio))
        {
            if (currClip != null && currClip.name.ToLower() == _clipName.ToLower())
            {
                return currClip;
            }
        }
        return noClipFound;
    }

    public string RemovedNonUsed(string _text)
    {
        // Any casing of "null" becomes an empty string; all other text passes through unchanged.
        return _text.ToLower() == "null" ? "" : _text;
    }

    //"LEVELNAME-X-Y" TO {LEVELNAME, X, Y}
    public List<string> DeconstructLevelString(string _levelString)
    {
        // Only the last two '-' parts are treated as X and Y, so "old-town-3-7" gives {"old-town",
        // "3", "7"}. The string must contain at least one '-', or the index count - 2 goes below
        // zero.
        string[] parts = _levelString.Split('-');
        int count = parts.Length;
        return new List<string> { string.Join("-", parts, 0, count - 2), parts[count - 2], parts[count - 1] };
    }

    /// <summary>
    /// Adds one supply entry per loadable level, keyed by lowercased name and starting at the world
    /// manager's maximum food and fish spawns. Levels that already have an entry keep their current
    /// counts.
    /// </summary>
    public void SetupFoodSupply()
    {
        foreach (LevelFile currLevel in myGameManager.myCryptMaster.allLoadableLevels)
        {
            if (!allFoodSupply.Exists(f => f.mapName == currLevel.name.ToLower()))
            {
                FoodSupply newSupply = new FoodSupply();
                newSupply.mapName = currLevel.name.ToLower();
                newSupply.currentFoodCount = myGameManager.myWorldManager.maxFoodSpawns;
                newSupply.currentFishCount = myGameManager.myWorldManager.maxFishSpawns;
                allFoodSupply.Add(newSupply);
            }
        }
    }

    /// <summary>
    /// Uses up one food or one fish on the current level's entry, never going below 0. With no
    /// current level file, or no entry for it, nothing changes.
    /// </summary>
    public void UpdateFoodSupply(bool _isFish)
    {
        foreach (FoodSupply currSupply in allFoodSupply)
        {
            if (myGameManager.currentLevelFile && currSupply.mapName == myGameManager.currentLevelFile.name.ToLower())
            {
                if (_isFish)
                {
                    currSupply.currentFishCount = Mathf.Max(0, currSupply.currentFishCount - 1);
                }
                else
                {
                    currSupply.currentFoodCount = Mathf.Max(0, currSupply.currentFoodCount - 1);
                }
                break;
            }
        }
    }

    public void LoadPersistantFoodAndChestValues()
    {
        LoadExternalLang("UNI", true, "/Persistent_", "persistent");
    }

    public void WritePredictiveText(string _text)
    {
        string filePath = Application.persistentDataPath + "/Predictive_UNI.txt";
        if (File.Exists(filePath))
        {
            // Each phrase is appended as a new tagged line. Nothing is written unless the
            // universal predictive file already exists.
            File.AppendAllText(filePath, "[PREDICTIVE_ENT]/" + _text + Environment.NewLine);
        }
    }

    public void OpenWebsite(string _websiteName)
    {
        // Opens the URL of the first entry whose base name matches without case. An unknown name
        // opens nothing.
        foreach (ExternalWeb currWeb in allExtexternalWebsites)
        {
            if (currWeb.websiteBaseName.ToLower() == _websiteName.ToLower())
            {
                Application.OpenURL(currWeb.websiteURL);
                break;
            }
        }
    }

    //SWEARING COSTS SOULS, WHICH GO IN THE JAR
    public void AddToSwearJar(int _amount)
    {
        // The player pays only what they hold. Asking for 5 souls with 3 in the container moves 3
        // into the jar and leaves the container at 0.
        int paid = Mathf.Min(_amount, myGameManager.myManaContainer.myCount);
        myGameManager.myManaContainer.SubtractCount(paid);
        swearJarCount += paid;
        myGameManager.myMenuManager.PulseJar();
    }
}
