// The one generic pass over a built scene: inspector references that the builder left empty get what Unity's serializer would hold.
// A `my…` reference to a game component points at the scene's one active instance of it; any other engine object is a blank placeholder;
// a [Serializable] class is an instance, as Unity makes it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;

public static class Placeholders
{
    static readonly Assembly STUBS = typeof(UnityEngine.Object).Assembly;

    public static void Fill()
    {
        GameObject root = GameObject.Find("PLACEHOLDERS") ?? new GameObject("PLACEHOLDERS");
        HashSet<Component> done = new HashSet<Component>();
        for (bool more = true; more;)
        {
            more = false;
            foreach (Component c in UnityHost.Components.ToArray())
            {
                if (c.GetType().Assembly == STUBS || !done.Add(c)) continue;
                FillFields(c, root, 0);
                more = true;
            }
        }
    }

    static void FillFields(object _target, GameObject _root, int _depth)
    {
        foreach (FieldInfo f in UnityHost.SerializedFields(_target.GetType()))
        {
            object value = f.GetValue(_target);
            Type type = f.FieldType;
            if (value is UnityEngine.Object o ? !o : value == null)
            {
                value = typeof(UnityEngine.Object).IsAssignableFrom(type) ? (f.IsDefined(typeof(HideInInspectorAttribute)) ? null : Make(type, f.Name, _root)) : Serializable(type);
                if (value != null) f.SetValue(_target, value);
            }
            if (_depth < 3 && value != null && !(value is UnityEngine.Object) && Serializable(value.GetType()) != null) FillFields(value, _root, _depth + 1);
        }
    }

    static object Serializable(Type _type)
    {
        if (!_type.IsClass || _type.IsAbstract || !_type.IsDefined(typeof(SerializableAttribute), false) || _type.Namespace?.StartsWith("System") == true || _type.GetConstructor(Type.EmptyTypes) == null) return null;
        return Activator.CreateInstance(_type);
    }

    static UnityEngine.Object Make(Type _type, string _name, GameObject _root)
    {
        if (_type.Assembly != STUBS)
        {
            if (!_name.StartsWith("my")) return null;
            Component[] all = UnityHost.Components.Where(_c => _type.IsInstanceOfType(_c) && _c.gameObject.activeInHierarchy).ToArray();
            return all.Length == 1 ? all[0] : null;
        }
        if (_type.IsAbstract || _type == typeof(Component) || _type == typeof(Behaviour) || _type == typeof(MonoBehaviour)) return null;
        if (_type == typeof(GameObject) || typeof(Component).IsAssignableFrom(_type))
        {
            GameObject g = new GameObject(_name);
            g.transform.SetParent(_root.transform);
            return _type == typeof(GameObject) ? g : _type == typeof(Transform) ? g.transform : g.AddComponent(_type);
        }
        try
        {
            UnityEngine.Object asset = (UnityEngine.Object)Activator.CreateInstance(_type, true);
            asset.name = _name;
            return asset;
        }
        catch (MissingMethodException)
        {
            return null;
        }
    }
}
