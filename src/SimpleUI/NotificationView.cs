/*
 * Shows one toast made of a label, an optional icon and a background. Each part fades up to its
 * configured alpha, holds, then fades back to zero through DOTween tweens that use the GameObject
 * as their id. Show kills earlier tweens with that id and resets the alphas, so a reused view
 * starts over. Cancel also kills them and deactivates the view. IsShowing is true from Show until
 * the background's hide tween completes or Cancel runs, and controllers read it to find a free
 * view.
 */
using DG.Tweening;
using UI.PlayerControls;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace SimpleUI
{
    public class NotificationView : MonoBehaviour
    {
        [SerializeField] private Transform _transformToMove;
        [SerializeField] TextMeshProUGUI _label;
        [SerializeField] Image _icon;
        [SerializeField] Image _bgImage;
        
        /// <summary>
        /// Target alphas for the show tweens; the hide tweens always go back to 0.
        /// </summary>
        [Range(0f, 1.0f)] [SerializeField] float _labelShowedAlpha;
        [Range(0f, 1.0f)] [SerializeField] float _bgImageShowedAlpha;
        [Range(0f, 1.0f)] [SerializeField] float _iconShowedAlpha;

        public bool IsShowing { get; private set; }

        private void Awake()
        {
            SetDefaultSettings();
        }

        /// <summary>
        /// It'll set alpha to 0. Use it on Awake if you want disable 
        /// notifications at once.
        /// </summary>
        private void SetDefaultSettings()
        {
             _label.color = new Color(_label.color.r, _label.color.g, _label.color.b, 0);
            _bgImage.color = new Color(_bgImage.color.r, _bgImage.color.g, _bgImage.color.b, 0);
            _icon.color = new Color(_icon.color.r, _icon.color.g, _icon.color.b, 0);

            // Falls back to the view's own transform when no separate transform is set.
            if (_transformToMove == null)
            {
                _transformToMove = transform;
            }
        }

        /// <param name="data">it's UI settings</param>
        /// <param name="text">it controls into .Text property</param>
        public void Show(NotificationViewData data, string text, Sprite icon = null)
        {
            gameObject.SetActive(true);

            // Stops the show and hide tweens of an earlier toast so that its completion callback
            // does not clear IsShowing for this one.
            DOTween.Kill(gameObject, false);

            _label.text = text;

            SetDefaultSettings();
            IsShowing = true;
            _icon.sprite = icon;
            _icon.gameObject.SetActive(icon != null);
            _transformToMove.localPosition = data.MovementStartPos;
            
            DOTween.ToAlpha(() => _label.color, color => _label.color = color, _labelShowedAlpha, data.ShowTime)
                .SetId(gameObject);
            DOTween.ToAlpha(() => _bgImage.color, color => _bgImage.color = color, _bgImageShowedAlpha, data.ShowTime)
                .SetId(gameObject);
            DOTween.ToAlpha(() => _icon.color, color => _icon.color = color, _iconShowedAlpha, data.ShowTime)
                .SetId(gameObject);
            
            // The delay is counted from this call, not from the end of the show fade. For example,
            // with ShowTime 0.3 and DelayTime 2, the toast is fully visible from 0.3 s to 2 s.
            DOTween.ToAlpha(() => _label.color, color => _label.color = color, 0f, data.HideTime)
                .SetDelay(data.DelayTime).SetId(gameObject);
            DOTween.ToAlpha(() => _icon.color, color => _icon.color = color, 0f, data.HideTime)
                .SetDelay(data.DelayTime).SetId(gameObject);
            DOTween.ToAlpha(() => _bgImage.color, color => _bgImage.color = color, 0f, data.HideTime).
                SetDelay(data.DelayTime).SetId(gameObject).OnComplete(() => { IsShowing = false; gameObject.SetActive(true);});

            // Slides from MovementStartPos to the local origin, on its own duration MovementTime.
            _transformToMove.DOLocalMove(Vector3.zero, data.MovementTime);
        }

        /// <summary>
        /// Cancels alpha tweeners and hides the view
        /// </summary>
        public void Cancel()
        {
            // Does nothing when no toast is showing.
            if(IsShowing)
            {
                DOTween.Kill(gameObject, false);

                SetDefaultSettings();

                // Puts the view back at the origin so that the next Show starts cleanly from
                // MovementStartPos.
                _transformToMove.localPosition = Vector3.zero;
                IsShowing = false;
                gameObject.SetActive(false);
            }
        }
    }
}
