// Stand-in for UnityEngine.Object (not Unity's code): name, Unity-style null checks, Instantiate, Destroy and Find.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine;

public class Object
{
    private static int s_nextId;

    [NonSerialized] private string _name = "";
    [NonSerialized] internal int _id = ++s_nextId;
    [NonSerialized] internal bool _destroyed;

    public virtual string name { get => _name; set => _name = value; }

    public int GetInstanceID() => _id;

    public override string ToString() => name + " (" + GetType().FullName + ")";

    private static bool IsNull(Object o) => ReferenceEquals(o, null) || o._destroyed;

    public static implicit operator bool(Object o) => !IsNull(o);

    public static bool operator ==(Object a, Object b)
    {
        bool aNull = IsNull(a);
        bool bNull = IsNull(b);
        if (aNull || bNull)
        {
            return aNull && bNull;
        }
        return ReferenceEquals(a, b);
    }

    public static bool operator !=(Object a, Object b) => !(a == b);

    public override bool Equals(object other) => other == null ? IsNull(this) : other is Object o && this == o;

    public override int GetHashCode() => _id;

    internal Object CloneAsset()
    {
        var copy = (Object)MemberwiseClone();
        copy._id = ++s_nextId;
        return copy;
    }

    public static T Instantiate<T>(T original) where T : Object => Cloner.Clone(original, null, false, null, null);

    public static T Instantiate<T>(T original, Transform parent) where T : Object => Cloner.Clone(original, parent, false, null, null);

    public static T Instantiate<T>(T original, Transform parent, bool instantiateInWorldSpace) where T : Object => Cloner.Clone(original, parent, instantiateInWorldSpace, null, null);

    public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object => Cloner.Clone(original, null, false, position, rotation);

    public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object => Cloner.Clone(original, parent, false, position, rotation);

    public static void Destroy(Object obj) => Lifecycle.Destroy(obj, 0f);

    public static void Destroy(Object obj, float t) => Lifecycle.Destroy(obj, t);

    public static void DestroyImmediate(Object obj) => Lifecycle.DestroyNow(obj);

    public static void DontDestroyOnLoad(Object target)
    {
        GameObject go = target as GameObject ?? (target as Component)?.gameObject;
        if (go != null)
        {
            // An object anywhere in a hierarchy marks that hierarchy's root in this stub, so the
            // whole tree is kept. Unity does otherwise: it keeps only a root GameObject, or the
            // one that owns a given component. For an object that is not a root, Unity logs a
            // warning and keeps nothing.
            go.transform.root.gameObject._dontDestroy = true;
        }
    }

    public static T FindObjectOfType<T>() where T : Object => FindObjectOfType<T>(false);

    public static T FindObjectOfType<T>(bool includeInactive) where T : Object => FindObjectsOfType<T>(includeInactive).FirstOrDefault();

    public static T[] FindObjectsOfType<T>() where T : Object => FindObjectsOfType<T>(false);

    public static T[] FindObjectsOfType<T>(bool includeInactive) where T : Object
    {
        IEnumerable<GameObject> live = Lifecycle.gameObjects.Where(go => go && (includeInactive || go.activeInHierarchy));
        return live.OfType<T>().Concat(live.SelectMany(go => go._components).Where(c => c).OfType<T>()).ToArray();
    }
}
