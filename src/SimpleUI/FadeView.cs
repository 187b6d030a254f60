using System;
using DG.Tweening;
using UnityEngine;

namespace SimpleUI
{
    /// <summary>
    /// Darkens (FadeIn) or clears (FadeOut) the whole screen over a time, then calls back.
    /// </summary>
    [RequireComponent(typeof(CanvasGroup))]
    public class FadeView : MonoBehaviour
    {
        public enum FadeType
        {
            FadeIn,
            FadeOut
        }

        public void Show(float time, Action onEnd, FadeType fadeType)
        {
            gameObject.SetActive(true);
            transform.SetAsLastSibling();
            var group = GetComponent<CanvasGroup>();
            group.alpha = fadeType == FadeType.FadeIn ? 0 : 1;
            group.DOFade(fadeType == FadeType.FadeIn ? 1 : 0, time).OnComplete(() => onEnd?.Invoke());
        }
    }
}
