// Stand-in for UnityEngine's rendering, audio, physics, animation, particles and UI modules (plain: stores what is set).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Renderer : Component { }
    public class MeshRenderer : Renderer { }
    public class SkinnedMeshRenderer : Renderer { }
    public class TrailRenderer : Renderer { }
    public class Material : Object { }
    public class Shader : Object { }
    public class Texture : Object { }
    public class Texture2D : Texture { }
    public class RenderTexture : Texture { }
    public class Sprite : Object { }
    public class Camera : Behaviour { }
    public class Light : Behaviour { }
    public class Projector : Behaviour { }
    public class Canvas : Behaviour { }
    public class AudioClip : Object { }
    public class AudioSource : Behaviour { }
    public enum AudioRolloffMode { Logarithmic, Linear, Custom }
    public class ParticleSystem : Component { }
    public class Rigidbody : Component { }
    public class Rigidbody2D : Component { }
    public class Collider : Component { }
    public class BoxCollider : Collider { }
    public class FixedJoint : Component { }
    public class Animator : Behaviour { }
    public class AnimationCurve { }
    public enum RenderingPath { UsePlayerSettings = -1, VertexLit, Forward, DeferredLighting, DeferredShading }
    [Flags] public enum DepthTextureMode { None = 0, Depth = 1, DepthNormals = 2, MotionVectors = 4 }
}

namespace UnityEngine.UI
{
    public class Graphic : Behaviour { }
    public class Image : Graphic { }
    public class RawImage : Graphic { }
    public class Text : Graphic { }
    public class InputField : Behaviour { }
    public class HorizontalLayoutGroup : Behaviour { }
    public class GridLayoutGroup : Behaviour { }
    public class GraphicRaycaster : Behaviour { }
    public class Toggle : Behaviour { }
    public class Button : Behaviour { }
}

namespace UnityEngine.EventSystems
{
    public class EventSystem : Behaviour { }
}

namespace UnityEngine.Audio
{
    public class AudioMixer : Object { }
    public class AudioMixerGroup : Object { }
}

namespace UnityEngine.Rendering { public class Dummy_Rendering { } }
namespace UnityEngine.Rendering.PostProcessing
{
    public class PostProcessLayer : Behaviour { public enum Antialiasing { None, FastApproximateAntialiasing, SubpixelMorphologicalAntialiasing, TemporalAntialiasing } }
    public class PostProcessEffectSettings : Object { }
}
namespace UnityEngine.AI { public class Dummy_AI { } }
namespace UnityEngine.Events { public class Dummy_Events { } }
namespace UnityEngine.Scripting { public class Dummy_Scripting { } }
namespace UnityEngine.PlayerLoop { public class Dummy_PlayerLoop { } }
namespace UnityEngine.Pool { public class Dummy_Pool { } }
namespace UnityEngine.Networking { public class Dummy_Networking { } }
namespace UnityEngine.UIElements { public class Dummy_UIElements { } }

namespace TMPro
{
    public class TMP_Text : UnityEngine.UI.Graphic { }
    public class TextMeshPro : TMP_Text { }
    public class TextMeshProUGUI : TMP_Text { }
    public class TMP_InputField : UnityEngine.Behaviour { }
    public class TMP_Dropdown : UnityEngine.Behaviour { }
}
