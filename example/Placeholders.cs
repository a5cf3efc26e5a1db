// The one generic pass over a built scene: inspector references that the builder left empty get what Unity's serializer would hold.
// Placeholders are children of the object that references them, so they show, hide and are copied with it.
// A `my…` reference to a game component points at the scene's one active instance of it (other game references stay as the builder
// set them: an empty one is a choice of the scene, as an option without a slider); engine objects are blank placeholders;
// a string, a [Serializable] class, an array or a list is an (empty) instance, as Unity makes it.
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
        HashSet<Component> done = new HashSet<Component>();
        for (bool more = true; more;)
        {
            more = false;
            foreach (Component c in UnityHost.Components.ToArray())
            {
                if (c.GetType().Assembly == STUBS || !done.Add(c)) continue;
                FillFields(c, c.gameObject, 0);
                more = true;
            }
        }
    }

    static void FillFields(object _target, GameObject _owner, int _depth)
    {
        foreach (FieldInfo f in UnityHost.SerializedFields(_target.GetType()))
        {
            object value = f.GetValue(_target);
            Type type = f.FieldType;
            if (value is UnityEngine.Object o ? !o : value == null)
            {
                value = typeof(UnityEngine.Object).IsAssignableFrom(type) ? (f.IsDefined(typeof(HideInInspectorAttribute)) ? null : Make(type, f.Name, _owner)) : Serializable(type);
                if (value != null) f.SetValue(_target, value);
            }
            if (_depth >= 3 || value == null || value is UnityEngine.Object || value is string) continue;
            foreach (object element in value is IList list ? list : new[] { value })
            {
                if (element != null && Serializable(element.GetType()) != null) FillFields(element, _owner, _depth + 1);
            }
        }
    }

    static object Serializable(Type _type)
    {
        if (_type == typeof(string)) return "";
        if (_type.IsArray) return Array.CreateInstance(_type.GetElementType(), 0);
        if (_type.IsGenericType && _type.GetGenericTypeDefinition() == typeof(List<>)) return Activator.CreateInstance(_type);
        if (!_type.IsClass || _type.IsAbstract || !_type.IsDefined(typeof(SerializableAttribute), false) || _type.Namespace?.StartsWith("System") == true || _type.GetConstructor(Type.EmptyTypes) == null) return null;
        return Activator.CreateInstance(_type);
    }

    static UnityEngine.Object Make(Type _type, string _name, GameObject _owner)
    {
        if (_type.Assembly != STUBS)
        {
            Component[] all = UnityHost.Components.Where(_c => _type.IsInstanceOfType(_c) && _c.gameObject.activeInHierarchy).ToArray();
            return _name.StartsWith("my") && all.Length == 1 ? all[0] : null;
        }
        if (_type.IsAbstract || _type == typeof(Component) || _type == typeof(Behaviour) || _type == typeof(MonoBehaviour)) return null;
        if (_type == typeof(GameObject) || typeof(Component).IsAssignableFrom(_type))
        {
            GameObject g = new GameObject(_name);
            g.transform.SetParent(_owner.transform);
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
