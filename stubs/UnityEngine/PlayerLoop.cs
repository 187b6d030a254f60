// Stand-in for the engine's frame loop and touch input (not Unity's code): how the host runs a frame, presses, drags, pauses and fills the Resources folder with prefabs.
using System;
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine;

public static class PlayerLoop
{
    /// <summary>
    /// A frame here runs no FixedUpdate or physics step, which Unity runs before Update.
    /// </summary>
    public static void Step(float deltaTime)
    {
        Lifecycle.step++;
        Lifecycle.gameDepth++;
        try
        {
            Time.Advance(deltaTime);
            SceneManagement.SceneManager.LoadPending();
            Lifecycle.RunStarts();
            Lifecycle.Broadcast("Update", mb => mb._started && mb.isActiveAndEnabled);
            Lifecycle.RunInvokes();
            Lifecycle.ResumeCoroutines(false);
            Lifecycle.Broadcast("LateUpdate", mb => mb._started && mb.isActiveAndEnabled);
            DG.Tweening.TweenManager.Update(Time.deltaTime);
            Lifecycle.inEndOfFrame = true;
            Lifecycle.ResumeCoroutines(true);
        }
        finally
        {
            Lifecycle.inEndOfFrame = false;
            Lifecycle.gameDepth--;
        }
        // Destroyed objects are removed only after the end-of-frame coroutines here, so those
        // coroutines still see them. Unity removes them after the update loop and before
        // rendering.
        Lifecycle.FlushDestroys();
        Time.frameCount++;
    }

    /// <summary>
    /// Puts a prefab (or any asset) where Resources.Load finds it, as the project's Resources
    /// folder would hold it.
    /// </summary>
    public static void SetResource(string path, Object asset) => Resources.s_assets[path] = asset;

    /// <summary>
    /// Holds an input axis (a key or a gamepad stick) at a value until it is set again.
    /// </summary>
    public static void SetAxis(string axisName, float value) => Input.s_axes[axisName] = value;

    public static void Pause(bool paused) => Lifecycle.Broadcast("OnApplicationPause", mb => mb._awoken, paused);

    public static void Press(GameObject target)
    {
        PointerEventData data = Begin(target);
        if (data == null)
        {
            return;
        }
        // The finger lands on what is drawn over the target's point, if anything is.
        EventSystem.s_covers = Covers(target);
        GameObject hit = EventSystem.s_covers.Count > 0 ? EventSystem.s_covers[0] : target;
        try
        {
            Chain<IPointerEnterHandler>(hit, h => h.OnPointerEnter(data));
            GameObject down = ExecuteHierarchy<IPointerDownHandler>(hit, h => h.OnPointerDown(data));
            GameObject click = HandlerOf<IPointerClickHandler>(hit);
            data.pointerPress = down ?? click;
            // Pointer-up goes to the first up-handler above the hit object here, while Unity's
            // input module sends it only to pointerPress.
            ExecuteHierarchy<IPointerUpHandler>(hit, h => h.OnPointerUp(data));
            if (click != null && click == data.pointerPress)
            {
                Execute<IPointerClickHandler>(click, h => h.OnPointerClick(data));
            }
            Chain<IPointerExitHandler>(hit, h => h.OnPointerExit(data));
        }
        finally
        {
            EventSystem.s_pointerTarget = null;
            EventSystem.s_covers.Clear();
        }
    }

    /// <summary>
    /// The raycast targets drawn over the target's point under its root, topmost first: a panel
    /// stretched over its parent (a screen-wide blocker) and, above it, a child of such a panel
    /// whose rect holds the point (a hole in it). Nothing else is laid out here, so nothing else
    /// covers.
    /// </summary>
    private static List<GameObject> Covers(GameObject target)
    {
        var covers = new List<GameObject>();
        if (!(target.transform is RectTransform))
        {
            return covers;
        }
        Vector2 p = target.transform.position;
        foreach (GameObject go in Lifecycle.gameObjects)
        {
            Transform t = go.transform;
            if (go.activeInHierarchy && t is RectTransform rt && t.root == target.transform.root && !t.IsChildOf(target.transform)
                && !target.transform.IsChildOf(t) && EventSystem.IsRaycastTarget(go) && DrawnAfter(t, target.transform)
                && (IsStretched(rt) || Contains(rt, p) && t.parent is RectTransform panel && IsStretched(panel)))
            {
                covers.Add(go);
            }
        }
        covers.Sort((a, b) => DrawnAfter(a.transform, b.transform) ? -1 : 1);
        return covers;
    }

    private static bool IsStretched(RectTransform rt) => rt.anchorMin == Vector2.zero && rt.anchorMax == Vector2.one;

    private static bool Contains(RectTransform rt, Vector2 p)
    {
        Rect r = rt.rect;
        Vector3 s = rt.lossyScale;
        Vector3 c = rt.position;
        return Mathf.Abs(p.x - c.x - r.center.x * s.x) <= r.width * Mathf.Abs(s.x) / 2f
               && Mathf.Abs(p.y - c.y - r.center.y * s.y) <= r.height * Mathf.Abs(s.y) / 2f;
    }

    /// <summary>
    /// Whether a is drawn after b: a child after its parent, a later sibling's branch after an
    /// earlier one's.
    /// </summary>
    private static bool DrawnAfter(Transform a, Transform b)
    {
        var pathA = new List<Transform>();
        var pathB = new List<Transform>();
        for (Transform t = a; t != null; t = t.parent)
        {
            pathA.Insert(0, t);
        }
        for (Transform t = b; t != null; t = t.parent)
        {
            pathB.Insert(0, t);
        }
        int i = 0;
        while (i < pathA.Count && i < pathB.Count && pathA[i] == pathB[i])
        {
            i++;
        }
        if (i == pathA.Count || i == pathB.Count)
        {
            return i == pathB.Count && i < pathA.Count;
        }
        return pathA[i].GetSiblingIndex() > pathB[i].GetSiblingIndex();
    }

