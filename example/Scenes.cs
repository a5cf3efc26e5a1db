// The game's scenes, built in code (Unity scene files are not here): root objects with the game's real components and the inspector values its code needs.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using TMPro;
using UnityEngine;

public static partial class Scenes
{
    /// <summary>
    /// Folder beside the executable that holds the data files. Loadable reads each .txt from here
    /// when the main scene is built. GameStart.Boot copies the two settings files out of it when
    /// they are missing, and also uses it as the resources path.
    /// </summary>
    public static string dataFolder = Path.Combine(AppContext.BaseDirectory, "data");
    /// <summary>
    /// Root for every prefab. BuildMain sets it before its first Prefab call, and Prefab parents to
    /// it, so Prefab only works after that point. Each build of the main scene makes a new root.
    /// </summary>
    static GameObject myPrefabs;

    /// <summary>
    /// Maps scene names to their builder methods. LoadManager's sceneToLoad in BuildLoading must
    /// match one of these names exactly, here "MainScene".
    /// </summary>
    public static void Register()
    {
        UnityHost.RegisterScene("Loading", BuildLoading);
        UnityHost.RegisterScene("MainScene", BuildMain);
    }

    // LOADING: the loading screen and its tips; LoadManager then loads the main scene.
    static void BuildLoading()
    {
        GameObject boot = new GameObject("BOOTSTRAP");
        boot.AddComponent<BootStrap>();
        new GameObject("WHISPER").AddComponent<Whisper.WhisperManager>();
        LoadManager load = new GameObject("LOADMANAGER").AddComponent<LoadManager>();
        // Must equal a name given to UnityHost.RegisterScene in Register, or no builder matches
        // it.
        load.sceneToLoad = "MainScene";
        load.changeTimer = 4f;
        // Text makes a root object rather than a child of a canvas. GameStart.Screen measures a
        // canvas text's offset from its own root, so these texts always pass that check at offset
        // zero.
        load.percentLoaded = Text("percentLoaded");
        load.myTooltipText = Text("loadingTip");
        // One LanguageTooltips per language, each holding a single tip. The trailing words become
        // its highlightable list, e.g. ["FORWARD", "LEFT"] for ENG.
        load.allLanguageTooltips.Add(Tips("ENG", "Type / to walk, / to turn.", "FORWARD", "LEFT"));
        load.allLanguageTooltips.Add(Tips("SPA", "Escribe / para andar.", "ADELANTE"));
        BuildInputManager();
        Placeholders.Fill();
    }

