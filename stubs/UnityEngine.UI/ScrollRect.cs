// Stand-in for UnityEngine.UI's ScrollRect and Dropdown (not Unity's code): scroll positions moved by drags, and options with a selected value.
using System;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI;

[RequireComponent(typeof(RectTransform))]
public class ScrollRect : UIBehaviour, IInitializePotentialDragHandler, IBeginDragHandler, IDragHandler, IEndDragHandler
{
    [Serializable]
    public class ScrollRectEvent : UnityEvent<Vector2>
    {
    }

    private Vector2 _normalized = new Vector2(0f, 1f);

    public RectTransform content { get; set; }
    public RectTransform viewport { get; set; }
    public bool horizontal { get; set; } = true;
    public bool vertical { get; set; } = true;
    public Vector2 velocity { get; set; }
    public ScrollRectEvent onValueChanged { get; set; } = new ScrollRectEvent();

    public Vector2 normalizedPosition
    {
        get { return _normalized; }
        // Setting here only stores the value and raises the event, whereas Unity's ScrollRect also
        // moves content to that position.
        set
        {
            var v = new Vector2(Mathf.Clamp01(value.x), Mathf.Clamp01(value.y));
            if (v != _normalized)
            {
                _normalized = v;
                onValueChanged.Invoke(v);
            }
        }
    }

    public float horizontalNormalizedPosition { get => _normalized.x; set => normalizedPosition = new Vector2(value, _normalized.y); }

    public float verticalNormalizedPosition { get => _normalized.y; set => normalizedPosition = new Vector2(_normalized.x, value); }

    public void StopMovement() => velocity = Vector2.zero;

    public virtual void OnInitializePotentialDrag(PointerEventData eventData) => velocity = Vector2.zero;

    public virtual void OnBeginDrag(PointerEventData eventData)
    {
    }

    /// <summary>
    /// Every drag scrolls here, whereas Unity's ScrollRect ignores drags with a button other than
    /// left and drags while inactive.
    /// </summary>
    public virtual void OnDrag(PointerEventData eventData)
    {
        Vector2 d = new Vector2(horizontal ? eventData.delta.x : 0f, vertical ? eventData.delta.y : 0f);
        if (content != null)
        {
            content.anchoredPosition += d;
        }
        Rect view = (viewport != null ? viewport : (RectTransform)transform).rect;
        Rect size = content != null ? content.rect : view;
        float spanX = size.width - view.width, spanY = size.height - view.height;
        normalizedPosition = new Vector2(
            spanX > 0f ? _normalized.x - d.x / spanX : _normalized.x,
            spanY > 0f ? _normalized.y - d.y / spanY : _normalized.y);
    }

    public virtual void OnEndDrag(PointerEventData eventData)
    {
    }
}

public class Dropdown : Selectable
{
    [Serializable]
    public class OptionData
    {
        public OptionData()
        {
        }

        public OptionData(string text) => this.text = text;

        public string text { get; set; }
        public Sprite image { get; set; }
    }

    [Serializable]
    public class DropdownEvent : UnityEvent<int>
    {
    }

    private int _value;

    public List<OptionData> options { get; set; } = new List<OptionData>();
    public DropdownEvent onValueChanged { get; set; } = new DropdownEvent();

    public int value
    {
        get => _value;
        set
        {
            int v = Mathf.Clamp(value, 0, Math.Max(0, options.Count - 1));
            if (v != _value)
            {
                _value = v;
                onValueChanged.Invoke(v);
            }
        }
    }

    public void AddOptions(List<string> texts) => texts.ForEach(t => options.Add(new OptionData(t)));

    public void ClearOptions()
    {
        options.Clear();
        _value = 0;
    }
}
