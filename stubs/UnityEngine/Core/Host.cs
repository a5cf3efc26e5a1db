// Stand-in for Unity's engine loop: the registry of live objects, the player loop (life cycle, coroutines, Invoke, destroys), Instantiate and scenes by name. The start and the tests drive it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class UnityHost
    {
        class Invocation
        {
            public MonoBehaviour myOwner;
            public string myName;
            public double myDue;
            public float myRate;
        }

        const BindingFlags DECLARED = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        public static float frameStep = 1f / 60f;
        public static Action<string> log = Console.WriteLine;
        public static string resourcesPath = "Resources";
        internal static List<GameObject> allGameObjects = new List<GameObject>();
        internal static List<Component> allComponents = new List<Component>();
        internal static List<AsyncOperation> allPending = new List<AsyncOperation>();
        internal static string activeScene = "";
        static List<Coroutine> allCoroutines = new List<Coroutine>();
        static List<Invocation> allInvokes = new List<Invocation>();
        static List<Object> allDestroys = new List<Object>();
        static Dictionary<string, Action> allScenes = new Dictionary<string, Action>();
        static Dictionary<(Type, string, int), MethodInfo> allMethods = new Dictionary<(Type, string, int), MethodInfo>();
        static Dictionary<Type, List<FieldInfo>> allFields = new Dictionary<Type, List<FieldInfo>>();
        static double myTime, myUnscaledTime;
        static int myBuilding;
        static bool hasQuit;

        // HOST API
        // Application.Quit() sets IsQuitting; the frame then ends with OnApplicationQuit sent to all.
        public static bool IsQuitting { get { return Application.isQuitting; } }
        public static List<GameObject> GameObjects { get { return allGameObjects.FindAll(_g => !_g.isDestroyed); } }
        public static List<Component> Components { get { return allComponents.FindAll(_c => !_c.isDestroyed); } }
        public static void RegisterScene(string _name, Action _build) { allScenes[_name] = _build; }

        public static void Reset()
        {
            foreach (GameObject g in allGameObjects) g.isDestroyed = true;
            foreach (Component c in allComponents) c.isDestroyed = true;
            allGameObjects.Clear();
            allComponents.Clear();
            allPending.Clear();
            allCoroutines.Clear();
            allInvokes.Clear();
            allDestroys.Clear();
            allScenes.Clear();
            activeScene = "";
            myTime = myUnscaledTime = 0;
            myBuilding = 0;
            Time.deltaTime = Time.unscaledDeltaTime = Time.time = Time.unscaledTime = 0f;
            Time.timeScale = 1f;
            Time.frameCount = 0;
            Input.Reset();
            Random.InitState(0);
            Application.isQuitting = hasQuit = false;
            SceneManager.Reset();
        }

        /// <summary>
        /// Every frame here lasts exactly frameStep and only Update and LateUpdate are sent, unlike
        /// Unity, whose frame time varies and which also sends FixedUpdate on its fixed time step;
        /// every pending AsyncOperation completes at the start of the next frame, however much work
        /// it stands for.
        /// </summary>
        public static void Step()
        {
            Time.frameCount++;
            Time.unscaledDeltaTime = frameStep;
            Time.deltaTime = frameStep * Time.timeScale;
            myTime += Time.deltaTime;
            myUnscaledTime += frameStep;
            Time.time = (float)myTime;
            Time.unscaledTime = (float)myUnscaledTime;
            Input.NextFrame();
            foreach (AsyncOperation op in allPending.ToArray()) op.Complete();
            RunStarts();
            CallAll("Update");
            RunCoroutines(false);
            RunInvokes();
            CallAll("LateUpdate");
            RunCoroutines(true);
            while (allDestroys.Count > 0)
            {
                Object[] all = allDestroys.ToArray();
                allDestroys.Clear();
                foreach (Object o in all) DestroyNow(o);
            }
            allGameObjects.RemoveAll(_g => _g.isDestroyed);
            allComponents.RemoveAll(_c => _c.isDestroyed);
            // Nothing closes after OnApplicationQuit is sent; whether Step goes on being called is
            // up to the host.
            if (Application.isQuitting && !hasQuit)
            {
                hasQuit = true;
                foreach (Component c in allComponents.ToArray()) Call(c, "OnApplicationQuit");
            }
        }

        // Calls a method by name (as Unity sends messages); an exception is logged, as Unity does, and not thrown.
        public static object Call(object _target, string _name, params object[] _args)
        {
            MethodInfo m = FindMethod(_target.GetType(), _name, _args.Length);
            if (m == null) return null;
            try { return m.Invoke(_target, _args); }
            catch (Exception e) { Debug.LogException(e is TargetInvocationException t ? t.InnerException : e); return null; }
        }

        static MethodInfo FindMethod(Type _type, string _name, int _argCount)
        {
            if (!allMethods.TryGetValue((_type, _name, _argCount), out MethodInfo m))
            {
                for (Type t = _type; t != null && m == null; t = t.BaseType)
                    m = t.GetMethods(DECLARED).FirstOrDefault(_m => _m.Name == _name && _m.GetParameters().Length == _argCount);
                allMethods[(_type, _name, _argCount)] = m;
            }
            return m;
        }

        // The fields Unity serializes (and Instantiate copies): public or [SerializeField], below the engine's base classes; all fields of stand-in types.
        public static List<FieldInfo> SerializedFields(Type _type)
        {
            if (!allFields.TryGetValue(_type, out List<FieldInfo> all))
            {
                all = new List<FieldInfo>();
                for (Type t = _type; t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component) && t != typeof(Transform) && t != typeof(Object) && t != typeof(object); t = t.BaseType)
                    foreach (FieldInfo f in t.GetFields(DECLARED))
                        if (!f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute)) && (f.IsPublic || f.IsDefined(typeof(SerializeField)) || t.Assembly == typeof(Object).Assembly)) all.Add(f);
                allFields[_type] = all;
            }
            return all;
        }

        // LIFE CYCLE
        internal static void Register(GameObject _obj) { allGameObjects.Add(_obj); }
        internal static void Register(Component _component) { allComponents.Add(_component); }

        internal static void Activate(Component _component)
        {
            if (myBuilding > 0 || _component.isDestroyed) return;
            if (!_component.isAwake)
            {
                _component.isAwake = true;
                Call(_component, "Awake");
            }
            Refresh(_component);
        }

        // Brings OnEnable / OnDisable in line with enabled and activeInHierarchy.
        internal static void Refresh(Component _component)
        {
            if (!_component.isAwake || _component.isDestroyed) return;
            bool on = (!(_component is Behaviour b) || b.isEnabled) && _component.gameObject.activeInHierarchy;
            if (on == _component.isEnabledCalled) return;
            _component.isEnabledCalled = on;
            Call(_component, on ? "OnEnable" : "OnDisable");
        }

        internal static void ActiveChanged(GameObject _obj, bool _wasActive)
        {
            if (_obj.activeInHierarchy != _wasActive) Propagate(_obj, !_wasActive);
        }

        static void Propagate(GameObject _obj, bool _on)
        {
            if (_obj.activeInHierarchy != _on) return;
            foreach (Component c in _obj.allComponents.ToArray())
            {
                if (_on) Activate(c);
                else Refresh(c);
                if (!_on && c is MonoBehaviour m) StopCoroutines(m, _co => true);
            }
            foreach (Transform t in _obj.myTransform.allChildren.ToArray()) Propagate(t.myGameObject, _on);
        }

        static void ActivateNew(int _first)
        {
            foreach (Component c in allComponents.GetRange(_first, allComponents.Count - _first))
                if (!c.isDestroyed && c.gameObject.activeInHierarchy) Activate(c);
        }

        static void RunStarts()
        {
            foreach (Component c in allComponents.ToArray())
            {
                if (c.isStartCalled || !c.isEnabledCalled || c.isDestroyed) continue;
                c.isStartCalled = true;
                if (Call(c, "Start") is IEnumerator e && c is MonoBehaviour m) StartCoroutine(m, e, null);
            }
        }

        static void CallAll(string _name)
        {
            foreach (Component c in allComponents.ToArray())
                if (c.isStartCalled && c.isEnabledCalled && !c.isDestroyed) Call(c, _name);
        }

        // COROUTINES AND INVOKE
        internal static Coroutine StartCoroutine(MonoBehaviour _owner, IEnumerator _routine, string _name)
        {
            if (_routine == null) return null;
            if (!_owner || !_owner.gameObject.activeInHierarchy)
            {
                Debug.Log("Coroutine couldn't be started because the the game object '" + _owner.name + "' is inactive!");
                return null;
            }
            Coroutine co = new Coroutine { myOwner = _owner, myRoutine = _routine, myName = _name };
            allCoroutines.Add(co);
            Advance(co);
            return co;
        }

        static void Advance(Coroutine _co)
        {
            while (!_co.isDone)
            {
                bool more;
                try { more = _co.myRoutine.MoveNext(); }
                catch (Exception ex) { Debug.LogException(ex); more = false; }
                if (_co.isDone) return;
                if (!more)
                {
                    _co.isDone = true;
                    Coroutine waiter = _co.myWaiter;
                    if (waiter != null && !waiter.isDone && waiter.myWait == _co) Advance(waiter);
                    return;
                }
                object w = _co.myRoutine.Current;
                if (w is IEnumerator e) w = StartCoroutine(_co.myOwner, e, null);
                _co.myWait = w;
                _co.myFrame = Time.frameCount;
                if (w is WaitForSeconds s) _co.myDue = myTime + s.mySeconds - 1e-6;
                if (!(w is Coroutine c)) return;
                if (!c.isDone)
                {
                    c.myWaiter = _co;
                    return;
                }
            }
        }

        static bool IsReady(Coroutine _co, bool _endOfFrame)
        {
            object w = _co.myWait;
            if (w is WaitForEndOfFrame) return _endOfFrame;
            if (_endOfFrame || Time.frameCount <= _co.myFrame) return false;
            if (w is WaitForSeconds) return myTime >= _co.myDue;
            if (w is Coroutine c) return c.isDone;
            if (w is AsyncOperation op) return op.isDone;
            if (w is WaitUntil u)
            {
                try { return u.myPredicate(); }
                catch (Exception e) { Debug.LogException(e); _co.isDone = true; }
                return false;
            }
            return true;
        }

        static void RunCoroutines(bool _endOfFrame)
        {
            foreach (Coroutine co in allCoroutines.ToArray())
            {
                if (co.myOwner.isDestroyed) co.isDone = true;
                if (!co.isDone && IsReady(co, _endOfFrame)) Advance(co);
            }
            allCoroutines.RemoveAll(_co => _co.isDone);
        }

        internal static void StopCoroutines(MonoBehaviour _owner, Predicate<Coroutine> _match)
        {
            foreach (Coroutine co in allCoroutines) if (co.myOwner == _owner && _match(co)) co.isDone = true;
        }

        internal static void AddInvoke(MonoBehaviour _owner, string _name, float _time, float _rate)
        {
            allInvokes.Add(new Invocation { myOwner = _owner, myName = _name, myDue = myTime + _time - 1e-6, myRate = _rate });
        }

        static void RunInvokes()
        {
            foreach (Invocation inv in allInvokes.ToArray())
            {
                if (inv.myOwner.isDestroyed) allInvokes.Remove(inv);
                else if (myTime >= inv.myDue)
                {
                    if (inv.myRate > 0f) inv.myDue += inv.myRate;
                    else allInvokes.Remove(inv);
                    Call(inv.myOwner, inv.myName);
                }
            }
        }

        // DESTROY
        internal static void Destroy(Object _obj)
        {
            if (_obj && !allDestroys.Contains(_obj)) allDestroys.Add(_obj);
        }

        static void DestroyNow(Object _obj)
        {
            if (!_obj) return;
            if (_obj is GameObject g)
            {
                foreach (Component c in g.allComponents.ToArray()) DestroyComponent(c);
                foreach (Transform child in g.myTransform.allChildren.ToArray()) DestroyNow(child.myGameObject);
                g.myTransform.myParent?.allChildren.Remove(g.myTransform);
                g.isDestroyed = true;
            }
            else if (_obj is Component comp)
            {
                // A Transform is passed over without any message here, while Unity refuses to
                // destroy it and logs an error.
                if (comp is Transform) return;
                DestroyComponent(comp);
                comp.myGameObject.allComponents.Remove(comp);
            }
            else _obj.isDestroyed = true;
        }

        static void DestroyComponent(Component _component)
        {
            if (_component.isEnabledCalled)
            {
                _component.isEnabledCalled = false;
                Call(_component, "OnDisable");
            }
            if (_component.isAwake) Call(_component, "OnDestroy");
            _component.isDestroyed = true;
        }

        // INSTANTIATE: copies the hierarchy, then the serialized fields, pointing references inside the copy at the copy.
        internal static Object Clone(Object _original, Transform _parent)
        {
            GameObject root = _original as GameObject ?? (_original as Component)?.gameObject;
            if (root == null)
            {
                Object o = _original.ShallowCopy();
                foreach (FieldInfo f in SerializedFields(o.GetType())) if (TryCopy(f.GetValue(o), new Dictionary<object, object>(), 0, out object v)) f.SetValue(o, v);
                o.name = _original.name + "(Clone)";
                return o;
            }
            Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            int first = allComponents.Count;
            myBuilding++;
            try
            {
                Transform t = CopyTree(root.myTransform, _parent, map).myTransform;
                foreach (KeyValuePair<object, object> p in map.ToArray())
                {
                    if (!(p.Key is Component from)) continue;
                    foreach (FieldInfo f in SerializedFields(from.GetType())) if (TryCopy(f.GetValue(from), map, 0, out object v)) f.SetValue(p.Value, v);
                    if (from is Behaviour b) ((Behaviour)p.Value).isEnabled = b.isEnabled;
                }
                t.name = root.name + "(Clone)";
                if (_parent == null && root.myTransform.myParent != null)
                {
                    t.localPosition = root.myTransform.position;
                    t.localRotation = root.myTransform.rotation;
                }
            }
            finally { myBuilding--; }
            if (myBuilding == 0) ActivateNew(first);
            return (Object)map[_original];
        }

        static GameObject CopyTree(Transform _from, Transform _parent, Dictionary<object, object> _map)
        {
            GameObject g = _from.myGameObject, copy = new GameObject(g.name, _from.GetType()) { tag = g.tag, layer = g.layer, isSelfActive = g.isSelfActive };
            Transform t = copy.myTransform;
            _map[g] = copy;
            _map[_from] = t;
            t.localPosition = _from.localPosition;
            t.localRotation = _from.localRotation;
            t.localScale = _from.localScale;
            t.myParent = _parent;
            _parent?.allChildren.Add(t);
            foreach (Component c in g.allComponents)
            {
                if (c == _from || c.isDestroyed) continue;
                Component n = (Component)Activator.CreateInstance(c.GetType(), true);
                n.myGameObject = copy;
                copy.allComponents.Add(n);
                Register(n);
                _map[c] = n;
            }
            foreach (Transform child in _from.allChildren) CopyTree(child, t, _map);
            return copy;
        }

        static bool TryCopy(object _value, Dictionary<object, object> _map, int _depth, out object _copy)
        {
            _copy = _value;
            if (_value == null || _value is string || _value.GetType().IsValueType) return true;
            if (_value is Object o)
            {
                if (_map.TryGetValue(o, out object m)) _copy = m;
                return true;
            }
            Type type = _value.GetType();
            if (_depth > 7) return false;
            if (_value is Array a)
            {
                Array n = (Array)a.Clone();
                // An array of more than one rank keeps a shallow clone here, while Unity does not
                // serialize such arrays, so its copy leaves that field as the new instance set it.
                if (n.Rank == 1) for (int i = 0; i < n.Length; i++) if (TryCopy(a.GetValue(i), _map, _depth + 1, out object e)) n.SetValue(e, i);
                _copy = n;
                return true;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                IList n = (IList)Activator.CreateInstance(type);
                foreach (object e in (IList)_value) n.Add(TryCopy(e, _map, _depth + 1, out object c) ? c : e);
                _copy = n;
                return true;
            }
            if (!type.IsDefined(typeof(SerializableAttribute), false) || type.Namespace != null && type.Namespace.StartsWith("System")) return false;
            object copy = type.GetConstructor(Type.EmptyTypes) != null ? Activator.CreateInstance(type) : System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(type);
            foreach (FieldInfo f in SerializedFields(type)) if (TryCopy(f.GetValue(_value), _map, _depth + 1, out object v)) f.SetValue(copy, v);
            _copy = copy;
            return true;
        }

        // FIND AND SCENES
        internal static List<T> FindAll<T>(bool _includeInactive) where T : Object
        {
            List<T> all = new List<T>();
            foreach (GameObject g in allGameObjects)
            {
                if (g.isDestroyed || !_includeInactive && !g.activeInHierarchy) continue;
                if (g is T t) all.Add(t);
                foreach (Component c in g.allComponents) if (c is T ct && !c.isDestroyed) all.Add(ct);
            }
            return all;
        }

        internal static void LoadScene(string _name, LoadSceneMode _mode)
        {
            if (_mode == LoadSceneMode.Single)
                foreach (GameObject g in allGameObjects.ToArray()) if (g && g.myTransform.myParent == null && !g.isKept) DestroyNow(g);
            activeScene = _name;
            int first = allComponents.Count;
            // An unregistered name is only logged here: in Single mode the old roots are already
            // gone, activeScene takes the name and sceneLoaded is still raised, whereas Unity logs
            // an error and loads nothing.
            if (!allScenes.TryGetValue(_name, out Action build)) Debug.Log("Scene '" + _name + "' couldn't be loaded: no builder is registered.");
            myBuilding++;
            try { build?.Invoke(); }
            finally { myBuilding--; }
            ActivateNew(first);
            try { SceneManager.RaiseLoaded(new Scene { name = _name }, _mode); }
            catch (Exception e) { Debug.LogException(e); }
        }
    }
}