    // MAIN SCENE: GAME_MANAGER with the managers it names, the prefabs it instantiates and the loadables.
    static void BuildMain()
    {
        // The action-to-keys map that the Rewired stub's IsKeyed reads. For example,
        // GetButton("enter") is true while Return or KeypadEnter is held, but "enterSingle"
        // answers only to Return.
        Rewired.ReInput.keyboardMap = new Dictionary<string, KeyCode[]>
        {
            { "moveUp", new[] { KeyCode.UpArrow } }, { "moveDown", new[] { KeyCode.DownArrow } }, { "moveLeft", new[] { KeyCode.LeftArrow } },
            { "moveRight", new[] { KeyCode.RightArrow } }, { "enter", new[] { KeyCode.Return, KeyCode.KeypadEnter } }, { "enterSingle", new[] { KeyCode.Return } },
            { "startkeyboard", new[] { KeyCode.Return } }, { "escape", new[] { KeyCode.Escape } }, { "backspace", new[] { KeyCode.Backspace } },
            { "mapScreen", new[] { KeyCode.Tab } }, { "macroMapScreen", new[] { KeyCode.Alpha5 } }, { "hear", new[] { KeyCode.LeftControl } },
            { "brainScreenJoro", new[] { KeyCode.Alpha1 } }, { "brainScreenSyn", new[] { KeyCode.Alpha2 } }, { "brainScreenMaz", new[] { KeyCode.Alpha3 } },
            { "brainScreenNix", new[] { KeyCode.Alpha4 } }
        };
        // Created before anything else in this scene because Prefab parents every prefab to it.
        // Components under an inactive root do not run, and DontDestroyOnLoad keeps it across
        // scene loads.
        myPrefabs = new GameObject("PREFABS");
        myPrefabs.SetActive(false);
        UnityEngine.Object.DontDestroyOnLoad(myPrefabs);
        GameObject root = new GameObject("GAME_MANAGER");
        GameManager gm = root.AddComponent<GameManager>();
        // Each manager gets a child named after its type in upper case, e.g. TextManager becomes
        // "TEXTMANAGER". The later GetComponentInChildren lookups on gm depend on these children
        // already existing, so this loop must stay ahead of them.
        foreach (Type t in new[] { typeof(MenuManager), typeof(TextManager), typeof(WorldManager), typeof(ControlManager), typeof(Inventory), typeof(MiniGameManager),
            typeof(EventManager), typeof(CombatManager), typeof(TestBot), typeof(EditManager), typeof(SubtitleManager), typeof(BrainController), typeof(WordDictionary),
            typeof(Overworld), typeof(CompileLanguages), typeof(VirtualKeyboard), typeof(Tooltip), typeof(TwitchUI), typeof(FishingLine) })
        {
            Child(root, t.Name.ToUpper(), t);
        }
        // These three are live children of GAME_MANAGER. The matching entries made with Prefab
        // below sit under the inactive PREFABS root instead.
        gm.mySpellManagerEditor = (SpellManager)Child(root, "SPELLMANAGER_EDITOR", typeof(SpellManager));
        gm.myAudioManager = (AudioManager)Child(root, "AUDIOMANAGER_PLACEHOLDER", typeof(AudioManager));
        gm.myAudioManager.isLoadingAudioManager = true;
        gm.myCryptMaster = (CryptMaster)Child(root, "CRYPTMASTER_PLACEHOLDER", typeof(CryptMaster));
        gm.saveManagerPrefab = Prefab("SAVEMANAGER", typeof(SaveManager));
        gm.spellManagerPrefab = Prefab("SPELLMANAGER", typeof(SpellManager));
        gm.myAudioManagerPrefab = Prefab("AUDIOMANAGER", typeof(AudioManager));
        AudioManager audio = gm.myAudioManagerPrefab.GetComponent<AudioManager>();
        // Pads each of the prefab's three source lists to at least five AudioSources. All of them
        // are added to the prefab's own object. An empty list gets five new sources, and a list
        // that already holds five or more is left as it is.
        foreach (List<AudioSource> layers in new[] { audio.allOrchestralMusic, audio.allVOLayers, audio.effectsLayers })
        {
            while (layers.Count < 5) layers.Add(audio.gameObject.AddComponent<AudioSource>());
        }
        // Four separate soul counters, each with its own digit objects. Souls shows how each one
        // is built.
        gm.myManaContainer = Souls(root, "SOULS");
        gm.myManaCostContainer = Souls(root, "SOULCOST");
        gm.myManaMainCostContainer = Souls(root, "SOULMAINCOST");
        gm.GetComponentInChildren<TextManager>().miniManaContainer = Souls(root, "MINISOULS");
        Inventory inventory = gm.GetComponentInChildren<Inventory>();
        // One combined counter, then one counter per scroll. Each scroll keeps its lower-case name
        // for lookups and an upper-case display name, e.g. "potions" and "POTIONS".
        inventory.combinedMessageCounter = (MessageCounter)Child(inventory.gameObject, "MESSAGES", typeof(MessageCounter));
        foreach (string scroll in new[] { "potions", "ingredients", "cards", "quests", "hints" })
        {
            MessageCounter counter = (MessageCounter)Child(inventory.gameObject, "MESSAGES_" + scroll.ToUpper(), typeof(MessageCounter));
            inventory.allInventoryScroll.Add(new Inventory.InventoryScroll { inventoryScrollName = scroll, inventoryDisplayName = scroll.ToUpper(), myMessageCounter = counter });
        }
        gm.myCryptmasterPrefab = Prefab("CRYPTMASTER", typeof(CryptMaster));
        gm.spellLetterDisplayPrefab = Prefab("SPELLLETTERDISPLAY", typeof(SpellLetterDisplay));
        gm.totalSpellText = 20;
        TestBot bot = gm.GetComponentInChildren<TestBot>();
        bot.allLanguages = new List<string> { "ENG", "SPA" };
        bot.releaseMode = true;
        gm.versionText = Text("versionText").gameObject;
        // The first five loadables are not dynamic and the second five are. isDynamic also sets
        // both backup flags in Loadable. Each file is read from disk here, so a missing file
        // throws while the scene is being built.
        foreach (string file in new[] { "Language_ENG", "Language_SPA", "Dictionary_ENG", "VO_ENG", "VO_SPA" })
        {
            gm.allLoadables.Add(Loadable(file, false));
        }
        foreach (string file in new[] { "Language_UNI", "Language_Gameplay", "Predictive_UNI", "Persistent_UNI", "SaveFlags0" })
        {
            gm.allLoadables.Add(Loadable(file, true));
        }
        foreach (string name in new[] { "GRIM", "JOAN", "GELDA", "MORDRED" })
        {
            // Four party members named GRIM, JOAN, GELDA and MORDRED. Each starts with the same
            // name and base name and one empty spell sub-container. Its portrait, hand, hit
            // effect, scroller and spell node are child objects of the member.
            CharacterHUD member = (CharacterHUD)Child(root, "PARTY_" + name, typeof(CharacterHUD));
            member.myName = member.myBaseName = name;
            member.allSpellContainers.Add(new CharacterHUD.SpellSubContainer());
            member.myPortraitHead = (PortraitHead)Child(member.gameObject, "PORTRAIT", typeof(PortraitHead));
            member.myHand = (PlayerHand)Child(member.gameObject, "HAND", typeof(PlayerHand));
            member.myHitEffect = (ImageAnimation)Child(member.gameObject, "HIT", typeof(ImageAnimation));
            member.myMenuScroller = (MenuScrollController)Child(member.gameObject, "SCROLLER", typeof(MenuScrollController));
            member.mySpellNode = (SpellNounObject)Child(member.gameObject, "SPELLNODE", typeof(SpellNounObject));
            gm.allCharacterUI.Add(member);
        }
        Overworld overworld = gm.GetComponentInChildren<Overworld>();
        foreach (string disc in new[] { "Surface", "Underworld" })
        {
            // The object name is upper case ("SURFACE"), while discName and baseName keep the
            // given case ("Surface").
            OverworldDisc d = (OverworldDisc)Child(overworld.gameObject, disc.ToUpper(), typeof(OverworldDisc));
            d.discName = d.baseName = disc;
            overworld.allDiscs.Add(d);
        }
        // BuildMenu runs first, then the other builders in this fixed order. Placeholders.Fill
        // comes last, after every object of the scene exists.
        BuildMenu(gm, gm.GetComponentInChildren<MenuManager>());
        BuildLevels(gm);
        BuildSaving(gm);
        BuildDevices(gm);
        BuildTyping(gm);
        BuildScripts(gm);
        BuildCombat(gm);
        BuildWarps(gm);
        BuildItems(gm);
        BuildMinigames(gm);
        BuildEditor(gm);
        BuildTwitch(gm);
        Placeholders.Fill();
    }

