// Stand-in for UnityEngine's object model: Object, Component, Behaviour, MonoBehaviour, GameObject and the inspector attributes.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Object
    {
        string myName;
        internal bool isDestroyed;

        public virtual string name { get { return myName; } set { myName = value; } }

        static bool IsNull(Object _obj) { return ReferenceEquals(_obj, null) || _obj.isDestroyed; }
        public static implicit operator bool(Object _obj) { return !IsNull(_obj); }
        public static bool operator ==(Object _a, Object _b) { bool a = IsNull(_a), b = IsNull(_b); return a || b ? a && b : ReferenceEquals(_a, _b); }
        public static bool operator !=(Object _a, Object _b) { return !(_a == _b); }
        public override bool Equals(object _other) { return _other is Object o ? this == o : _other == null && isDestroyed; }
        public override int GetHashCode() { return base.GetHashCode(); }
        public override string ToString() { return name + " (" + GetType().FullName + ")"; }
        internal Object ShallowCopy() { return (Object)MemberwiseClone(); }

        public static T Instantiate<T>(T _original) where T : Object { return (T)UnityHost.Clone(_original, null); }
        public static T Instantiate<T>(T _original, Transform _parent) where T : Object { return (T)UnityHost.Clone(_original, _parent); }
        public static void Destroy(Object _obj) { UnityHost.Destroy(_obj); }
        public static void DontDestroyOnLoad(Object _obj)
        {
            GameObject g = _obj as GameObject ?? (_obj as Component)?.gameObject;
            if (g) g.transform.root.gameObject.isKept = true;
        }
        public static T FindObjectOfType<T>(bool _includeInactive = false) where T : Object
        {
            List<T> all = UnityHost.FindAll<T>(_includeInactive);
            return all.Count > 0 ? all[0] : null;
        }
        public static T[] FindObjectsOfType<T>(bool _includeInactive = false) where T : Object { return UnityHost.FindAll<T>(_includeInactive).ToArray(); }
    }

    public class Component : Object
    {
        internal GameObject myGameObject;
        internal bool isAwake, isStartCalled, isEnabledCalled;

        public GameObject gameObject { get { return myGameObject; } }
        public Transform transform { get { return myGameObject?.transform; } }
        public override string name { get { return myGameObject ? myGameObject.name : base.name; } set { if (myGameObject) myGameObject.name = value; else base.name = value; } }
        public string tag { get { return myGameObject.tag; } set { myGameObject.tag = value; } }
        public T GetComponent<T>() { return myGameObject.GetComponent<T>(); }
        public Component GetComponent(Type _type) { return myGameObject.GetComponent(_type); }
        public T GetComponentInChildren<T>(bool _includeInactive = false) { return myGameObject.GetComponentInChildren<T>(_includeInactive); }
        public T[] GetComponentsInChildren<T>(bool _includeInactive = false) { return myGameObject.GetComponentsInChildren<T>(_includeInactive); }
        public T GetComponentInParent<T>() { return myGameObject.GetComponentInParent<T>(); }
    }

    public class Behaviour : Component
    {
        internal bool isEnabled = true;

        public bool enabled
        {
            get { return isEnabled; }
            set { if (isEnabled != value) { isEnabled = value; UnityHost.Refresh(this); } }
        }
        public bool isActiveAndEnabled { get { return isEnabled && isAwake && gameObject.activeInHierarchy; } }
    }

    public class MonoBehaviour : Behaviour
    {
        public static void print(object _message) { Debug.Log(_message); }
        public Coroutine StartCoroutine(IEnumerator _routine) { return UnityHost.StartCoroutine(this, _routine, null); }
        public Coroutine StartCoroutine(string _methodName) { return StartCoroutine(_methodName, null); }
        public Coroutine StartCoroutine(string _methodName, object _arg)
        {
            object[] args = _arg == null ? new object[0] : new object[] { _arg };
            IEnumerator routine = UnityHost.Call(this, _methodName, args) as IEnumerator;
            return routine == null ? null : UnityHost.StartCoroutine(this, routine, _methodName);
        }
        public void StopCoroutine(string _methodName) { UnityHost.StopCoroutines(this, _co => _co.myName == _methodName); }
        public void StopCoroutine(IEnumerator _routine) { UnityHost.StopCoroutines(this, _co => _co.myRoutine == _routine); }
        public void StopCoroutine(Coroutine _routine) { UnityHost.StopCoroutines(this, _co => _co == _routine); }
        public void Invoke(string _methodName, float _time) { UnityHost.AddInvoke(this, _methodName, _time, 0f); }
        public void InvokeRepeating(string _methodName, float _time, float _repeatRate) { UnityHost.AddInvoke(this, _methodName, _time, _repeatRate); }
    }

    public class GameObject : Object
    {
        internal List<Component> allComponents = new List<Component>();
        internal Transform myTransform;
        internal bool isSelfActive = true, isKept;
        /// <summary>
        /// A plain field that takes any string, while Unity's tag throws when set to a tag that is
        /// not defined; layer likewise takes any int here, where Unity rejects values outside 0 to
        /// 31.
        /// </summary>
        public string tag = "Untagged";
        public int layer;

        public GameObject() : this("New Game Object") { }
        public GameObject(string _name) : this(_name, typeof(Transform)) { }
        internal GameObject(string _name, Type _transformType)
        {
            name = _name;
            myTransform = (Transform)Activator.CreateInstance(_transformType);
            myTransform.myGameObject = this;
            allComponents.Add(myTransform);
            UnityHost.Register(this);
            UnityHost.Register(myTransform);
        }

        public Transform transform { get { return myTransform; } }
        public GameObject gameObject { get { return this; } }
        public bool activeSelf { get { return isSelfActive; } }
        public bool activeInHierarchy { get { return isSelfActive && (myTransform.myParent == null || myTransform.myParent.myGameObject.activeInHierarchy); } }

        public void SetActive(bool value)
        {
            if (value == isSelfActive) return;
            bool was = activeInHierarchy;
            isSelfActive = value;
            UnityHost.ActiveChanged(this, was);
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
        public Component AddComponent(Type _type)
        {
            if (typeof(Transform).IsAssignableFrom(_type)) return myTransform.ReplaceWith(_type);
            Component c = (Component)Activator.CreateInstance(_type, true);
            c.myGameObject = this;
            allComponents.Add(c);
            UnityHost.Register(c);
            if (activeInHierarchy) UnityHost.Activate(c);
            return c;
        }

        public T GetComponent<T>()
        {
            foreach (Component c in allComponents) if (c is T t && !c.isDestroyed) return t;
            return default;
        }
        public Component GetComponent(Type _type)
        {
            foreach (Component c in allComponents) if (_type.IsInstanceOfType(c) && !c.isDestroyed) return c;
            return null;
        }
        public T GetComponentInChildren<T>(bool _includeInactive = false)
        {
            T[] all = GetComponentsInChildren<T>(_includeInactive);
            return all.Length > 0 ? all[0] : default;
        }
        public T[] GetComponentsInChildren<T>(bool _includeInactive = false)
        {
            List<T> all = new List<T>();
            Collect(this, all, _includeInactive);
            return all.ToArray();
        }
        static void Collect<T>(GameObject _obj, List<T> _all, bool _includeInactive)
        {
            if (!_includeInactive && !_obj.activeInHierarchy) return;
            foreach (Component c in _obj.allComponents) if (c is T t && !c.isDestroyed) _all.Add(t);
            foreach (Transform child in _obj.myTransform.allChildren) Collect(child.myGameObject, _all, _includeInactive);
        }
        /// <summary>
        /// Checks this object, then each parent up to the root, without looking at whether they are
        /// active, so a component on an inactive object can be returned; Unity's
        /// GetComponentInParent skips inactive objects unless it is asked to include them.
        /// </summary>
        public T GetComponentInParent<T>()
        {
            for (Transform t = myTransform; t != null; t = t.myParent)
            {
                T found = t.myGameObject.GetComponent<T>();
                if (found != null) return found;
            }
            return default;
        }

        public static GameObject Find(string _name)
        {
            string[] path = _name.Trim('/').Split('/');
            foreach (GameObject g in UnityHost.allGameObjects)
            {
                if (g.isDestroyed || g.name != path[path.Length - 1] || !g.activeInHierarchy) continue;
                Transform t = g.myTransform;
                int i = path.Length - 1;
                while (i > 0 && t.myParent != null && t.myParent.name == path[i - 1]) { t = t.myParent; i--; }
                if (i == 0 && (!_name.StartsWith("/") || t.myParent == null)) return g;
            }
            return null;
        }
    }

    /// <summary>
    /// These attributes drop their constructor arguments, while Unity's keep them in fields such as
    /// header, height, min and max.
    /// </summary>
    public class HeaderAttribute : Attribute { public HeaderAttribute(string _header) { } }
    public class HideInInspectorAttribute : Attribute { }
    public class SpaceAttribute : Attribute { public SpaceAttribute(float _height) { } }
    public class RangeAttribute : Attribute { public RangeAttribute(float _min, float _max) { } }
    public class SerializeField : Attribute { }
    public class ContextMenu : Attribute { public ContextMenu(string _name) { } }
    public enum RuntimeInitializeLoadType { AfterSceneLoad, BeforeSceneLoad, AfterAssembliesLoaded, BeforeSplashScreen, SubsystemRegistration }
    public class RuntimeInitializeOnLoadMethodAttribute : Attribute
    {
        public RuntimeInitializeLoadType loadType;
        public RuntimeInitializeOnLoadMethodAttribute() { }
        public RuntimeInitializeOnLoadMethodAttribute(RuntimeInitializeLoadType _type) { loadType = _type; }
    }
    public class GraphicsBuffer { }
}
