// The developers' tools: the exit menu's debug menu, and with the start's --editor flag (TestBot.showEditor, not releaseMode) the level
// editor: its panel (F1) with one form a commit event, the tile and wall palette in front of the camera that a mouse click picks, the
// script helper's completions, and the buttons that grab the level's screenshot and export the languages.
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;

public static partial class Scenes
{
    /// <summary>
    /// isEditor decides how much BuildEditor builds: when it is false, only the debug menu and the
    /// perf stats object are made, and the method returns before any level editor part.
    /// </summary>
    public static bool isEditor;

    // EditManager.allEditButtons in order: the event each form commits, then its text fields, toggles and sliders.
    static readonly (string, int, int, int)[] FORMS =
    {
        ("toptext", 4, 4, 0), ("enemy", 9, 2, 0), ("npc", 4, 1, 1), ("cryptscript", 22, 0, 0), ("blockenemy", 0, 1, 0), ("blockplayer", 0, 1, 0),
        ("autorotate", 0, 1, 1), ("activeword", 4, 0, 0), ("worldword", 11, 1, 2), ("container", 3, 1, 1), ("blocker", 4, 0, 1), ("rawscript", 14, 0, 0),
        ("mapbackground", 5, 0, 0), ("compassoffset", 2, 2, 0), ("startlocation", 0, 0, 0), ("startdirection", 0, 0, 0), ("startcryptscript", 1, 0, 0),
        ("removewall", 0, 0, 0), ("hiddenword", 4, 0, 0), ("dangerletter", 2, 0, 0), ("blockbugs", 0, 3, 0), ("mapmusic", 1, 0, 0), ("vehicle", 3, 1, 1),
        ("audio", 9, 0, 0)
    };