    // Parts of the main scene written beside this file (Scenes.*.cs).
    static partial void BuildLevels(GameManager _gm);
    static partial void BuildSaving(GameManager _gm);
    static partial void BuildDevices(GameManager _gm);
    static partial void BuildTyping(GameManager _gm);
    static partial void BuildScripts(GameManager _gm);
    static partial void BuildCombat(GameManager _gm);
    static partial void BuildWarps(GameManager _gm);
    static partial void BuildItems(GameManager _gm);
    static partial void BuildMinigames(GameManager _gm);
    static partial void BuildEditor(GameManager _gm);
    static partial void BuildTwitch(GameManager _gm);

    // THE MENUS: the start screen (keyboard / joypad), the game menu (back, options, real-time, turn-based), the exit menu, the options and the credits.
    static void BuildMenu(GameManager _gm, MenuManager _menu)
    {
        GameObject canvas = new GameObject("MENU_CANVAS");
        _menu.mainMenuContainer = canvas;
        // "keyboard" is the only game mode registered.
        _menu.allGameModes.Add(new MenuManager.MenuModes { modeName = "keyboard" });
        // The PC platform offers both control types but has Twitch turned off. The button list
        // filled below belongs to this platform.
        MenuManager.GamePlatforms pc = new MenuManager.GamePlatforms { platformName = "PC", allControlTypes = { "keyboard", "joypad" }, doesAllowTwitch = false };
        _menu.allPlatforms.Add(pc);
        GameObject hints = Child(canvas, "HINTS", typeof(RectTransform)).gameObject;
        Tooltip.SubToolTip controls = new Tooltip.SubToolTip { toolTipName = "controls", tooltipContainer = hints, isControlTooltip = true };
        _gm.GetComponentInChildren<Tooltip>().allToolTips.Add(controls);
        _gm.GetComponentInChildren<Tooltip>().tooltipOffset = 3000f;
        // Each row is the action, the keyboard label, the joypad label and the hint text. For
        // example, the "escape" row gives a VisualButtons entry with "esc" and "B", plus a
        // MiniJoypad named HINT_ESCAPE whose KEYNAME child reads "Back".
        foreach (string[] key in new[] { new[] { "enter", "enter", "A", "Confirm" }, new[] { "escape", "esc", "B", "Back" }, new[] { "map", "tab", "Y", "Map" } })
        {
            pc.allVisualButtons.Add(new MenuManager.VisualButtons { buttonName = key[0], optionalFacingText = key[1], joypadOptionalFacingText = key[2] });
            MiniJoypad hint = (MiniJoypad)Child(hints, "HINT_" + key[0].ToUpper(), typeof(MiniJoypad));
            hint.keyName = key[0];
            hint.myText = (TextMeshProUGUI)Child(hint.gameObject, "hintKey", typeof(TextMeshProUGUI));
            ((TextMeshProUGUI)Child(hint.gameObject, "KEYNAME", typeof(TextMeshProUGUI))).text = key[3];
            controls.allMiniJoys.Add(hint);
        }
        // Five selectors, read by index below: 0 is the game menu, 1 the control types, 2 the exit
        // menu, and 3 and 4 are empty.
        string[][] selectors = { new[] { "Back", "Options", "Real-time", "Turn-based" }, new[] { "keyboard", "joypad" }, new[] { "Resume", "Options", "Menu", "Debug", "Quit" }, new string[0], new string[0] };
        foreach (string[] names in selectors)
        {
            // The count taken before adding numbers the containers MENU_0 to MENU_4.
            GameObject container = Child(canvas, "MENU_" + _menu.allJoySelectors.Count, typeof(RectTransform)).gameObject;
            JoypadSelector selector = container.AddComponent<JoypadSelector>();
            foreach (string name in names)
            {
                // Each entry is an object named after it in upper case, with a BACKER child under
                // it. That named object becomes the backer's parentContainer.
                MenuBacker backer = (MenuBacker)Child(Child(container, name.ToUpper(), typeof(RectTransform)).gameObject, "BACKER", typeof(MenuBacker));
                backer.baseName = name;
                backer.parentContainer = backer.transform.parent.gameObject;
                backer.myText = (TextMeshProUGUI)Child(backer.gameObject, "letter", typeof(TextMeshProUGUI));
                backer.outerText = (TextMeshProUGUI)Child(backer.gameObject, "entry", typeof(TextMeshProUGUI));
                backer.myTopText = (TextMeshProUGUI)Child(backer.gameObject, "top", typeof(TextMeshProUGUI));
                selector.allBackers.Add(backer);
            }
            _menu.allJoySelectors.Add(selector);
            _menu.mainMenuContainers.Add(container);
        }
        // Drops containers 2, 3 and 4, leaving [MENU_0, MENU_1]. Reverse then gives [MENU_1,
        // MENU_0], so the control-type menu comes first.
        _menu.mainMenuContainers.RemoveRange(2, 3);
        _menu.mainMenuContainers.Reverse();
        // GetRange(2, 2) on selector 0 picks the "Real-time" and "Turn-based" backers.
        _menu.allGameModeBackers.AddRange(_menu.allJoySelectors[0].allBackers.GetRange(2, 2));
        _menu.allModeBackers.AddRange(_menu.allJoySelectors[1].allBackers);
        _menu.allExitMenuBackers.AddRange(_menu.allJoySelectors[2].allBackers);
        // The exit menu is MENU_2, the selector holding Resume to Quit.
        _gm.exitMenu = _menu.allJoySelectors[2].gameObject;
        _menu.swearJar = new GameObject("SWEARJAR");
        _menu.swearJarText = (TextMeshPro)Child(_menu.swearJar, "swearJarText", typeof(TextMeshPro));
        _menu.creditsSkipObject = new GameObject("CREDITSSKIP");
        _menu.creditsSkipText = (TextMeshProUGUI)Child(_menu.creditsSkipObject, "creditsSkipText", typeof(TextMeshProUGUI));
        _menu.bottomScroll = (MenuScrollController)Child(canvas, "BOTTOMSCROLL", typeof(MenuScrollController));
        _gm.optionsContainer = new GameObject("OPTIONS");
        GameObject slider = Prefab("SLIDERNODE", typeof(RectTransform));
        // The order of this array sets the child order: two Images, then a text, then a
        // BoxCollider. That order is why GetChild(3) below is the collider node that gets
        // RaycastMouse.
        foreach (Type t in new[] { typeof(UnityEngine.UI.Image), typeof(UnityEngine.UI.Image), typeof(TextMeshProUGUI), typeof(BoxCollider) })
        {
            Child(slider, "node", t);
        }
        slider.transform.GetChild(3).gameObject.AddComponent<RaycastMouse>();
        // Each entry is "[NAME]=a,b,c" for an option with a slider, or a bare "[NAME]" for an
        // option without one.
        string[][] pages =
        {
            new[] { "[LANGUAGE]=English,Spanish", "[TURNBASED]=Turnbased,Realtime", "[SUBTITLES]=On,Off", "[HINTS]=On,Off", "[SKULLHINTS]=On,Off", "[TUTORIAL]=On,Off",
                "[TUTORIALCONTROL]=On,Off", "[SKIPDIALOG]=On,Off", "[ENTERTOCOLLECT]=On,Off", "[CARDS]=0,1,2,3", "[FINGERS]=0,1,2,3", "[VIEWCREDITS]", "[CLEARSAVES]" },
            new[] { "[SPEECHVOLUME]=0,20,40,60,80,100", "[AMBIENTVOLUME]=0,20,40,60,80,100", "[MUSICVOLUME]=0,20,40,60,80,100", "[MISCSOUNDS]=On,Off" },
            new[] { "[QUALITY]=0,1,2,3", "[DRAWDISTANCE]=0,1,2", "[RESOLUTION]=0,1,2", "[FULLSCREEN]=Fullscreen,Windowed", "[FOV]=0,1,2,3,4", "[COLOR]=0,1,2",
                "[BLUR]=On,Off", "[HEADBOB]=On,Off", "[SCREENSHAKE]=On,Off", "[MAPROTATION]=On,Off", "[MINIMAP]=On,Off", "[MINIMAPFADE]=0,25,50,75,100" },
            new[] { "[SPEECHON]=On,Off", "[SPEECHAUTO]=0,1,2" },
            new[] { "[INSTANTSNAP]=On,Off", "[MOVESPEED]=0,25,50,75,100", "[JOYSENSITIVITY]=0,25,50,75,100" }
        };
        foreach (string[] page in pages)
        {
            // Pages are named Page0 to Page4 from the count before each is added.
            MenuManager.OptionsList options = new MenuManager.OptionsList { optionListName = "Page" + _menu.allOptionsLists.Count };
            // Every page gains a [TOPHEADER] first and a [BACK] last. The second page therefore
            // holds 4 + 2 = 6 options.
            foreach (string entry in page.Prepend("[TOPHEADER]").Append("[BACK]"))
            {
                // For example, "[CARDS]=0,1,2,3" gives an object named "[CARDS]", backer baseName
                // "cards" and slider options ["0","1","2","3"]. "[VIEWCREDITS]" has no '=', so it
                // gets no slider.
                string[] parts = entry.Split('=');
                // All pages share one container, so names such as "[BACK]" appear there five
                // times.
                GameOption option = (GameOption)Child(_gm.optionsContainer, parts[0], typeof(GameOption));
                option.optionName = parts[0];
                option.myMenuManager = _menu;
                option.myOptionText = (TextMeshProUGUI)Child(option.gameObject, "optionText", typeof(TextMeshProUGUI));
                option.myBacker = (MenuBacker)Child(option.gameObject, "BACKER", typeof(MenuBacker));
                option.myBacker.baseName = parts[0].Trim('[', ']').ToLower();
                option.myBacker.myText = (TextMeshProUGUI)Child(option.myBacker.gameObject, "letter", typeof(TextMeshProUGUI));
                option.myBacker.outerText = (TextMeshProUGUI)Child(option.myBacker.gameObject, "option", typeof(TextMeshProUGUI));
                if (parts.Length > 1)
                {
                    option.mySlider = (OptionsSlider)Child(option.gameObject, "SLIDER", typeof(OptionsSlider));
                    option.mySlider.sliderPrefab = slider;
                    option.mySlider.allSliderOptions = parts[1].Split(',').ToList();
                }
                option.isTopHeader = parts[0] == "[TOPHEADER]";
                // The loop runs only for the top header. It gives each page's top header one
                // header per page, so five in all.
                for (int i = 0; option.isTopHeader && i < pages.Length; i++)
                {
                    GameObject header = Child(option.gameObject, "HEADER", typeof(UnityEngine.UI.Image)).gameObject;
                    option.allTopHeaders.Add(new GameOption.TopHeader { topHeaderMesh = header, backingImage = header.GetComponent<UnityEngine.UI.Image>(), topHeaderText = (TextMeshProUGUI)Child(header, "header", typeof(TextMeshProUGUI)) });
                }
                options.allMenuOptions.Add(option);
            }
            _menu.allOptionsLists.Add(options);
        }
        foreach (string credit in new[] { "CREDITS", "PRESENTS", "CRYPTMASTER" })
        {
            GameObject logo = new GameObject("CREDITS_" + _menu.allCreditLogos.Count);
            ((TextMeshProUGUI)Child(logo, "creditText", typeof(TextMeshProUGUI))).text = credit;
            // doesEndShortCredits is true only for the third logo, "CRYPTMASTER", because the
            // count is 2 before it is added.
            _menu.allCreditLogos.Add(new MenuManager.CreditLogos { creditsName = credit, logoParentContainer = logo, totalFadeInTime = 0.5f, endWaitTime = 1f, doesEndShortCredits = _menu.allCreditLogos.Count == 2 });
        }
    }

