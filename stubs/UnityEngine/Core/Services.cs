// Stand-in for UnityEngine's host services: Time, Input, KeyCode, Application, Debug, Screen, Cursor, Resources, TextAsset, SplashScreen.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public static class Time
    {
        public static float deltaTime, unscaledDeltaTime, time, unscaledTime, timeScale = 1f;
        public static int frameCount;
    }

    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32, Plus = 43, Minus = 45,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z, Delete = 127,
        Keypad0 = 256, Keypad1, Keypad2, Keypad3, Keypad4, Keypad5, Keypad6, Keypad7, Keypad8, Keypad9, KeypadEnter = 271,
        UpArrow = 273, DownArrow, RightArrow, LeftArrow,
        F1 = 282, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12,
        RightShift = 303, LeftShift, RightControl, LeftControl, RightAlt, LeftAlt, Mouse0 = 323, Mouse1, Mouse2
    }

    public static class Input
    {
        static HashSet<KeyCode> allDown = new HashSet<KeyCode>(), allNext = new HashSet<KeyCode>();
        static string myNextString = "";
        public static Dictionary<string, float> allAxes = new Dictionary<string, float>();
        public static Vector3 mousePosition;
        public static string inputString { get; private set; } = "";
        public static bool anyKeyDown { get { return allDown.Count > 0 || inputString.Length > 0; } }
        /// <summary>
        /// A key set by Press is down only for the one frame after NextFrame, so GetKey and
        /// GetKeyDown agree here, while Unity's GetKey stays true for as long as the key is held.
        /// </summary>
        public static bool GetKey(KeyCode _key) { return allDown.Contains(_key); }
        /// <summary>
        /// The name is read as a KeyCode member name in any case, so an unknown name gives false,
        /// while Unity reads its own key names, such as "left shift", and throws on an unknown one.
        /// </summary>
        public static bool GetKey(string _name) { return Enum.TryParse(_name, true, out KeyCode k) && GetKey(k); }
        public static bool GetKeyDown(KeyCode _key) { return allDown.Contains(_key); }
        public static bool GetMouseButton(int _button) { return GetKey(KeyCode.Mouse0 + _button); }
        public static bool GetMouseButtonDown(int _button) { return GetKey(KeyCode.Mouse0 + _button); }
        /// <summary>
        /// An axis never put in allAxes reads 0, while Unity throws for an axis not set up in its
        /// input settings.
        /// </summary>
        public static float GetAxis(string _name) { return allAxes.TryGetValue(_name, out float v) ? v : 0f; }

        // HOST: a key pressed (or text typed) now is down during the next frame only.
        public static void Press(KeyCode _key)
        {
            allNext.Add(_key);
            if (_key == KeyCode.Backspace) myNextString += "\b";
            if (_key == KeyCode.Return || _key == KeyCode.KeypadEnter) myNextString += "\n";
        }
        public static void Type(string _text)
        {
            myNextString += _text;
            foreach (char c in _text)
            {
                char l = char.ToLowerInvariant(c);
                if (l >= 'a' && l <= 'z') allNext.Add(KeyCode.A + (l - 'a'));
                else if (l >= '0' && l <= '9') allNext.Add(KeyCode.Alpha0 + (l - '0'));
                else if (l == ' ') allNext.Add(KeyCode.Space);
            }
        }
        internal static void NextFrame()
        {
            allDown = allNext;
            allNext = new HashSet<KeyCode>();
            inputString = myNextString;
            myNextString = "";
        }
        internal static void Reset()
        {
            allDown.Clear();
            allNext.Clear();
            allAxes.Clear();
            inputString = myNextString = "";
            mousePosition = Vector3.zero;
        }
    }

    public enum RuntimePlatform { OSXPlayer = 1, WindowsPlayer = 2, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13, WebGLPlayer = 17, PS4 = 25, XboxOne = 27, Switch = 32, GameCoreXboxSeries = 36, GameCoreXboxOne = 37, PS5 = 38 }
    public enum SystemLanguage { English = 10, Spanish = 34 }

    public static class Application
    {
        public static string dataPath = ".", persistentDataPath = ".", version = "1.0";
        public static RuntimePlatform platform = RuntimePlatform.WindowsPlayer;
        public static SystemLanguage systemLanguage = SystemLanguage.English;
        public static int targetFrameRate = -1;
        public static bool isPlaying = true, isQuitting;
        public static void Quit() { isQuitting = true; }
        public static void OpenURL(string _url) { Debug.Log("OpenURL: " + _url); }
    }

    public static class Debug
    {
        public static void Log(object _message) { UnityHost.log(_message == null ? "Null" : _message.ToString()); }
        public static void LogWarning(object _message) { Log(_message); }
        public static void LogError(object _message) { Log(_message); }
        public static void LogException(Exception _exception)
        {
            string at = _exception.StackTrace?.Split('\n').Select(_l => _l.Trim()).FirstOrDefault(_l => !_l.StartsWith("at System.") && !_l.StartsWith("at UnityEngine."));
            Log(_exception.GetType().Name + ": " + _exception.Message + (at == null ? "" : " " + at));
        }
        public static void Break() { }
        public static void ClearDeveloperConsole() { }
    }

    public enum FullScreenMode { ExclusiveFullScreen, FullScreenWindow, MaximizedWindow, Windowed }
    public struct Resolution
    {
        public int width, height;
        public override string ToString() { return width + " x " + height; }
    }

    public static class Screen
    {
        public static int width = 1920, height = 1080;
        public static bool fullScreen = true;
        public static FullScreenMode fullScreenMode = FullScreenMode.FullScreenWindow;
        public static Resolution currentResolution { get { return new Resolution { width = width, height = height }; } }
        /// <summary>
        /// The size changes at once, while Unity applies it when the current frame ends.
        /// </summary>
        public static void SetResolution(int _width, int _height, bool _fullscreen) { SetResolution(_width, _height, _fullscreen ? FullScreenMode.FullScreenWindow : FullScreenMode.Windowed); }
        public static void SetResolution(int _width, int _height, FullScreenMode _mode)
        {
            width = _width;
            height = _height;
            fullScreenMode = _mode;
            fullScreen = _mode != FullScreenMode.Windowed;
        }
    }

    public enum CursorLockMode { None, Locked, Confined }
    public static class Cursor
    {
        public static bool visible = true;
        public static CursorLockMode lockState;
    }

    public class TextAsset : Object
    {
        public string text;
        public TextAsset(string _text) { text = _text; }
        public long dataSize { get { return System.Text.Encoding.UTF8.GetByteCount(text ?? ""); } }
    }

    public static class Resources
    {
        public static T[] LoadAll<T>(string _path) where T : Object
        {
            List<T> all = new List<T>();
            string dir = Path.Combine(UnityHost.resourcesPath, _path);
            if (typeof(T).IsAssignableFrom(typeof(TextAsset)) && Directory.Exists(dir))
            {
                foreach (string file in Directory.GetFiles(dir))
                {
                    if (file.EndsWith(".meta")) continue;
                    all.Add((T)(Object)new TextAsset(File.ReadAllText(file)) { name = Path.GetFileNameWithoutExtension(file) });
                }
            }
            return all.ToArray();
        }
        public static T[] FindObjectsOfTypeAll<T>() where T : Object { return UnityHost.FindAll<T>(true).ToArray(); }
        /// <summary>
        /// Nothing is unloaded; the returned operation is already done.
        /// </summary>
        public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation { isDone = true }; }
    }
}

namespace UnityEngine.Rendering
{
    public static class SplashScreen
    {
        public static bool isFinished = true;
        public static void Draw() { }
    }
}
