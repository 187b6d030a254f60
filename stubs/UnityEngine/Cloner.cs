// Stand-in for Unity's serializer (not Unity's code): copies hierarchies for Instantiate and fills a component's scene references for AddComponent.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine;

internal static class Cloner
{
    private static readonly object Keep = new object();
    private const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

    internal static T Clone<T>(T original, Transform parent, bool worldStays, Vector3? position, Quaternion? rotation) where T : Object
    {
        if (!original)
        {
            throw new ArgumentException("The Object you want to instantiate is null.");
        }
        GameObject source = original as GameObject ?? (original as Component)?.gameObject;
        if (source == null)
        {
            return (T)original.CloneAsset();
        }
        var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
        var pairs = new List<KeyValuePair<Component, Component>>();
        GameObject root = CloneObject(source, map, pairs);
        root.name = source.name + "(Clone)";
        foreach (KeyValuePair<Component, Component> p in pairs)
        {
            CopyFields(p.Key, p.Value, map, 0);
        }
        Transform t = root._transform;
        if (parent != null)
        {
            t._parent = parent;
            parent._children.Add(t);
            if (worldStays)
            {
                t.position = source._transform.position;
                t.rotation = source._transform.rotation;
            }
        }
        if (position.HasValue)
        {
            t.position = position.Value;
            t.rotation = rotation.Value;
        }
        foreach (GameObject go in Lifecycle.Subtree(root, false))
        {
            foreach (Component c in go._components.ToArray())
            {
                if (!c._destroyed && c.gameObject == go)
                {
                    Lifecycle.Added(c);
                }
            }
        }
        return (T)map[original];
    }

    private static GameObject CloneObject(GameObject src, Dictionary<Object, Object> map, List<KeyValuePair<Component, Component>> pairs)
    {
        var transform = (Transform)Activator.CreateInstance(src._transform.GetType(), true);
        var go = new GameObject(src.name, transform)
        {
            layer = src.layer,
            tag = src.tag,
            _activeSelf = src._activeSelf,
        };
        map[src] = go;
        map[src._transform] = transform;
        pairs.Add(new KeyValuePair<Component, Component>(src._transform, transform));
        foreach (Component c in src._components)
        {
            if (c is Transform || c._destroyed)
            {
                continue;
            }
            var copy = (Component)Activator.CreateInstance(c.GetType(), true);
            copy._gameObject = go;
            go._components.Add(copy);
            map[c] = copy;
            pairs.Add(new KeyValuePair<Component, Component>(c, copy));
        }
        foreach (Transform child in src._transform._children)
        {
            GameObject childCopy = CloneObject(child._gameObject, map, pairs);
            childCopy._transform._parent = transform;
            transform._children.Add(childCopy._transform);
        }
        return go;
    }

    private static void CopyFields(object src, object dst, Dictionary<Object, Object> map, int depth)
    {
        for (Type t = src.GetType(); t != null && t != typeof(Object) && t != typeof(object); t = t.BaseType)
        {
            foreach (FieldInfo f in t.GetFields(Fields))
            {
                // Every field not marked NonSerialized or readonly is copied here, including
                // private fields without SerializeField. Unity's Instantiate copies only public
                // and SerializeField fields and leaves the rest at their initial values.
                if (f.IsDefined(typeof(NonSerializedAttribute), false) || f.IsInitOnly || typeof(Delegate).IsAssignableFrom(f.FieldType))
                {
                    continue;
                }
                object value = CopyValue(f.GetValue(src), map, depth);
                if (value != Keep)
                {
                    f.SetValue(dst, value);
                }
            }
        }
    }

