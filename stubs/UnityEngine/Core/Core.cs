// Stand-in for UnityEngine's object model (Object, Component, Behaviour, MonoBehaviour, GameObject, Transform).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Object
    {
        public string name;
        public static implicit operator bool(Object _obj) { return !ReferenceEquals(_obj, null); }
    }

    public class Component : Object
    {
        public GameObject gameObject;
        public Transform transform;
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour
    {
    }

    public class GameObject : Object
    {
        public Transform transform;
    }

    public class Transform : Component
    {
    }

    public class RectTransform : Transform
    {
    }

    public struct Vector2 { public float x, y; }
    public struct Vector3 { public float x, y, z; }
    public struct Vector4 { public float x, y, z, w; }
    public struct Quaternion { public float x, y, z, w; }
    public struct Color { public float r, g, b, a; }
    public static class Mathf { }

    public class HeaderAttribute : Attribute { public HeaderAttribute(string _header) { } }
    public class HideInInspectorAttribute : Attribute { }
    public class SpaceAttribute : Attribute { public SpaceAttribute() { } public SpaceAttribute(float _height) { } }
    public class RangeAttribute : Attribute { public RangeAttribute(float _min, float _max) { } }
    public class SerializeField : Attribute { }
    public class ContextMenu : Attribute { public ContextMenu(string _name) { } }
    public class RuntimeInitializeOnLoadMethodAttribute : Attribute { public RuntimeInitializeOnLoadMethodAttribute() { } public RuntimeInitializeOnLoadMethodAttribute(RuntimeInitializeLoadType _type) { } }
}

namespace UnityEngine
{
    public enum RuntimeInitializeLoadType { AfterSceneLoad, BeforeSceneLoad, AfterAssembliesLoaded, BeforeSplashScreen, SubsystemRegistration }
    public class TextAsset : Object { }
    public class Debug { }
    public static class Random { }
    public class GraphicsBuffer { }
}
namespace UnityEditor { }
