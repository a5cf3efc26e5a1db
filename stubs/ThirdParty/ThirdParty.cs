// Stand-in for the third-party assets the game uses (Rewired, SteamVR, Steamworks.NET, HighlightingSystem, Beautify, AtmosphericHeightFog, Camera Filter Pack, CalmWater, Whisper).
using System;
using UnityEngine;

namespace Rewired
{
    public class Player { }
    public class InputManager : MonoBehaviour { }
    public class ControllerStatusChangedEventArgs : EventArgs { }
    public static class ReInput { }
}
namespace Rewired.ComponentControls.Effects { public class Dummy_Effects { } }
namespace Rewired.UI.ControlMapper { public class ControlMapper { } }
namespace Rewired.Platforms { public class Dummy_Platforms { } }
namespace Rewired.Integration.UnityUI { public class Dummy_UnityUI { } }
namespace Rewired.Demos { public class Dummy_Demos { } }
namespace Rewired.ControllerExtensions { public class Dummy_ControllerExtensions { } }

namespace Valve.VR
{
    public class SteamVR_Action { }
    public class SteamVR_Action_Boolean : SteamVR_Action { }
    public class SteamVR_Action_Single : SteamVR_Action { }
    public class SteamVR_Action_Vector2 : SteamVR_Action { }
    public class SteamVR_Action_Vector3 : SteamVR_Action { }
    public class SteamVR_Action_Pose : SteamVR_Action { }
    public class SteamVR_Action_Skeleton : SteamVR_Action { }
    public class SteamVR_Action_Vibration : SteamVR_Action { }
    public class SteamVR_ActionSet { }
    public enum SteamVR_Input_Sources { Any }
    public static class SteamVR_Input { }
}
namespace Valve.VR.InteractionSystem { public class Dummy_InteractionSystem { } }

namespace Steamworks
{
    public static class SteamUserStats { }
    public static class SteamUtils { }
}
public class SteamManager : MonoBehaviour { }

namespace HighlightingSystem
{
    public class Highlighter : MonoBehaviour { }
    public class HighlightingRenderer : MonoBehaviour { }
}
namespace BeautifyEffect { public class Beautify : MonoBehaviour { } }
namespace AtmosphericHeightFog { public class HeightFogGlobal : MonoBehaviour { } }
namespace CalmWater { public class CameraDepthMode : MonoBehaviour { } }
namespace Whisper { public class WhisperManager : MonoBehaviour { } }
public class CameraFilterPack_Blur_Radial_Fast : MonoBehaviour { }
public class CameraFilterPack_Distortion_FishEye : MonoBehaviour { }
