// Stand-in for UnityEngine's Transform and RectTransform (not Unity's code): the hierarchy and plain position, rotation and scale values.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine;

public class Transform : Component, IEnumerable
{
    [NonSerialized] internal Transform _parent;
    [NonSerialized] internal readonly List<Transform> _children = new List<Transform>();
    internal Vector3 _localPosition;
    internal Quaternion _localRotation = Quaternion.identity;
    internal Vector3 _localScale = Vector3.one;

    public Transform parent { get => _parent; set => SetParent(value, true); }

    public Transform root
    {
        get
        {
            Transform t = this;
            while (t._parent != null)
            {
                t = t._parent;
            }
            return t;
        }
    }

    public int childCount => _children.Count;

    public Transform GetChild(int index) => _children[index];

    public void SetParent(Transform p) => SetParent(p, true);

    public void SetParent(Transform p, bool worldPositionStays)
    {
        if (ReferenceEquals(p, _parent))
        {
            return;
        }
        for (Transform t = p; t != null; t = t._parent)
        {
            if (ReferenceEquals(t, this))
            {
                Debug.LogError("SetParent: " + name + " cannot be parented under its own child.");
                return;
            }
        }
        bool wasActive = gameObject.activeInHierarchy;
        Vector3 wp = position;
        Quaternion wr = rotation;
        Vector3 ws = lossyScale;
        _parent?._children.Remove(this);
        _parent = p;
        p?._children.Add(this);
        if (worldPositionStays)
        {
            position = wp;
            rotation = wr;
            Vector3 ps = p == null ? Vector3.one : p.lossyScale;
            _localScale = new Vector3(Div(ws.x, ps.x), Div(ws.y, ps.y), Div(ws.z, ps.z));
        }
        bool nowActive = gameObject.activeInHierarchy;
        if (wasActive != nowActive)
        {
            Lifecycle.HierarchyActiveChanged(gameObject, nowActive);
        }
    }

    private static float Div(float a, float b) => b == 0f ? a : a / b;

    public Transform Find(string path)
    {
        Transform t = this;
        foreach (string part in path.Split('/'))
        {
            Transform next = null;
            foreach (Transform c in t._children)
            {
                if (c.name == part)
                {
                    next = c;
                    break;
                }
            }
            if (next == null)
            {
                return null;
            }
            t = next;
        }
        return t;
    }

    public bool IsChildOf(Transform parent)
    {
        for (Transform t = this; t != null; t = t._parent)
        {
            if (t == parent)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// A root transform always reports 0 here, and SetSiblingIndex does nothing for it, whereas
    /// Unity keeps and changes the order of root objects within the scene.
    /// </summary>
    public int GetSiblingIndex() => _parent == null ? 0 : _parent._children.IndexOf(this);

    public void SetSiblingIndex(int index)
    {
        if (_parent == null)
        {
            return;
        }
        List<Transform> list = _parent._children;
        list.Remove(this);
        list.Insert(Math.Max(0, Math.Min(index, list.Count)), this);
    }

    public void SetAsFirstSibling() => SetSiblingIndex(0);

    public void SetAsLastSibling() => SetSiblingIndex(int.MaxValue);

    public IEnumerator GetEnumerator()
    {
        for (int i = 0; i < _children.Count; i++)
        {
            yield return _children[i];
        }
    }

    public Vector3 localPosition { get => _localPosition; set => _localPosition = value; }

    public Quaternion localRotation { get => _localRotation; set => _localRotation = value; }

    public Vector3 localScale { get => _localScale; set => _localScale = value; }

    public Vector3 localEulerAngles { get => _localRotation.eulerAngles; set => _localRotation = Quaternion.Euler(value); }

    public Vector3 position { get => _parent == null ? _localPosition : _parent.TransformPoint(_localPosition); set => _localPosition = _parent == null ? value : _parent.InverseTransformPoint(value); }

    public Quaternion rotation { get => _parent == null ? _localRotation : _parent.rotation * _localRotation; set => _localRotation = _parent == null ? value : Quaternion.Inverse(_parent.rotation) * value; }

    public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }

    public Vector3 lossyScale => _parent == null ? _localScale : Vector3.Scale(_parent.lossyScale, _localScale);

    public Vector3 forward => rotation * Vector3.forward;

    public Vector3 right => rotation * Vector3.right;

    public Vector3 up => rotation * Vector3.up;

    public Vector3 TransformPoint(Vector3 p) => position + rotation * Vector3.Scale(lossyScale, p);

    public Vector3 InverseTransformPoint(Vector3 p)
    {
        Vector3 s = lossyScale;
        Vector3 v = Quaternion.Inverse(rotation) * (p - position);
        return new Vector3(Div(v.x, s.x), Div(v.y, s.y), Div(v.z, s.z));
    }

    public Vector3 InverseTransformDirection(Vector3 d) => Quaternion.Inverse(rotation) * d;

    public void Rotate(float xAngle, float yAngle, float zAngle) => rotation = rotation * Quaternion.Euler(xAngle, yAngle, zAngle);

    public void LookAt(Transform target) => LookAt(target.position);

    public void LookAt(Vector3 worldPosition)
    {
        Vector3 dir = worldPosition - position;
        if (dir.sqrMagnitude > 0f)
        {
            rotation = Quaternion.LookRotation(dir);
        }
    }
}

public sealed class RectTransform : Transform
{
    public Vector2 sizeDelta { get; set; } = new Vector2(100f, 100f);
    public Vector2 anchorMin { get; set; } = new Vector2(0.5f, 0.5f);
    public Vector2 anchorMax { get; set; } = new Vector2(0.5f, 0.5f);
    public Vector2 pivot { get; set; } = new Vector2(0.5f, 0.5f);

    /// <summary>
    /// This is just the local position's x and y, with anchors and pivot ignored, whereas Unity
    /// measures anchoredPosition from the anchor reference point.
    /// </summary>
    public Vector2 anchoredPosition { get => new Vector2(_localPosition.x, _localPosition.y); set => _localPosition = new Vector3(value.x, value.y, _localPosition.z); }

    public Rect rect
    {
        get
        {
            Vector2 size = sizeDelta;
            if (_parent is RectTransform p)
            {
                Rect pr = p.rect;
                size += Vector2.Scale(anchorMax - anchorMin, new Vector2(pr.width, pr.height));
            }
            return new Rect(-pivot.x * size.x, -pivot.y * size.y, size.x, size.y);
        }
    }
}
