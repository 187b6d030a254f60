// Stand-in for UnityEngine's Component and Behaviour (not Unity's code): access to the owning object and the enabled flag.
using System;

namespace UnityEngine;

public class Component : Object
{
    [NonSerialized] internal GameObject _gameObject;

    public GameObject gameObject => _gameObject;

    public Transform transform => _gameObject._transform;

    public override string name
    {
        get { return _gameObject != null ? _gameObject.name : base.name; }
        set { if (_gameObject != null) _gameObject.name = value; else base.name = value; }
    }

    public string tag { get => _gameObject.tag; set => _gameObject.tag = value; }

    public bool CompareTag(string tag) => _gameObject.CompareTag(tag);

    public T GetComponent<T>() => _gameObject.GetComponent<T>();

    public Component GetComponent(Type type) => _gameObject.GetComponent(type);

    public T[] GetComponents<T>() => _gameObject.GetComponents<T>();

    public T GetComponentInChildren<T>(bool includeInactive = false) => _gameObject.GetComponentInChildren<T>(includeInactive);

    public T[] GetComponentsInChildren<T>(bool includeInactive = false) => _gameObject.GetComponentsInChildren<T>(includeInactive);

    public T GetComponentInParent<T>(bool includeInactive = false) => _gameObject.GetComponentInParent<T>(includeInactive);
}

public class Behaviour : Component
{
    private bool _enabled = true;

    public bool enabled
    {
        get { return _enabled; }
        set
        {
            if (_enabled == value)
            {
                return;
            }
            _enabled = value;
            if (this is MonoBehaviour mb)
            {
                Lifecycle.EnabledChanged(mb);
            }
        }
    }

    public bool isActiveAndEnabled => _enabled && _gameObject != null && _gameObject.activeInHierarchy && !_destroyed;
}
