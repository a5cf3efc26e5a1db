// The other devices: Rewired's input manager and the controller-disconnect screen (kept from Loading on), the SteamVR bindings of the controls,
// the on-screen keyboard of the joypad and speech (the voice options of the PC; a heard phrase is typed with the alphabet of Scenes.Typing.cs).
using System.Reflection;
using TMPro;
using UnityEngine;
using Valve.VR;

public static partial class Scenes
{
    static partial void BuildDevices(GameManager _gm)
    {
        BuildSteamVR(_gm.GetComponentInChildren<ControlManager>());
        BuildVirtualKeyboard(_gm.GetComponentInChildren<VirtualKeyboard>());
        _gm.GetComponentInChildren<MenuManager>().allPlatforms[0].doesAllowVoice = true;
    }

    // REWIRED: its input manager, built with the loading scene, outlives the scenes, and so does the controller-disconnect screen beside it:
    // a black screen (its first child) with the warning, hidden until no joystick is left.
    static void BuildInputManager()
    {
        GameObject input = new GameObject("REWIRED_INPUT_MANAGER");
        input.AddComponent<Rewired.InputManager>();
        Object.DontDestroyOnLoad(input);
        ControllerDisconnect disconnect = (ControllerDisconnect)Child(input, "CONTROLLERDISCONNECT", typeof(ControllerDisconnect));
        GameObject black = Child(disconnect.gameObject, "BLACKSCREEN", typeof(UnityEngine.UI.Image)).gameObject;
        black.SetActive(false);
        TextMeshProUGUI warning = (TextMeshProUGUI)Child(black, "warningText", typeof(TextMeshProUGUI));
        typeof(ControllerDisconnect).GetField("warningText", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(disconnect, warning);
    }

    // STEAMVR: the generated actions bound to the controls, and the game's buttons they press in the menus (the directions also in walking).
    static void BuildSteamVR(ControlManager _controls)
    {
        _controls.useSteamVR = true;
        _controls.s_up = Action("north");
        _controls.s_down = Action("south");
        _controls.s_left = Action("west");
        _controls.s_right = Action("east");
        _controls.s_start = Action("start");
        _controls.s_escape = Action("escape");
        _controls.s_skills = Action("skills");
        _controls.s_a = Action("A");
        _controls.s_b = Action("B");
        _controls.s_x = Action("X");
        _controls.s_y = Action("Y");
        _controls.s_triggerL = Action("triggerLeft");
        _controls.s_triggerR = Action("triggerRight");
        _controls.myVRController = new ControlManager.ManualController { controllerName = "steamvr" };
        foreach (string button in new[] { "backspaceleft", "brainleft", "enterright", "brainright", "hear", "map", "entersingleright", "backspaceright",
            "escapeleft", "startjoypad", "skills", "up_left", "down_left", "left_left", "right_left" })
        {
            ControlManager.ManualButtons manual = new ControlManager.ManualButtons { vrButtonName = button };
            manual.allSimpleControlContexts.Add(new ControlManager.ControlContext { context = "menu" });
            if (button.EndsWith("_left")) manual.allSimpleControlContexts.Add(new ControlManager.ControlContext { context = "moving" });
            _controls.myVRController.allManualButtons.Add(manual);
        }
    }

    static SteamVR_Action_Boolean Action(string _name)
    {
        return SteamVR_Input.GetActionFromPath<SteamVR_Action_Boolean>("/actions/default/in/" + _name);
    }

    // VIRTUAL KEYBOARD: the key rows of each language, the key prefabs it spawns and the pointer it steers.
    static void BuildVirtualKeyboard(VirtualKeyboard _keyboard)
    {
        _keyboard.spacer = 1f;
        _keyboard.transform.position = new Vector3(0f, -2f, 10f);
        _keyboard.allLanguageKeyboards.Add(Keyboard("ENG", "qwertyuiop", "asdfghjkl", "zxcvbnm"));
        _keyboard.allLanguageKeyboards.Add(Keyboard("SPA", "qwertyuiop", "asdfghjklñ", "zxcvbnm"));
        _keyboard.keyPrefab = Key("VKEY");
        _keyboard.keyPrefabEnter = Key("VKEYENTER");
        _keyboard.keyPrefabSkill = Key("VKEYSKILL");
        _keyboard.rigidPointerPrefab = Prefab("VKPOINTER", typeof(Rigidbody2D));
        _keyboard.rigidPointerPrefab.GetComponent<Rigidbody2D>().drag = 5f;
        _keyboard.rigidSpeed = 0.1f;
        _keyboard.maxResetDistance = 2f;
        MiniJoypad enter = (MiniJoypad)Child(_keyboard.gameObject, "VKENTERHINT", typeof(MiniJoypad));
        enter.keyName = "enter";
        _keyboard.myMiniJoypads.Add(enter);
    }

    static VirtualKeyboard.LanguageKeyboard Keyboard(string _language, params string[] _rows)
    {
        VirtualKeyboard.LanguageKeyboard keyboard = new VirtualKeyboard.LanguageKeyboard { language = _language, containerScale = 1f };
        foreach (string row in _rows)
        {
            VirtualKeyboard.RowList keys = new VirtualKeyboard.RowList();
            foreach (char c in row)
            {
                keys.allKeyNamesRow.Add(c.ToString());
            }
            keyboard.allRows.Add(keys);
        }
        return keyboard;
    }

    // A key: its mesh, its letter, the detector a mouse ray hits and the five walls that keep the pointer on the keyboard's edge.
    static GameObject Key(string _name)
    {
        VirtualKey key = (VirtualKey)Prefab(_name, typeof(VirtualKey)).GetComponent(typeof(VirtualKey));
        key.myText = (TextMeshPro)Child(key.gameObject, "vkey", typeof(TextMeshPro));
        key.myText.gameObject.layer = LayerMask.NameToLayer("UI");
        BoxCollider detector = (BoxCollider)Child(key.gameObject, "VKDETECTOR", typeof(BoxCollider));
        detector.tag = "VKDetector";
        detector.size = new Vector3(0.9f, 0.9f, 0.1f);
        for (int i = 0; i < 5; i++)
        {
            key.allBlockerWalls.Add(Child(key.gameObject, "WALL" + i, typeof(BoxCollider)).gameObject);
        }
        return key.gameObject;
    }
}
