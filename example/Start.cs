// The start: plays Unity's part for the game's scripts (boot, scenes, frames, keyboard, the visible texts).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using TMPro;
using UnityEngine;

public static class GameStart
{
    /// <summary>
    /// Short names for keys in &lt;...&gt; tokens. Any other name is parsed as a KeyCode ignoring
    /// case, so "&lt;a&gt;" presses KeyCode.A.
    /// </summary>
    public static readonly Dictionary<string, KeyCode> allKeys = new Dictionary<string, KeyCode>
    {
        { "enter", KeyCode.Return }, { "backspace", KeyCode.Backspace }, { "esc", KeyCode.Escape }, { "tab", KeyCode.Tab },
        { "space", KeyCode.Space }, { "up", KeyCode.UpArrow }, { "down", KeyCode.DownArrow }, { "left", KeyCode.LeftArrow },
        { "right", KeyCode.RightArrow }, { "ctrl", KeyCode.LeftControl }, { "delete", KeyCode.Delete }
    };

    // Boots the game as Unity does: the game's [RuntimeInitializeOnLoadMethod] methods, with its scenes registered.
    public static void Boot(string _dataFolder)
    {
        // Host and Rewired state are reset first, so a second Boot starts from nothing.
        UnityHost.Reset();
        Rewired.ReInput.Reset();
        // persistentDataPath is the given folder and dataPath is its Data subfolder.
        // CreateDirectory does nothing if the folder already exists.
        Application.persistentDataPath = _dataFolder;
        Application.dataPath = Path.Combine(_dataFolder, "Data");
        Directory.CreateDirectory(Application.dataPath);
        foreach (string file in new[] { "BuildSettings.txt", "LocalSettings.txt" })
        {
            // Copies happen only for missing files, so settings saved by an earlier run are kept.
            if (!File.Exists(Path.Combine(Application.dataPath, file))) File.Copy(Path.Combine(Scenes.dataFolder, file), Path.Combine(Application.dataPath, file));
        }
        // Resources and scenes are set up before any of the game's init methods are invoked.
        UnityHost.resourcesPath = Scenes.dataFolder;
        Scenes.Register();
        // Scans every static method, public or not, of every type in the game's assembly. Matches
        // are invoked with no arguments, in whatever order reflection lists them.
        foreach (MethodInfo m in typeof(GameManager).Assembly.GetTypes().SelectMany(_t => _t.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic)))
        {
            if (m.IsDefined(typeof(RuntimeInitializeOnLoadMethodAttribute))) m.Invoke(null, null);
        }
    }

    public static void Frames(int _count)
    {
        // Stops early once the game quits. For example, Frames(10) runs only 3 steps if the third
        // step starts quitting.
        for (int i = 0; i < _count && !UnityHost.IsQuitting; i++) UnityHost.Step();
    }

    // One line of input: typed text, with keys and commands in angle brackets. Returns false on <quit>.
    public static bool Run(string _line, TextWriter _out)
    {
        // The capturing group keeps the tags. "ab<enter>c" splits to "ab", "<enter>", "c", and a
        // line that is only "<enter>" also yields empty strings around it, which type nothing.
        foreach (string token in System.Text.RegularExpressions.Regex.Split(_line, "(<[^>]*>)"))
        {
            if (token.StartsWith("<") && token.EndsWith(">"))
            {
                // Arguments are split on single spaces. "<wait 30>" steps 30 frames.
                string[] words = token.Trim('<', '>').Split(' ');
                if (words[0] == "quit") return false;
                if (words[0] == "wait") Frames(int.Parse(words[1]));
                else if (words[0] == "screen") foreach (string l in Screen()) _out.WriteLine(l);
                else if (words[0] == "joysticks") Rewired.ReInput.SetJoystickCount(int.Parse(words[1]));
                else if (words[0] == "mouse") Input.mousePosition = new Vector3(float.Parse(words[1]), float.Parse(words[2]), 0f);
                else if (words[0] == "click") UnityHost.Components.OfType<UnityEngine.UI.Selectable>().FirstOrDefault(_s => _s.name == words[1] && _s.interactable && _s.isActiveAndEnabled)?.Click();
                else if (words[0] == "joy" && words.Length > 2) Rewired.ReInput.players.GetPlayer(0).SetAxis(words[1], float.Parse(words[2], System.Globalization.CultureInfo.InvariantCulture));
                else if (words[0] == "joy")
                {
                    Rewired.ReInput.players.GetPlayer(0).SetButton(words[1], true);
                    Frames(1);
                    Rewired.ReInput.players.GetPlayer(0).SetButton(words[1], false);
                }
                else if (words[0] == "vr")
                {
                    // A VR button is held for six frames, then released.
                    Valve.VR.SteamVR_Action_Boolean action = Valve.VR.SteamVR_Input.GetActionFromPath<Valve.VR.SteamVR_Action_Boolean>("/actions/default/in/" + words[1]);
                    Valve.VR.SteamVR.active = true;
                    action.SetState(Valve.VR.SteamVR_Input_Sources.Any, true);
                    Frames(6);
                    action.SetState(Valve.VR.SteamVR_Input_Sources.Any, false);
                }
                else if (words[0] == "twitch") TwitchChatServer.Start();
                else if (words[0] == "chat")
                {
                    // "<chat viewer: hello all>" sends "hello all" from "viewer", with the colon
                    // trimmed off the name.
                    TwitchChatServer.Say(words[1].TrimEnd(':'), string.Join(" ", words.Skip(2)));
                    Frames(1);
                }
                else if (words[0] == "say")
                {
                    UnityEngine.Windows.Speech.DictationRecognizer.Hear(string.Join(" ", words.Skip(1)));
                    Frames(1);
                }
                else
                {
                    // "<up*3>" presses Up in three separate frames. "<ctrl+enter>" presses both
                    // keys in the same frame.
                    string[] held = words[0].Split('*');
                    for (int i = 0; i < (held.Length > 1 ? int.Parse(held[1]) : 1); i++)
                    {
                        foreach (string key in held[0].Split('+')) Input.Press(allKeys.TryGetValue(key, out KeyCode k) ? k : Enum.Parse<KeyCode>(key, true));
                        Frames(1);
                    }
                }
            }
            else
            {
                foreach (char c in token)
                {
                    // Each character is typed in a frame of its own.
                    Input.Type(c.ToString());
                    Frames(1);
                }
            }
            // Checked after every token, so the rest of the line is dropped once the game quits.
            if (UnityHost.IsQuitting) return false;
        }
        return true;
    }

    // The stand-in renderer: where the main camera (or a camera drawn over it, of greater depth) stands and looks (world x, z; north is +z),
    // then every active, non-empty text that is not scaled away, transparent, moved off the screen (on a canvas) or out of that camera's view
    // (a world text on the Default layer); a greyed-out text is marked "(dim)".
    public static List<string> Screen()
    {
        List<string> all = new List<string>();
        Camera view = Camera.main;
        foreach (Camera c in UnityEngine.Object.FindObjectsOfType<Camera>())
        {
            // A camera can only replace the main camera if the main camera exists. With no main
            // camera, there is no view, no frustum and no view lines.
            if (view && c.isActiveAndEnabled && c.depth > view.depth) view = c;
        }
        Plane[] frustum = view ? GeometryUtility.CalculateFrustumPlanes(view) : null;
        if (view)
        {
            Vector3 at = view.transform.position;
            // Yaw is rounded to a quarter turn: 90 gives index 1, "E", and 350 gives round(3.89) =
            // 4, which % 4 makes "N". Adding 0 prints -0 as 0.
            all.Add("view: (" + (Math.Round(at.x) + 0) + ", " + (Math.Round(at.z) + 0) + ") facing " + "NESW"[(int)Math.Round(view.transform.eulerAngles.y / 90f) % 4]);
            all.Add("camera: field of view " + view.fieldOfView + (Shader.allGlobals.TryGetValue("EnviroTint", out object tint) ? ", tint " + tint : ""));
        }
        all.Add("resolution: " + UnityEngine.Screen.width + " x " + UnityEngine.Screen.height + ", buffers " + Math.Round(ScalableBufferManager.widthScaleFactor * 100f) + "%");
        foreach (Component c in UnityHost.Components)
        {
            // Only UI Graphics count, and TMP texts are Graphics. Each must be active in the
            // hierarchy and enabled.
            if (!(c is UnityEngine.UI.Graphic g) || !c.gameObject.activeInHierarchy || !g.enabled) continue;
            string text = c is TMP_Text t ? t.text : c is UnityEngine.UI.Text u ? u.text : null;
            Vector3 scale = c.transform.lossyScale, offset = c.transform.position - c.transform.root.position;
            // A world text is off screen only when it is on layer 0 and its one-unit box is
            // outside the frustum. A canvas text is off screen when its offset from its root
            // exceeds the screen size, e.g. x offset 3000 on a 1920-wide screen.
            bool isOffScreen = c is TextMeshPro ? c.gameObject.layer == 0 && frustum != null && !GeometryUtility.TestPlanesAABB(frustum, new Bounds(c.transform.position, Vector3.one))
                : Math.Abs(offset.x) > UnityEngine.Screen.width || Math.Abs(offset.y) > UnityEngine.Screen.height;
            if (string.IsNullOrWhiteSpace(text) || Math.Abs(scale.x * scale.y) < 0.01f || g.color.a < 0.05f || isOffScreen) continue;
            // A text is marked dim when its brightest colour channel is below 0.75.
            all.Add(c.name + ": " + text.Replace("\n", " / ") + (Math.Max(g.color.r, Math.Max(g.color.g, g.color.b)) < 0.75f ? " (dim)" : ""));
        }
        return all;
    }
}
