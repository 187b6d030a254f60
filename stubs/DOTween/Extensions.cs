// Stand-in for DOTween's settings and shortcut extension methods (not DOTween's code): the tween setters and the DO* calls the game makes.
using UnityEngine;

namespace DG.Tweening;

public static class TweenSettingsExtensions
{
    public static T SetId<T>(this T t, object id) where T : Tween
    {
        t.id = id;
        return t;
    }

    public static T SetDelay<T>(this T t, float delay) where T : Tween
    {
        t.delay = delay;
        return t;
    }

    public static T OnUpdate<T>(this T t, TweenCallback action) where T : Tween
    {
        t.onUpdate = action;
        return t;
    }

    public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
    {
        t.onComplete = action;
        return t;
    }
}

public static class ShortcutExtensions
{
    public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
    {
        return new Tweener(target, duration, () =>
        {
            Vector3 from = target.localScale;
            return p => target.localScale = Vector3.LerpUnclamped(from, endValue, p);
        });
    }

    public static Tweener DOLocalMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
    {
        return new Tweener(target, duration, () =>
        {
            Vector3 from = target.localPosition;
            return p =>
            {
                Vector3 v = Vector3.LerpUnclamped(from, endValue, p);
                target.localPosition = snapping ? new Vector3(Mathf.Round(v.x), Mathf.Round(v.y), Mathf.Round(v.z)) : v;
            };
        });
    }

    public static Tweener DOFade(this CanvasGroup target, float endValue, float duration)
    {
        return new Tweener(target, duration, () =>
        {
            float from = target.alpha;
            return p => target.alpha = from + (endValue - from) * p;
        });
    }

    public static int DOKill(this Component target, bool complete = false)
    {
        return DOTween.Kill(target, complete);
    }
}
