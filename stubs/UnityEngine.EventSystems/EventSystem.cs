// Stand-in for UnityEngine.EventSystems (not Unity's code): pointer handler interfaces, event data and the EventSystem whose raycast returns what PlayerLoop presses, under what is drawn over it.
using System.Collections.Generic;
using UnityEngine;

namespace UnityEngine.EventSystems;

public interface IEventSystemHandler
{
}

public interface IPointerEnterHandler : IEventSystemHandler
{
    void OnPointerEnter(PointerEventData eventData);
}

public interface IPointerExitHandler : IEventSystemHandler
{
    void OnPointerExit(PointerEventData eventData);
}

public interface IPointerDownHandler : IEventSystemHandler
{
    void OnPointerDown(PointerEventData eventData);
}

public interface IPointerUpHandler : IEventSystemHandler
{
    void OnPointerUp(PointerEventData eventData);
}

public interface IPointerClickHandler : IEventSystemHandler
{
    void OnPointerClick(PointerEventData eventData);
}

public interface IInitializePotentialDragHandler : IEventSystemHandler
{
    void OnInitializePotentialDrag(PointerEventData eventData);
}

public interface IBeginDragHandler : IEventSystemHandler
{
    void OnBeginDrag(PointerEventData eventData);
}

public interface IDragHandler : IEventSystemHandler
{
    void OnDrag(PointerEventData eventData);
}

public interface IEndDragHandler : IEventSystemHandler
{
    void OnEndDrag(PointerEventData eventData);
}

public interface IDropHandler : IEventSystemHandler
{
    void OnDrop(PointerEventData eventData);
}

public interface ISubmitHandler : IEventSystemHandler
{
    void OnSubmit(BaseEventData eventData);
}

public class UIBehaviour : MonoBehaviour
{
    public virtual bool IsActive() => isActiveAndEnabled;
}

public class BaseEventData
{
    public BaseEventData(EventSystem eventSystem) => currentEventSystem = eventSystem;

    public EventSystem currentEventSystem { get; }
    public bool used { get; private set; }

    public void Use() => used = true;
}

public struct RaycastResult
{
    public GameObject gameObject { get; set; }
    public int depth;
    public Vector2 screenPosition;
    public Vector3 worldPosition;
}

public class PointerEventData : BaseEventData
{
    public enum InputButton
    {
        Left = 0,
        Right = 1,
        Middle = 2,
    }

    public PointerEventData(EventSystem eventSystem) : base(eventSystem)
    {
    }

    public int pointerId { get; set; } = -1;
    public InputButton button { get; set; }
    public Vector2 position { get; set; }
    public Vector2 delta { get; set; }
    public Vector2 pressPosition { get; set; }
    public int clickCount { get; set; }
    public bool dragging { get; set; }
    public bool eligibleForClick { get; set; }
    public RaycastResult pointerCurrentRaycast { get; set; }
    public RaycastResult pointerPressRaycast { get; set; }
    public GameObject pointerEnter { get; set; }
    public GameObject pointerPress { get; set; }
    public GameObject rawPointerPress { get; set; }
    public GameObject pointerDrag { get; set; }
}

public class EventSystem : UIBehaviour
{
    internal static GameObject s_pointerTarget;
    internal static List<GameObject> s_covers = new List<GameObject>();
    private GameObject _selected;

    public static EventSystem current { get; set; }

    public GameObject currentSelectedGameObject => _selected;

    private void OnEnable() => current = this;

    private void OnDisable()
    {
        if (current == this)
        {
            current = null;
        }
    }

    /// <summary>
    /// Only stores the object, whereas Unity's EventSystem also sends deselect to the old object
    /// and select to the new one.
    /// </summary>
    public void SetSelectedGameObject(GameObject selected) => _selected = selected;

    public bool IsPointerOverGameObject() => s_pointerTarget != null;

    /// <summary>
    /// The pointerId is ignored here, whereas Unity asks about that particular pointer.
    /// </summary>
    public bool IsPointerOverGameObject(int pointerId) => s_pointerTarget != null;

    public void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults)
    {
        raycastResults.Clear();
        var hits = new List<GameObject>(s_covers);
        GameObject target = s_pointerTarget;
        if (target != null && target.activeInHierarchy)
        {
            for (Transform t = target.transform; t != null; t = t.parent)
            {
                // The pressed object counts as hit even without a raycast-target Graphic, which
                // Unity's raycasters would pass over.
                if (t.gameObject == target || IsRaycastTarget(t.gameObject))
                {
                    hits.Add(t.gameObject);
                }
            }
        }
        foreach (GameObject hit in hits)
        {
            raycastResults.Add(new RaycastResult
            {
                gameObject = hit,
                depth = 1000 - raycastResults.Count,
                screenPosition = eventData != null ? eventData.position : Vector2.zero,
                worldPosition = hit.transform.position,
            });
        }
    }

    internal static bool IsRaycastTarget(GameObject go)
    {
        foreach (UI.Graphic g in go.GetComponents<UI.Graphic>())
        {
            if (g.raycastTarget && g.isActiveAndEnabled)
            {
                return true;
            }
        }
        return false;
    }
}
