// The game's scenes, built in code (Unity scene files are not here): root objects with the game's real components and the inspector values its code needs.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using TMPro;
using UnityEngine;

public static class Scenes
{
    public static string dataFolder = Path.Combine(AppContext.BaseDirectory, "data");
    static GameObject myPrefabs;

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
        load.sceneToLoad = "MainScene";
        load.changeTimer = 4f;
        load.percentLoaded = Text("percentLoaded");
        load.myTooltipText = Text("loadingTip");
        load.allLanguageTooltips.Add(Tips("ENG", "Type / to walk, / to turn.", "FORWARD", "LEFT"));
        load.allLanguageTooltips.Add(Tips("SPA", "Escribe / para andar.", "ADELANTE"));
        Placeholders.Fill();
    }

    // MAIN SCENE: GAME_MANAGER with the managers it names, the prefabs it instantiates and the loadables.
    static void BuildMain()
    {
        myPrefabs = new GameObject("PREFABS");
        myPrefabs.SetActive(false);
        GameObject root = new GameObject("GAME_MANAGER");
        GameManager gm = root.AddComponent<GameManager>();
        foreach (Type t in new[] { typeof(MenuManager), typeof(TextManager), typeof(WorldManager), typeof(ControlManager), typeof(Inventory), typeof(MiniGameManager),
            typeof(EventManager), typeof(CombatManager), typeof(TestBot), typeof(EditManager), typeof(SubtitleManager), typeof(BrainController), typeof(WordDictionary),
            typeof(Overworld), typeof(CompileLanguages), typeof(VirtualKeyboard), typeof(Tooltip) })
        {
            Child(root, t.Name.ToUpper(), t);
        }
        gm.mySpellManagerEditor = (SpellManager)Child(root, "SPELLMANAGER_EDITOR", typeof(SpellManager));
        gm.myAudioManager = (AudioManager)Child(root, "AUDIOMANAGER_PLACEHOLDER", typeof(AudioManager));
        gm.myCryptMaster = (CryptMaster)Child(root, "CRYPTMASTER_PLACEHOLDER", typeof(CryptMaster));
        gm.saveManagerPrefab = Prefab("SAVEMANAGER", typeof(SaveManager));
        gm.spellManagerPrefab = Prefab("SPELLMANAGER", typeof(SpellManager));
        gm.myAudioManagerPrefab = Prefab("AUDIOMANAGER", typeof(AudioManager));
        gm.myCryptmasterPrefab = Prefab("CRYPTMASTER", typeof(CryptMaster));
        TestBot bot = gm.GetComponentInChildren<TestBot>();
        bot.allLanguages = new List<string> { "ENG", "SPA" };
        foreach (string file in new[] { "Language_ENG", "Language_SPA", "Dictionary_ENG", "VO_ENG" })
        {
            gm.allLoadables.Add(Loadable(file, false));
        }
        foreach (string file in new[] { "Language_UNI", "Language_Gameplay", "Predictive_UNI", "Persistent_UNI" })
        {
            gm.allLoadables.Add(Loadable(file, true));
        }
        Placeholders.Fill();
    }

    static LoadManager.LanguageTooltips Tips(string _language, string _text, params string[] _highlighted)
    {
        LoadManager.LoadingTooltips tip = new LoadManager.LoadingTooltips { allText = _text, highlightableText = _highlighted.ToList() };
        return new LoadManager.LanguageTooltips { language = _language, allTooltips = new List<LoadManager.LoadingTooltips> { tip } };
    }

    static GameManager.Loadables Loadable(string _name, bool _isDynamic)
    {
        string file = Path.Combine(dataFolder, _name + ".txt");
        return new GameManager.Loadables { fileName = _name, fileNameEnd = ".txt", targetFile = new TextAsset(File.ReadAllText(file)) { name = _name }, isDynamic = _isDynamic, doesBackup = _isDynamic, doesBackupOnClearSave = _isDynamic };
    }

    static Component Child(GameObject _parent, string _name, Type _type)
    {
        GameObject g = new GameObject(_name);
        g.transform.SetParent(_parent.transform);
        return g.AddComponent(_type);
    }

    // A prefab: an asset that the game instantiates, kept under an inactive root so it never runs itself.
    static GameObject Prefab(string _name, Type _type)
    {
        return Child(myPrefabs, _name, _type).gameObject;
    }

    static TextMeshProUGUI Text(string _name)
    {
        return new GameObject(_name).AddComponent<TextMeshProUGUI>();
    }
}