    /// <summary>
    /// The order matters: the debug menu and the perf stats are built first, since the early return
    /// follows them. Within the editor part, the edit panel has to exist before the form loop,
    /// because each commit button is looked up under edit.myEditPanel.
    /// </summary>
    static partial void BuildEditor(GameManager _gm)
    {
        MenuManager menu = _gm.GetComponentInChildren<MenuManager>();
        GameObject debugMenu = new GameObject("DEBUG_MENU");
        // allJoySelectors[4], the fifth selector, is moved under DEBUG_PANEL, so the menu needs at
        // least five selectors; its backers are added to that same selector below.
        menu.allJoySelectors[4].transform.SetParent(Child(debugMenu, "DEBUG_PANEL", typeof(RectTransform)).transform);
        // Each name becomes one backer, under a child named by the upper-cased name. "Perf stats",
        // for example, gives the object "PERF STATS", "P" in its letter text and "erf stats" in
        // its entry text. Substring(0, 1) requires every name to be non-empty.
        foreach (string name in new[] { "Perf stats", "Screen size", "Dynamic resolution", "FPS counter", "Face rigs", "Shadows off" })
        {
            MenuBacker backer = (MenuBacker)Child(Child(menu.allJoySelectors[4].gameObject, name.ToUpper(), typeof(RectTransform)).gameObject, "BACKER", typeof(MenuBacker));
            backer.baseName = name;
            backer.myText = (TextMeshProUGUI)Child(backer.gameObject, "letter", typeof(TextMeshProUGUI));
            backer.myText.text = name.Substring(0, 1);
            backer.outerText = (TextMeshProUGUI)Child(backer.gameObject, "entry", typeof(TextMeshProUGUI));
            backer.outerText.text = name.Substring(1);
            menu.allJoySelectors[4].allBackers.Add(backer);
        }
        debugMenu.SetActive(false);
        GameObject perf = new GameObject("PERFSTATS");
        perf.AddComponent<AGGamePerfStats>().myText = (TextMeshProUGUI)Child(perf, "perfStats", typeof(TextMeshProUGUI));
        perf.SetActive(false);
        if (!isEditor) return;

        TestBot bot = _gm.GetComponentInChildren<TestBot>();
        bot.releaseMode = false;
        bot.showEditor = bot.useRewired = true;
        // editorLevel copies startLevel's value at this moment, so startLevel must already be set
        // before BuildEditor runs.
        bot.editorLevel = bot.startLevel;
        CryptMaster cm = _gm.myCryptmasterPrefab.GetComponent<CryptMaster>();
        cm.allMapPiecePrefabs[0].GetComponent<MapPiece>().customMapName = "room";
        MapWall moss = (MapWall)Prefab("mossywall", typeof(MapWall)).GetComponent(typeof(MapWall));
        moss.allTopTextClones.Add((TextMeshPro)Child(moss.gameObject, "wallText", typeof(TextMeshPro)));
        // The wall prefabs become exactly two: the existing first one and the mossy wall. Any
        // prefab past index 0 is dropped.
        cm.allWallPrefabs = new[] { cm.allWallPrefabs[0], moss.gameObject };
        AudioManager audio = _gm.myAudioManagerPrefab.GetComponent<AudioManager>();
        AudioManager.AudioGroupContext voices = new AudioManager.AudioGroupContext { entryFolder = "VO" };
        voices.allClips.Add(new AudioClip { name = "cmwake01", length = 3f });
        // Only the ENG group gets the "VO" speech folder with the clip; the SPA group has no
        // folders. The same clip object is also added to the save manager's engSpeachAudio.
        audio.allAudioGroups.Add(new AudioManager.AudioGroup { language = "ENG", allSpeachAudioFolders = { voices } });
        audio.allAudioGroups.Add(new AudioManager.AudioGroup { language = "SPA" });
        _gm.saveManagerPrefab.GetComponent<SaveManager>().engSpeachAudio.Add(voices.allClips[0]);

        EditManager edit = _gm.GetComponentInChildren<EditManager>();
        edit.myClickablePrefab.tag = "MouseDetect";
        // Vector3.one * 0.2f gives a box collider 0.2 units on each side, along with the
        // MouseDetect tag.
        edit.myClickablePrefab.AddComponent<BoxCollider>().size = Vector3.one * 0.2f;
        edit.levelNodePrefab = (LevelNode)Prefab("LEVELNODE", typeof(LevelNode)).GetComponent(typeof(LevelNode));
        edit.editCanvas = (Canvas)Child(_gm.worldCamera.gameObject, "EDIT_CANVAS", typeof(Canvas));
        GameObject canvas = edit.editCanvas.gameObject;
        edit.myEditPanel = Child(canvas, "EDIT_PANEL", typeof(RectTransform)).gameObject;
        edit.myMouseOver = (TextMeshProUGUI)Child(canvas, "mouseOver", typeof(TextMeshProUGUI));
        edit.myDetails = (TextMeshProUGUI)Child(canvas, "details", typeof(TextMeshProUGUI));
        edit.questContainer = Child(canvas, "QUESTS", typeof(RectTransform)).gameObject;
        edit.myMapPieceTab = Child(canvas, "TILES", typeof(Transform)).gameObject;
        edit.mapPieceStartNode = Child(edit.myMapPieceTab, "TILESTART", typeof(Transform)).gameObject;
        // Local positions relative to their tabs put the tile palette's start 1 unit up and the
        // wall palette's start 1 unit down, both 6 units along z.
        edit.mapPieceStartNode.transform.localPosition = new Vector3(0f, 1f, 6f);
        edit.myWallPieceTab = Child(canvas, "WALLS", typeof(Transform)).gameObject;
        edit.myWallPieceStartNode = Child(edit.myWallPieceTab, "WALLSTART", typeof(Transform)).gameObject;
        edit.myWallPieceStartNode.transform.localPosition = new Vector3(0f, -1f, 6f);
        edit.allHideObjects.Add(canvas);
        // Each tuple yields one commit button, and allEditButtons keeps the order of FORMS. For
        // example, ("npc", 4, 1, 1) finds NPC with the fields npc0 to npc3, the toggle npcToggle0
        // and the slider npcSlider0, plus a button named npc that calls Commit.
        foreach ((string form, int fields, int toggles, int sliders) in FORMS)
        {
            EditorCommitButton commit = (EditorCommitButton)Child(edit.myEditPanel, form.ToUpper(), typeof(EditorCommitButton));
            commit.eventName = form;
            commit.myEditManager = edit;
            for (int i = 0; i < fields; i++)
            {
                // For rawscript, fields 0 to 11 all use the child name "raw", while fields 12 and
                // 13 are "rawscript12" and "rawscript13". For example, i = 11 gives "raw" and i =
                // 12 gives "rawscript12".
                TMP_InputField field = (TMP_InputField)Child(commit.gameObject, form == "rawscript" && i < 12 ? "raw" : form + i, typeof(TMP_InputField));
                field.textComponent = (TextMeshProUGUI)Child(field.gameObject, field.name, typeof(TextMeshProUGUI));
                // field is declared inside the loop body, so each lambda captures its own input
                // field rather than the last one.
                field.onSelect.AddListener(_text => edit.SetCurrentInput(field));
                commit.allTextFields.Add(field);
            }
            for (int i = 0; i < toggles; i++)
            {
                commit.myToggles.Add((UnityEngine.UI.Toggle)Child(commit.gameObject, form + "Toggle" + i, typeof(UnityEngine.UI.Toggle)));
            }
            for (int i = 0; i < sliders; i++)
            {
                commit.mySliders.Add((UnityEngine.UI.Slider)Child(commit.gameObject, form + "Slider" + i, typeof(UnityEngine.UI.Slider)));
            }
            Button(commit.gameObject, form, commit.Commit);
            edit.allEditButtons.Add(commit);
        }
        Button(edit.myEditPanel, "screenshot", edit.GrabScreenshot);
        // The export button calls the subtitle manager's ExportLanguageVO directly, not a method
        // on the edit manager.
        Button(edit.myEditPanel, "export", _gm.GetComponentInChildren<SubtitleManager>().ExportLanguageVO);
        edit.allRawScriptHelpers = new List<string> { "addsouls/5", "deactivateblocker/cryptdoor", "createsavepoint", "print/" };
        edit.allFlagScriptHelpers = new List<string> { "int-null/0/none" };
        ScriptHelper helper = (ScriptHelper)Child(edit.myEditPanel, "SCRIPTHELPER", typeof(ScriptHelper));
        helper.myGameManager = _gm;
        helper.myEditManager = edit;
        edit.myScriptHelper = helper;
        helper.subMenu = Child(helper.gameObject, "SUBMENU", typeof(RectTransform)).gameObject;
        helper.clickContainer = Child(helper.subMenu, "COMPLETIONS", typeof(RectTransform)).gameObject;
        // The completion prefab is made from a TextMeshProUGUI, then given a Button and a
        // ScriptableClick so that it can be clicked.
        helper.scriptClickPrefab = Prefab("completion", typeof(TextMeshProUGUI));
        helper.scriptClickPrefab.AddComponent<UnityEngine.UI.Button>();
        helper.scriptClickPrefab.AddComponent<ScriptableClick>();
        canvas.SetActive(false);

        // STEAM: the achievement the getachievement event may name; the event tile asks for it (in other letters) and for one that is not there.
        SaveManager save = _gm.saveManagerPrefab.GetComponent<SaveManager>();
        // The achievement name is stored in upper case, while the tile's events below name it in
        // lower case, plus a second name with no matching entry.
        save.allAchievements.Add(new SaveManager.Achievements { achievementName = "FIRST_SOULS" });
        // The first loadable level must hold a node whose events contain "addsouls/5". Find
        // returns null otherwise, and the next line would throw a NullReferenceException.
        LevelNode drip = cm.allLoadableLevels[0].allLevelNodes.Find(_n => _n.eventStrings.Contains("addsouls/5"));
        drip.eventStrings.Add("getachievement/first_souls");
        drip.eventStrings.Add("getachievement/last_souls");

        // THE DEBUG KEYS: F11's fly camera (a FlyCamera whose track object follows it, with a camera drawn over the party's) and F8's HUD for
        // recordings (the soul counter's digits, the party's names).
        _gm.flyCameraParent = new GameObject("FLYCAMERA_PARENT");
        _gm.myFlyCamera = (FlyCamera)Child(_gm.flyCameraParent, "FLYCAMERA", typeof(FlyCamera));
        _gm.myFlyCamera.trackObject = Child(_gm.flyCameraParent, "FLYCAMERA_TRACK", typeof(Transform)).gameObject;
        _gm.myFlyCamera.myFlyCamera = _gm.myFlyCamera.gameObject.AddComponent<Camera>();
        // A camera depth of 1 makes the fly camera render after cameras of lower depth, so it
        // draws over them.
        _gm.myFlyCamera.myFlyCamera.depth = 1f;
        _gm.flyCameraParent.SetActive(false);
        // Every soul counter digit container and every party member's NAMES container goes on
        // gameplayHideList, which is the list F8's recording HUD works with.
        foreach (ManaContainer.numberCounter place in _gm.myManaContainer.allNumbs)
        {
            _gm.gameplayHideList.Add(place.myNumberContainer);
        }
        foreach (CharacterHUD member in _gm.allCharacterUI)
        {
            member.nameContainer = Child(member.gameObject, "NAMES", typeof(RectTransform)).gameObject;
            _gm.gameplayHideList.Add(member.nameContainer);
        }
    }

    // A button whose onClick calls _call (its persistent listener).
    static void Button(GameObject _parent, string _name, UnityEngine.Events.UnityAction _call)
    {
        ((UnityEngine.UI.Button)Child(_parent, _name, typeof(UnityEngine.UI.Button))).onClick.AddListener(_call);
    }
}