    private static object CopyValue(object value, Dictionary<Object, Object> map, int depth)
    {
        switch (value)
        {
            // A null stays null in the copy here. Unity's serializer instead turns a null string,
            // array, List or serializable-class field into an empty or new one.
            case null:
                return null;
            case Object o:
                return map.TryGetValue(o, out Object mapped) ? mapped : o;
            case string _:
            case ValueType _:
                return value;
        }
        Type type = value.GetType();
        if (depth > 8)
        {
            return Keep;
        }
        if (value is Array array && array.Rank == 1)
        {
            Array copy = Array.CreateInstance(type.GetElementType(), array.Length);
            for (int i = 0; i < array.Length; i++)
            {
                object item = CopyValue(array.GetValue(i), map, depth + 1);
                copy.SetValue(item == Keep ? array.GetValue(i) : item, i);
            }
            return copy;
        }
        if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
        {
            var list = (IList)Activator.CreateInstance(type);
            foreach (object item in (IList)value)
            {
                object copied = CopyValue(item, map, depth + 1);
                list.Add(copied == Keep ? item : copied);
            }
            return list;
        }
        if (IsSerializableClass(type))
        {
            // The copy is made with the value's own runtime type here. Without SerializeReference,
            // Unity's serializer rebuilds the field's declared type, so a derived value is cut
            // down to that type.
            object copy = Create(type);
            CopyFields(value, copy, map, depth + 1);
            return copy;
        }
        return Keep;
    }

    internal static bool IsSerializableClass(Type type)
    {
        return type.IsClass && !type.IsAbstract && type.IsDefined(typeof(SerializableAttribute), false) && !typeof(Object).IsAssignableFrom(type)
            && !typeof(Delegate).IsAssignableFrom(type) && type.Assembly != typeof(object).Assembly
            && (type.Namespace == null || !type.Namespace.StartsWith("System"));
    }

    internal static object Create(Type type)
    {
        return type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
            ? Activator.CreateInstance(type, true)
            : RuntimeHelpers.GetUninitializedObject(type);
    }
}

internal static class SceneFill
{
    private const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

    /// <summary>
    /// Unity's AddComponent leaves unassigned references null. Here, public or SerializeField
    /// GameObject and Component fields that are still null get a new child object under the owner,
    /// carrying that component, and strings become empty.
    /// </summary>
    internal static void Fill(object holder, GameObject owner, int depth)
    {
        Assembly stubs = typeof(GameObject).Assembly;
        for (Type t = holder.GetType(); t != null && t.Assembly != stubs && t != typeof(object); t = t.BaseType)
        {
            foreach (FieldInfo f in t.GetFields(Fields))
            {
                if (f.IsDefined(typeof(NonSerializedAttribute), false) || f.IsInitOnly || f.GetValue(holder) != null
                    || !(f.IsPublic || f.IsDefined(typeof(SerializeField), false)))
                {
                    continue;
                }
                object value = Make(f.FieldType, f.Name, owner, depth);
                if (value != null)
                {
                    f.SetValue(holder, value);
                }
            }
        }
    }

    private static object Make(Type type, string name, GameObject owner, int depth)
    {
        Assembly stubs = typeof(GameObject).Assembly;
        if (type == typeof(string))
        {
            return "";
        }
        if (type == typeof(GameObject))
        {
            return Child(name, owner, false);
        }
        if (typeof(Component).IsAssignableFrom(type))
        {
            if (type.Assembly != stubs || type.IsAbstract || type == typeof(Component) || type == typeof(Behaviour) || type == typeof(MonoBehaviour))
            {
                return null;
            }
            GameObject child = Child(name, owner, type == typeof(RectTransform));
            return type == typeof(Transform) || type == typeof(RectTransform) ? child.transform : child.AddComponent(type);
        }
        if (type.IsArray && type.GetArrayRank() == 1)
        {
            return Array.CreateInstance(type.GetElementType(), 0);
        }
        if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
        {
            return Activator.CreateInstance(type);
        }
        if (depth < 3 && Cloner.IsSerializableClass(type))
        {
            object inner = Cloner.Create(type);
            Fill(inner, owner, depth + 1);
            return inner;
        }
        return null;
    }

    private static GameObject Child(string name, GameObject owner, bool rect)
    {
        GameObject child = rect ? new GameObject(name, typeof(RectTransform)) : new GameObject(name);
        if (owner._transform is RectTransform)
        {
            child.UseRectTransform();
        }
        child._transform.SetParent(owner._transform, false);
        return child;
    }
}
