// Stand-in for Rewired: no device here; the start feeds each player's actions and the joystick count.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Rewired
{
    public class Player
    {
        public Dictionary<string, float> allValues = new Dictionary<string, float>();
        public Dictionary<string, int> allChangeFrames = new Dictionary<string, int>();

        // Host: set between frames, for the next frame (as Input.Press).
        public void SetButton(string _action, bool _isPressed)
        {
            SetAxis(_action, _isPressed ? 1f : 0f);
        }

        public void SetAxis(string _action, float _value)
        {
            if ((GetAxis(_action) != 0f) != (_value != 0f))
            {
                allChangeFrames[_action] = Time.frameCount + 1;
            }
            allValues[_action] = _value;
        }

        public float GetAxis(string _action)
        {
            return allValues.TryGetValue(_action, out float value) ? value : 0f;
        }

        public bool GetButton(string _action)
        {
            return GetAxis(_action) != 0f || IsKeyed(_action, Input.GetKey);
        }

        public bool GetButtonDown(string _action)
        {
            return GetAxis(_action) != 0f && allChangeFrames.TryGetValue(_action, out int frame) && frame == Time.frameCount || IsKeyed(_action, Input.GetKeyDown);
        }

        // The keyboard, through the input manager's keyboard map.
        static bool IsKeyed(string _action, Func<KeyCode, bool> _isDown)
        {
            return ReInput.keyboardMap.TryGetValue(_action, out KeyCode[] keys) && Array.Exists(keys, _k => _isDown(_k));
        }
    }

    /// <summary>
    /// An empty component in this stub. Rewired's own InputManager is the component that sets up
    /// its input system.
    /// </summary>
    public class InputManager : MonoBehaviour { }
    public class ControllerStatusChangedEventArgs : EventArgs { }

    public static class ReInput
    {
        public static PlayerHelper players = new PlayerHelper();
        public static ControllerHelper controllers = new ControllerHelper();
        // Host: the keyboard map that Rewired's editor data holds (action -> keys).
        public static Dictionary<string, KeyCode[]> keyboardMap = new Dictionary<string, KeyCode[]>();
        public static event Action<ControllerStatusChangedEventArgs> ControllerConnectedEvent;
        public static event Action<ControllerStatusChangedEventArgs> ControllerDisconnectedEvent;

        // Host: a fresh start: no players, no joysticks, nobody listening.
        public static void Reset()
        {
            players.allPlayers.Clear();
            controllers.joystickCount = 0;
            ControllerConnectedEvent = null;
            ControllerDisconnectedEvent = null;
        }

        // Host: plugs or unplugs joysticks one at a time, raising one event each.
        public static void SetJoystickCount(int _count)
        {
            while (controllers.joystickCount != _count)
            {
                bool isConnecting = _count > controllers.joystickCount;
                controllers.joystickCount += isConnecting ? 1 : -1;
                try
                {
                    (isConnecting ? ControllerConnectedEvent : ControllerDisconnectedEvent)?.Invoke(new ControllerStatusChangedEventArgs());
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
        }

        public class PlayerHelper
        {
            public List<Player> allPlayers = new List<Player>();

            /// <summary>
            /// Creates players on demand up to the id, so any id gives a player. In Rewired, the
            /// set of players comes from its editor data.
            /// </summary>
            public Player GetPlayer(int _id)
            {
                while (allPlayers.Count <= _id)
                {
                    allPlayers.Add(new Player());
                }
                return allPlayers[_id];
            }
        }

        public class ControllerHelper
        {
            /// <summary>
            /// A plain field that only SetJoystickCount and Reset change. Rewired reports the
            /// joysticks actually connected.
            /// </summary>
            public int joystickCount;
        }
    }
}
namespace Rewired.ComponentControls.Effects { public static class ImportOnly { } }
namespace Rewired.UI.ControlMapper { public class ControlMapper : MonoBehaviour { } }
namespace Rewired.Platforms { public static class ImportOnly { } }
namespace Rewired.Integration.UnityUI { public static class ImportOnly { } }
namespace Rewired.Demos { public static class ImportOnly { } }
namespace Rewired.ControllerExtensions { public static class ImportOnly { } }
