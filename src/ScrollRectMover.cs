/*
 * Scrolls a dropdown's list so the selected option is near the visible area, based on its index in
 * the option list.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using UnityEngine.Profiling;

public class ScrollRectMover : MonoBehaviour
{
    private ScrollRect _scrollRect;
    private int _value;
    private int _maxValue;

    void Start()
    {
        _scrollRect = GetComponent<ScrollRect>();
        Dropdown dropDown = GetComponentInParent<Dropdown>();
        
        _value = dropDown.value;
        _maxValue = dropDown.options.Count;

        // Waits one frame so the ScrollRect has finished its layout before the position is set.
        StartCoroutine(ScrollAfterFrame(1));
    }

    IEnumerator ScrollAfterFrame(int frames)
    {
        for (int i = 0; i < frames; i++) yield return null;
        // For option 2 of 10 this gives 1 - 0.2 = 0.8. Zero options leave the scroll position
        // unchanged.
        if (_maxValue > 0)
            _scrollRect.verticalNormalizedPosition = 1f - (float)_value / _maxValue;
    }
}