    public static void Drag(GameObject from, GameObject to)
    {
        PointerEventData data = Begin(from);
        if (data == null || to == null)
        {
            EventSystem.s_pointerTarget = null;
            return;
        }
        try
        {
            Chain<IPointerEnterHandler>(from, h => h.OnPointerEnter(data));
            GameObject down = ExecuteHierarchy<IPointerDownHandler>(from, h => h.OnPointerDown(data));
            data.pointerPress = down ?? HandlerOf<IPointerClickHandler>(from);
            GameObject dragged = HandlerOf<IDragHandler>(from);
            data.pointerDrag = dragged;
            data.eligibleForClick = false;
            Execute<IInitializePotentialDragHandler>(dragged, h => h.OnInitializePotentialDrag(data));
            // The drag starts however short the move is, while Unity's input modules wait until
            // the pointer passes EventSystem.pixelDragThreshold.
            data.dragging = true;
            Execute<IBeginDragHandler>(dragged, h => h.OnBeginDrag(data));
            Chain<IPointerExitHandler>(from, h => h.OnPointerExit(data));
            Vector2 start = data.position;
            EventSystem.s_pointerTarget = to;
            // Nothing lays UI out here, so two objects may share a point; the finger still travels.
            data.position = ScreenPoint(to) == start ? start + new Vector2(100f, 0f) : ScreenPoint(to);
            data.delta = data.position - start;
            data.pointerCurrentRaycast = Hit(to, data.position);
            data.pointerEnter = to;
            Chain<IPointerEnterHandler>(to, h => h.OnPointerEnter(data));
            Execute<IDragHandler>(dragged, h => h.OnDrag(data));
            data.delta = Vector2.zero;
            // Drop and end-drag come before pointer-up here, while Unity's input module sends
            // pointer-up to the pressed object first and only then sends drop and end-drag.
            ExecuteHierarchy<IDropHandler>(to, h => h.OnDrop(data));
            Execute<IEndDragHandler>(dragged, h => h.OnEndDrag(data));
            data.dragging = false;
            ExecuteHierarchy<IPointerUpHandler>(from, h => h.OnPointerUp(data));
            Chain<IPointerExitHandler>(to, h => h.OnPointerExit(data));
        }
        finally
        {
            EventSystem.s_pointerTarget = null;
        }
    }

    private static PointerEventData Begin(GameObject target)
    {
        if (target == null || !target.activeInHierarchy)
        {
            Debug.LogWarning("PlayerLoop: cannot press " + (target == null ? "a missing object" : target.name + ", it is inactive"));
            return null;
        }
        // Every enabled CanvasGroup up to the root is checked here, while Unity stops climbing at
        // a group whose ignoreParentGroups is set.
        for (Transform t = target.transform; t != null; t = t.parent)
        {
            foreach (CanvasGroup g in t.GetComponents<CanvasGroup>())
            {
                if (g.enabled && !g.blocksRaycasts)
                {
                    Debug.LogWarning("PlayerLoop: " + target.name + " does not take pointer events (CanvasGroup.blocksRaycasts is off)");
                    return null;
                }
            }
        }
        EventSystem.s_pointerTarget = target;
        Vector2 p = ScreenPoint(target);
        RaycastResult hit = Hit(target, p);
        return new PointerEventData(EventSystem.current)
        {
            position = p,
            pressPosition = p,
            pointerCurrentRaycast = hit,
            pointerPressRaycast = hit,
            pointerEnter = target,
            rawPointerPress = target,
            eligibleForClick = true,
            clickCount = 1,
        };
    }

    private static Vector2 ScreenPoint(GameObject go)
    {
        Camera cam = Camera.main;
        // A RectTransform's world position is taken as its screen point, which matches Unity only
        // for a Screen Space Overlay canvas.
        if (go.transform is RectTransform || cam == null)
        {
            return go.transform.position;
        }
        return cam.WorldToScreenPoint(go.transform.position);
    }

    private static RaycastResult Hit(GameObject go, Vector2 p) => new RaycastResult { gameObject = go, screenPosition = p, worldPosition = go.transform.position };

    private static List<T> Handlers<T>(GameObject go)
    {
        var list = new List<T>();
        foreach (T h in go.GetComponents<T>())
        {
            if (!(h is Behaviour b) || b.isActiveAndEnabled)
            {
                list.Add(h);
            }
        }
        return list;
    }

    private static GameObject HandlerOf<T>(GameObject from)
    {
        for (Transform t = from.transform; t != null; t = t.parent)
        {
            if (Handlers<T>(t.gameObject).Count > 0)
            {
                return t.gameObject;
            }
        }
        return null;
    }

    private static void Execute<T>(GameObject go, Action<T> call)
    {
        if (go == null)
        {
            return;
        }
        foreach (T h in Handlers<T>(go))
        {
            Lifecycle.gameDepth++;
            try
            {
                call(h);
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
            finally
            {
                Lifecycle.gameDepth--;
            }
        }
    }

    private static GameObject ExecuteHierarchy<T>(GameObject from, Action<T> call)
    {
        GameObject go = HandlerOf<T>(from);
        Execute(go, call);
        return go;
    }

    private static void Chain<T>(GameObject from, Action<T> call)
    {
        for (Transform t = from.transform; t != null; t = t.parent)
        {
            Execute(t.gameObject, call);
        }
    }
}