    // A soul counter: three digit places of ten digits each, one of them shown.
    static ManaContainer Souls(GameObject _parent, string _name)
    {
        ManaContainer souls = (ManaContainer)Child(_parent, _name, typeof(ManaContainer));
        // One rotation target at zero and one text mount parented to the counter.
        souls.allRotTargets.Add(Vector3.zero);
        souls.allTextMounts.Add(new GameObject("mount"));
        souls.allTextMounts[0].transform.SetParent(souls.transform);
        for (int place = 0; place < 3; place++)
        {
            // Three places, each with ten digit objects showing 0 to 9. All ten digits in a place
            // share one name, e.g. "soulsDigit1" for place 1 of SOULS.
            ManaContainer.numberCounter digits = new ManaContainer.numberCounter { myNumberContainer = Child(souls.gameObject, "PLACE" + place, typeof(Transform)).gameObject };
            for (int i = 0; i < 10; i++)
            {
                TextMeshPro digit = (TextMeshPro)Child(digits.myNumberContainer, _name.ToLower() + "Digit" + place, typeof(TextMeshPro));
                digit.text = i.ToString();
                digit.gameObject.layer = LayerMask.NameToLayer("UI");
                // GetChild(i) is the digit just created only because each place container holds
                // nothing but these digits, added in order.
                digits.allNumbers.Add(digits.myNumberContainer.transform.GetChild(i).gameObject);
            }
            souls.allNumbs.Add(digits);
        }
        return souls;
    }

