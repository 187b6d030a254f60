// Stand-in for UnityEngine.GameObject (not Unity's code): components, active state, tags and layers.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine;

public sealed class GameObject : Object
{
    [NonSerialized] internal readonly List<Component> _components = new List<Component>();
    [NonSerialized] internal Transform _transform;
    [NonSerialized] internal bool _activeSelf = true;
    [NonSerialized] internal bool _dontDestroy;

    /// <summary>
    /// Any int is stored here. Unity accepts only layers 0 to 31 and logs an error otherwise.
    /// </summary>
    public int layer { get; set; }
    /// <summary>
    /// Any string is accepted as a tag here. Unity throws for a tag not defined in the project,
    /// while CompareTag and FindGameObjectWithTag here never throw for one.
    /// </summary>
    public string tag { get; set; } = "Untagged";

    public GameObject() : this("New Game Object")
    {
    }

    public GameObject(string name) : this(name, new Transform())
    {
    }

    public GameObject(string name, params Type[] components) : this(name)
    {
        foreach (Type t in components)
        {
            AddComponent(t);
        }
    }

    internal GameObject(string name, Transform transform)
    {
        this.name = name;
        _transform = transform;
        _transform._gameObject = this;
        _components.Add(_transform);
        Lifecycle.gameObjects.Add(this);
    }

    public Transform transform => _transform;

    public GameObject gameObject => this;

    public bool activeSelf => _activeSelf;

    public bool activeInHierarchy
    {
        get
        {
            for (Transform t = _transform; t != null; t = t._parent)
            {
                if (!t._gameObject._activeSelf)
                {
                    return false;
                }
            }
            return !_destroyed;
        }
    }

    public void SetActive(bool value)
    {
        if (_activeSelf == value)
        {
            return;
        }
        bool was = activeInHierarchy;
        _activeSelf = value;
        bool now = activeInHierarchy;
        if (was != now)
        {
            Lifecycle.HierarchyActiveChanged(this, now);
        }
    }

    public bool CompareTag(string tag) => this.tag == tag;

    public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

    public Component AddComponent(Type type)
    {
        if (type == typeof(Transform) || type == typeof(RectTransform))
        {
            if (type == typeof(RectTransform))
            {
                UseRectTransform();
            }
            return _transform;
        }
        if (type.IsAbstract || !typeof(Component).IsAssignableFrom(type))
        {
            Debug.LogError("AddComponent: cannot add " + type.Name + " to " + name);
            return null;
        }
        foreach (RequireComponent req in type.GetCustomAttributes<RequireComponent>(true))
        {
            foreach (Type needed in req.types)
            {
                if (needed != null && GetComponent(needed) == null)
                {
                    AddComponent(needed);
                }
            }
        }
        var c = (Component)Activator.CreateInstance(type, true);
        c._gameObject = this;
        _components.Add(c);
        if (type.Assembly != typeof(GameObject).Assembly && Lifecycle.gameDepth == 0)
        {
            SceneFill.Fill(c, this, 0);
        }
        Lifecycle.Added(c);
        return c;
    }

    internal void UseRectTransform()
    {
        if (_transform is RectTransform)
        {
            return;
        }
        Transform old = _transform;
        var rt = new RectTransform();
        rt._gameObject = this;
        rt._localPosition = old._localPosition;
        rt._localRotation = old._localRotation;
        rt._localScale = old._localScale;
        rt._parent = old._parent;
        if (old._parent != null)
        {
            old._parent._children[old._parent._children.IndexOf(old)] = rt;
        }
        foreach (Transform child in old._children)
        {
            child._parent = rt;
            rt._children.Add(child);
        }
        old._children.Clear();
        old._destroyed = true;
        _components[_components.IndexOf(old)] = rt;
        _transform = rt;
    }

    public T GetComponent<T>() => GetComponents<T>().FirstOrDefault();

    public Component GetComponent(Type type) => _components.FirstOrDefault(c => !c._destroyed && type.IsInstanceOfType(c));

    public T[] GetComponents<T>() => _components.Where(c => !c._destroyed).OfType<T>().ToArray();

    public T GetComponentInChildren<T>(bool includeInactive = false) => GetComponentsInChildren<T>(includeInactive).FirstOrDefault();

    public T[] GetComponentsInChildren<T>(bool includeInactive = false)
    {
        return Lifecycle.Subtree(this, false).Where(g => includeInactive || g.activeInHierarchy).SelectMany(g => g.GetComponents<T>()).ToArray();
    }

    public T GetComponentInParent<T>(bool includeInactive = false)
    {
        for (Transform t = _transform; t != null; t = t._parent)
        {
            if ((includeInactive || t._gameObject.activeInHierarchy) && t._gameObject.GetComponent<T>() is T found)
            {
                return found;
            }
        }
        return default(T);
    }

    /// <summary>
    /// Only an exact whole name matches here. Unity's Find also reads a name containing '/' as a
    /// path through the hierarchy.
    /// </summary>
    public static GameObject Find(string name) => Lifecycle.gameObjects.FirstOrDefault(go => go.name == name && go.activeInHierarchy);

    public static GameObject FindGameObjectWithTag(string tag) => Lifecycle.gameObjects.FirstOrDefault(go => go.tag == tag && go.activeInHierarchy);
}
