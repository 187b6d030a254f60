/*
 * Turns pointer input on an item image into item-level events: tap, tap release, double tap, a
 * long-press hint, drag-and-drop onto another item receiver, and hand-off of mostly vertical drags
 * to a ScrollRect. Configure must be called first. A press arms a drag and starts a long-press
 * timer. OnDrag then either forwards to the scroll rect or, past a movement threshold, spawns a
 * proxy copy that follows the pointer while the original is hidden. OnPointerUp, OnEndDrag and
 * OnDisable finish the drag, and OnEndDrag raycasts for the receiver under the pointer.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.EventSystems;
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

[RequireComponent(typeof(Image))]
public class UIGameItemTouchHandler : MonoBehaviour,
    IPointerDownHandler,
    IPointerUpHandler,
    IPointerExitHandler,
    IBeginDragHandler,
    IDragHandler,
    IEndDragHandler
{
    public ConcreteSharedLogic.src.Items.GameItem Item { get; private set; }

    /// <summary>
    /// Time of the last counted press. It becomes DateTime.MinValue after a double tap, so a third
    /// quick tap does not count again.
    /// </summary>
    public DateTime _lastTimeClick = DateTime.Now;
    
    public event OneClick OneClickEvent;
    public event OneClickPointerUp OneClickPointerUpEvent;
    public event DoubleClick DoubleClickEvent;
    public event DragEnded DragEndedEvent;
    public event DragStarted DragStartedEvent;
    public event DragEndHitted DragEndHitted;
    public event ScrollUsingEvent ScrollUseEvent;
    public event DragEndedNotHitted DragEndedNotHittedEvent;

    [SerializeField] private Image _draggableImage;
    
    public Transform CustomProxyTransfrom;

    private float _timepressed;
    /// <summary>
    /// Seconds a press must be held before the hint appears.
    /// </summary>
    public const float TimeLongClick = 0.3f;
    /// <summary>
    /// Longest gap between two presses that still counts as a double tap; presses 0.2 s apart
    /// qualify, 0.4 s apart do not.
    /// </summary>
    private const float TimeDoubleClick = 0.3f;

    private Image _imageOfThis;
    private IGameItemReciever _owner;
    private ScrollRect _scrollRect;
    private Vector2 _lastClickedPos;
    
    private bool _dragInited;
    private GameObject _draggerObj;
    private float _totalDragged;
    private bool _dragStarted;
    private Vector2 _cachedDelta;
    private bool _scrollDragCalculated;
    private bool _hided;

    /// <summary>
    /// True while the current press can still count as a plain tap. A double tap or drag movement
    /// past the threshold clears it, and it gates both the hint and OneClickPointerUpEvent.
    /// </summary>
    private bool canExecute = false;
    
    private Vector2 _startPos;
    private void Awake()
    {
        enabled = true;
        // RequireComponent guarantees an Image here when no separate draggable image is assigned.
        _imageOfThis = _draggableImage == null ? GetComponent<Image>() : _draggableImage;
    }

    public void Configure(IGameItemReciever owner, ConcreteSharedLogic.src.Items.GameItem item, ScrollRect rect = null)
    {
        Item = item;
        _owner = owner;
        _scrollRect = rect;
    }
    
    public void OnPointerDown(PointerEventData eventData)
    {
        // After Clear, presses are ignored.
        if (Item == null)
        {
            return;
        }
        _lastClickedPos = eventData.position;
        _startPos = eventData.position;
        // Fires on every press, including the second press of a double tap.
        if (OneClickEvent != null)
        {
            OneClickEvent(_owner, Item);
        }
        
        canExecute = true;
        
        // Without DoubleClickEvent subscribers, a quick second press is treated as a normal press
        // and leaves _lastTimeClick unchanged.
        if ((DateTime.Now - _lastTimeClick).TotalSeconds < TimeDoubleClick)
        {
            Debug.Log("DoubleClick " + name);
            if (DoubleClickEvent != null)
            {
                canExecute = false;
                DoubleClickEvent(_owner, Item);
                _lastTimeClick = DateTime.MinValue;
                return;
            }    
        }
        else
        {
            _lastTimeClick = DateTime.Now;
        }

        // _timepressed is reset only in OnPointerUp, so after OnPointerExit stops the coroutine, a
        // restart continues from the time already counted.
        StartCoroutine(DelayEnabling());

        if (!_dragBlocked && canExecute)
        {
            InitDrag();
            
            _dragInited = true;
        }
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        CloseHint();

        if (canExecute && OneClickPointerUpEvent != null)
        {
            OneClickPointerUpEvent(_owner, Item);
        }
        
        _timepressed = 0;
        StopAllCoroutines();
        HideThis(false);
        
        // OnEndDrag is called directly and clears _dragInited. An OnEndDrag that arrives
        // afterwards therefore takes the early-return branch instead of ending the item drag
        // twice.
        if (_dragInited)
        {
            OnEndDrag(eventData);
        }
        _dragInited = false;
        
    }
    
    private IEnumerator DelayEnabling()
    {
        while (_timepressed <= TimeLongClick)
        {
            _timepressed += Time.deltaTime;
            yield return new WaitForEndOfFrame();
        }
        
        if (canExecute)
        {
            ShowHint();
        }

    }

    public void OnPointerExit(PointerEventData eventData)
    {
        StopAllCoroutines();
    }

    public void InitDrag()
    {
        _dragStarted = false;
        _totalDragged = 0;
        _scrollDragCalculated = false;
        _cachedDelta = Vector2.zero;
    }
    
    private void HideThis(bool hide)
    {
        // The guard stops the owner from being told twice about the same state. _owner must
        // already be set through Configure.
        if (_hided == hide)
        {
            return;
        }
        _hided = hide;
        _imageOfThis.color = hide ? new Color(0,0,0,0) : Color.white;
        var txt = GetComponentInChildren<Text>();
        if (txt != null)
        {
            txt.enabled = !hide;    
        }
        _owner.HideForDrag(hide);
        
    }

    public void OnBeginDrag(PointerEventData eventData)
    {

    }

    public void OnDrag(PointerEventData eventData)
    {
        if (!_dragInited)
        {
            //for scroll 
            if (_scrollRect != null)
            {
                // _cachedDelta equal to Vector2.one marks that the scroll rect already received
                // OnBeginDrag for this gesture; OnEndDrag and InitDrag reset it.
                if (_cachedDelta != Vector2.one)
                {
                    if (ScrollUseEvent != null)
                    {
                        ScrollUseEvent(_owner, Item);
                    }
                    
                    _scrollRect.OnBeginDrag(eventData);
                    _cachedDelta = Vector2.one;
                }
                if (ScrollUseEvent != null)
                {
                    ScrollUseEvent(_owner, Item);
                }
                _scrollRect.OnDrag(eventData);
            }
            return;
        }

        _cachedDelta += eventData.delta;
        _totalDragged += eventData.delta.sqrMagnitude;
        // The threshold sums squared per-event deltas, not the squared total distance. One 6-pixel
        // step gives 36 and does not pass; three 4-pixel steps give 48 and do.
        if (_totalDragged > 36)
        {
            CloseHint();
            
            canExecute = false;
            if (_scrollRect != null && !_scrollDragCalculated)
            {
                _scrollDragCalculated = true;
                // Decided once per gesture from the press position. Moving from (0,0) to (3,10)
                // gives about 73 degrees and goes to the scroll rect; (10,3) gives about 17
                // degrees and becomes an item drag.
                var angle = Mathf.Atan2(eventData.position.y - _startPos.y, eventData.position.x - _startPos.x) * Mathf.Rad2Deg;
                var abs = Mathf.Abs(angle);
                if (abs > 45 && abs < 135)
                {
                    //uses Scroll
                    _dragInited = false;
                    // With _dragInited cleared, every later OnDrag of this gesture goes to the
                    // scroll branch above.
                    return;
                }
            }
            
            if (!_dragStarted)
            {
                // Clones the image object under the SimpleUI root and keeps its world position;
                // DragStartedEvent fires once per gesture.
                _draggerObj = Instantiate(_imageOfThis.gameObject, SingletonMonoBehaviour<SimpleUI.SimpleUI>.Instance.transform, true);
                if (DragStartedEvent != null)
                {
                    DragStartedEvent(_owner, Item);
                }
                _dragStarted = true;    
            }
            HideThis(true);
            _draggerObj.transform.position = eventData.position;    
        }
    }
    private void OnDisable()
    {
        // Disabling mid-drag removes the proxy, restores the original, and sends the same ended
        // and not-hit events as a drop on empty space.
        if (_draggerObj != null)
        {
            Destroy(_draggerObj);
            _dragInited = false;
            HideThis(false);

	        if (_dragStarted)
	        {
	            if (DragEndedEvent != null)
	            {
	                DragEndedEvent(_owner);
	            }
	            if (DragEndedNotHittedEvent != null)
	            {
	                DragEndedNotHittedEvent(_owner);
	            }    
	        }
        }
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        if (_draggerObj != null)
        {
            Destroy(_draggerObj);    
        }
        // Not armed means either a scroll gesture or an item drag that OnPointerUp already
        // finished; either way, only the scroll rect's drag is closed here.
        if (!_dragInited)
        {
            if (_scrollRect != null)
            {
                if (ScrollUseEvent != null)
                {
                    ScrollUseEvent(_owner, Item);
                }
                _scrollRect.OnEndDrag(eventData);    
                _cachedDelta = Vector2.zero;
            }

            return;
        }
        
        _dragInited = false;
        HideThis(false);

        if (_dragStarted)
        {
            if (DragEndedEvent != null)
            {
                DragEndedEvent(_owner);
            }
        
            EventSystem.current.RaycastAll(eventData, results);
            // A hit counts if its parent chain has an IGameItemReciever. The first such hit in
            // raycast order is the drop target passed to DragEndHitted along with the item and its
            // source owner.
            var allTargetItems = results.Where(c => c.gameObject.GetComponentInParent<IGameItemReciever>() != null).ToArray();

            if (allTargetItems.Any())
            {
                var raycastResult = allTargetItems.First();


                if (DragEndHitted != null)
                {
                    DragEndHitted(Item, _owner, raycastResult.gameObject.GetComponentInParent<IGameItemReciever>());
                }
            }
            else
            {
                if (DragEndedNotHittedEvent != null)
                {
                    DragEndedNotHittedEvent(_owner);
                }
            }    
        }
    }

    private readonly List<RaycastResult> results = new List<RaycastResult>();
    
    /// <summary>
    /// Clears only the configuration; event subscribers stay until ClearEvents.
    /// </summary>
    public void Clear()
    {
        Item = null;
        _owner = null;
        _scrollRect = null;
    }

    public void ShowHint()
    {
        SimpleUI.HintShower.HintView.ShowFor(Item, _lastClickedPos, 0.6f);
    }

    public void CloseHint()
    {
        SimpleUI.HintShower.HintView.Hide();
    }

    /// <summary>
    /// Walks each invocation list, leaving all eight events without listeners.
    /// </summary>
    public void ClearEvents()
    {
        if (OneClickEvent != null)
        {
            foreach (var del in OneClickEvent.GetInvocationList())
            {
                OneClickEvent -= (OneClick) del;    
            }
        }
        if (OneClickPointerUpEvent != null)
        {
            foreach (var del in OneClickPointerUpEvent.GetInvocationList())
            {
                OneClickPointerUpEvent -= (OneClickPointerUp) del;    
            }
        }
        if (DoubleClickEvent != null)
        {
            foreach (var del in DoubleClickEvent.GetInvocationList())
            {
                DoubleClickEvent -= (DoubleClick) del;    
            }    
        }
        if (DragEndedEvent != null)
        {
            foreach (var del in DragEndedEvent.GetInvocationList())
            {
                DragEndedEvent -= (DragEnded) del;    
            }    
        }
        if (DragStartedEvent != null)
        {
            foreach (var del in DragStartedEvent.GetInvocationList())
            {
                DragStartedEvent -= (DragStarted) del;    
            }    
        }
        if (DragEndHitted != null)
        {
            foreach (var del in DragEndHitted.GetInvocationList())
            {
                DragEndHitted -= (DragEndHitted) del;    
            }    
        }
        if (ScrollUseEvent != null)
        {
            foreach (var del in ScrollUseEvent.GetInvocationList())
            {
                ScrollUseEvent -= (ScrollUsingEvent) del;    
            }    
        }
        if (DragEndedNotHittedEvent != null)
        {
            foreach (var del in DragEndedNotHittedEvent.GetInvocationList())
            {
                DragEndedNotHittedEvent -= (DragEndedNotHitted) del;    
            }    
        }
    }
    
    private bool _dragBlocked;
    /// <summary>
    /// Affects only later presses; a drag already armed by OnPointerDown continues.
    /// </summary>
    public void BlockDrag(bool block)
    {
        _dragBlocked = block;
    }
}
