// Stand-in for UnityEngine.UI's Selectable, Button, Toggle, ToggleGroup and Slider (not Unity's code): values and listeners fired as Unity fires them.
using System;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI;

[RequireComponent(typeof(RectTransform))]
public class Selectable : UIBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerEnterHandler, IPointerExitHandler
{
    private Graphic _targetGraphic;

    public bool interactable { get; set; } = true;

    /// <summary>
    /// Without an assigned graphic this getter falls back to a Graphic on the same object. Unity's
    /// getter returns only the assigned one.
    /// </summary>
    public Graphic targetGraphic { get => _targetGraphic ? _targetGraphic : GetComponent<Graphic>(); set => _targetGraphic = value; }

    public Image image { get => targetGraphic as Image; set => targetGraphic = value; }

    public virtual bool IsInteractable()
    {
        for (Transform t = transform; t != null && interactable; t = t.parent)
        {
            foreach (CanvasGroup g in t.GetComponents<CanvasGroup>())
            {
                if (g.enabled && (!g.interactable || g.ignoreParentGroups))
                {
                    return g.interactable;
                }
            }
        }
        return interactable;
    }

    /// <summary>
    /// The pointer handlers do nothing here. Unity's select the object and change its look on each
    /// press, release, enter and exit.
    /// </summary>
    public virtual void OnPointerDown(PointerEventData eventData)
    {
    }

    public virtual void OnPointerUp(PointerEventData eventData)
    {
    }

    public virtual void OnPointerEnter(PointerEventData eventData)
    {
    }

    public virtual void OnPointerExit(PointerEventData eventData)
    {
    }
}

public class Button : Selectable, IPointerClickHandler, ISubmitHandler
{
    [Serializable]
    public class ButtonClickedEvent : UnityEvent
    {
    }

    public ButtonClickedEvent onClick { get; set; } = new ButtonClickedEvent();

    public virtual void OnPointerClick(PointerEventData eventData)
    {
        if (eventData.button == PointerEventData.InputButton.Left)
        {
            OnSubmit(eventData);
        }
    }

    public virtual void OnSubmit(BaseEventData eventData)
    {
        if (IsActive() && IsInteractable())
        {
            onClick.Invoke();
        }
    }
}

public class ToggleGroup : UIBehaviour
{
    [NonSerialized] internal readonly List<Toggle> _toggles = new List<Toggle>();

    public bool allowSwitchOff { get; set; }

    public bool AnyTogglesOn() => _toggles.Exists(t => t.isOn);
}

public class Toggle : Selectable, IPointerClickHandler, ISubmitHandler
{
    [Serializable]
    public class ToggleEvent : UnityEvent<bool>
    {
    }

    private bool _isOn;
    private ToggleGroup _group;

    public ToggleEvent onValueChanged { get; set; } = new ToggleEvent();

    public ToggleGroup group
    {
        get => _group;
        set
        {
            _group?._toggles.Remove(this);
            _group = value;
            OnEnable();
        }
    }

    private void OnEnable()
    {
        if (_group != null && !_group._toggles.Contains(this))
        {
            _group._toggles.Add(this);
        }
        TurnOthersOff();
    }

    private void TurnOthersOff()
    {
        if (_isOn && _group != null)
        {
            _group._toggles.FindAll(t => t != this).ForEach(t => t.isOn = false);
        }
    }

    public bool isOn
    {
        get => _isOn;
        set
        {
            if (_isOn != value)
            {
                _isOn = value;
                TurnOthersOff();
                onValueChanged.Invoke(value);
            }
        }
    }

    public virtual void OnPointerClick(PointerEventData eventData)
    {
        if (eventData.button == PointerEventData.InputButton.Left)
        {
            OnSubmit(eventData);
        }
    }

    public virtual void OnSubmit(BaseEventData eventData)
    {
        if (IsActive() && IsInteractable() && !(_isOn && _group != null && !_group.allowSwitchOff))
        {
            isOn = !isOn;
        }
    }
}

public class Slider : Selectable
{
    [Serializable]
    public class SliderEvent : UnityEvent<float>
    {
    }

    private float _value;

    public SliderEvent onValueChanged { get; set; } = new SliderEvent();
    /// <summary>
    /// Changing minValue, maxValue or wholeNumbers leaves value as it is here. Unity clamps and
    /// rounds the current value again when any of them changes.
    /// </summary>
    public float minValue { get; set; }
    public float maxValue { get; set; } = 1f;
    public bool wholeNumbers { get; set; }

    public float value
    {
        get => _value;
        set
        {
            float v = Mathf.Clamp(value, minValue, maxValue);
            v = wholeNumbers ? Mathf.Round(v) : v;
            if (_value != v)
            {
                _value = v;
                onValueChanged.Invoke(v);
            }
        }
    }
}
