/*
 * Tints the button cover with one of two inspector colors, depending on whether the trip can
 * start.
 */
using UnityEngine;
using UnityEngine.UI;

public class StartTripButtonUI : MonoBehaviour
{
    [SerializeField] private Image _cover;

    [SerializeField] private Color _activeColor;
    [SerializeField] private Color _inactiveColor;

    public void State(bool canUse)
    {
        _cover.color = canUse ? _activeColor : _inactiveColor;
    }
}
