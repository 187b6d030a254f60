/*
 * Drives an aiming crosshair that stays idle until LockAim is called. While locked, Update moves
 * each part toward its FinalPos every frame, fades its colour toward the locked colour and spins
 * the whole crosshair. CanHit only sets the alpha used during that blend. UnLockAim snaps every
 * part back to StartPos and the normal colour and clears the rotation.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class RangeCrosshairUI : MonoBehaviour
{
    [SerializeField] private Color _normalColor;
    [SerializeField] private Color _lockedColor;
    [SerializeField] private List<CrosshairPart> _crossHairParts;

    private bool _isCanHit;
    private bool _isLocked;

    public void LockAim()
    {
        if (_isLocked == true) {
            return;
        }
        _isLocked = true;
    }

    public void CanHit(bool isCanHit)
    {
        _isCanHit = isCanHit;
    }

    void Update()
    {
        if (_isLocked == false) {
            return;
        }
        
        foreach (var part in _crossHairParts) {
            // The lerp factor is capped at 1, so at 60 fps (t about 0.17) each part covers about a
            // sixth of the remaining gap per frame.
            part.CrosshairPartTransform.anchoredPosition = Vector2.Lerp(part.CrosshairPartTransform.anchoredPosition, part.FinalPos, Time.deltaTime * 10f);
            // The colour eases toward the locked colour; alpha is full when a hit is possible and
            // half otherwise.
            var color = Color.Lerp(part.CrosshairImage.color, _lockedColor, Time.deltaTime * 2f);
            part.CrosshairImage.color = new Color(color.r, color.g, color.b, _isCanHit ? 1.0f : 0.5f);
        }

        // Spins about the forward axis at 60 degrees a second while locked.
        transform.rotation *= Quaternion.Euler(transform.forward * (60f * Time.deltaTime));
    }

    public void UnLockAim()
    {
        _isLocked = false;

        foreach (var part in _crossHairParts) {
            part.CrosshairPartTransform.anchoredPosition = part.StartPos;
            part.CrosshairImage.color = _normalColor;
        }

        transform.rotation = Quaternion.identity;
    }
}

/// <summary>
/// Serialized so the list of parts and their two anchored positions can be set in the Inspector.
/// </summary>
[System.Serializable]
class CrosshairPart
{
    public string Name;
    public RectTransform CrosshairPartTransform;
    public Image CrosshairImage;

    public Vector2 StartPos;
    public Vector2 FinalPos;
}