    /// <summary>
    /// The highlighted words are optional. With none given, highlightableText is an empty list.
    /// </summary>
    static LoadManager.LanguageTooltips Tips(string _language, string _text, params string[] _highlighted)
    {
        LoadManager.LoadingTooltips tip = new LoadManager.LoadingTooltips { allText = _text, highlightableText = _highlighted.ToList() };
        return new LoadManager.LanguageTooltips { language = _language, allTooltips = new List<LoadManager.LoadingTooltips> { tip } };
    }

    /// <summary>
    /// For example, "Language_ENG" reads dataFolder/Language_ENG.txt whole into a TextAsset named
    /// Language_ENG. _isDynamic sets isDynamic and both backup flags together.
    /// </summary>
    static GameManager.Loadables Loadable(string _name, bool _isDynamic)
    {
        string file = Path.Combine(dataFolder, _name + ".txt");
        return new GameManager.Loadables { fileName = _name, fileNameEnd = ".txt", targetFile = new TextAsset(File.ReadAllText(file)) { name = _name }, isDynamic = _isDynamic, doesBackup = _isDynamic, doesBackupOnClearSave = _isDynamic };
    }

    /// <summary>
    /// Makes a new object under _parent and adds the requested component. Callers cast the returned
    /// Component back to the type they passed.
    /// </summary>
    static Component Child(GameObject _parent, string _name, Type _type)
    {
        GameObject g = new GameObject(_name);
        g.transform.SetParent(_parent.transform);
        return g.AddComponent(_type);
    }

    // A room tile of a level, its walls given up, down, left, right (null is open).
    static LevelNode Room(LevelFile _level, int _x, int _y, string _up, string _down, string _left, string _right)
    {
        // The name records the coordinates, e.g. "node3-4". The node is added to the level's
        // allLevelNodes, and each wall string is stored as given.
        LevelNode node = (LevelNode)Child(_level.gameObject, "node" + _x + "-" + _y, typeof(LevelNode));
        node.xPos = _x;
        node.yPos = _y;
        node.overrideMapName = "room";
        node.upWall = _up;
        node.downWall = _down;
        node.leftWall = _left;
        node.rightWall = _right;
        _level.allLevelNodes.Add(node);
        return node;
    }

    // A prefab: an asset that the game instantiates, kept under an inactive root so it never runs itself, and outliving the scene as assets do.
    static GameObject Prefab(string _name, Type _type)
    {
        return Child(myPrefabs, _name, _type).gameObject;
    }

    // The array with one more at its end.
    static GameObject[] Appended(GameObject[] _all, GameObject _one)
    {
        return _all.Append(_one).ToArray();
    }

    static TextMeshProUGUI Text(string _name)
    {
        return new GameObject(_name).AddComponent<TextMeshProUGUI>();
    }
}
