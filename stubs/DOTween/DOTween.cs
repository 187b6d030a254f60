// Stand-in for DOTween's DOTween, Tween and Tweener (not DOTween's code): tweens advanced by PlayerLoop.Step that ease to their end value and run their callbacks.
using System;
using System.Collections.Generic;
using DG.Tweening.Core;
using UnityEngine;

namespace DG.Tweening;

public delegate void TweenCallback();

public abstract class Tween
{
    internal object target;
    internal object id;
    internal float delay;
    internal float duration;
    internal TweenCallback onUpdate, onComplete;
    internal Func<Action<float>> begin;
    private Action<float> _apply;
    private float _elapsed;
    private bool _killed;

    internal bool Matches(object targetOrId) => Equals(target, targetOrId) || Equals(id, targetOrId);

    internal void Update(float dt)
    {
        if (_killed)
        {
            return;
        }
        if (target is UnityEngine.Object o && !o)
        {
            Kill(false);
            return;
        }
        _elapsed += dt;
        if (_elapsed < delay)
        {
            return;
        }
        _apply ??= begin();
        float t = _elapsed - delay;
        if (t >= duration)
        {
            Finish();
            return;
        }
        float p = t / duration;
        // Progress always follows the out-quad ease, DOTween's default, because this stub offers
        // no SetEase to pick another.
        _apply(1f - (1f - p) * (1f - p));
        onUpdate?.Invoke();
    }

    private void Finish()
    {
        _apply ??= begin();
        _apply(1f);
        onUpdate?.Invoke();
        onComplete?.Invoke();
        Kill(false);
    }

    public void Kill(bool complete = false)
    {
        if (_killed)
        {
            return;
        }
        if (complete)
        {
            Finish();
            return;
        }
        _killed = true;
        TweenManager.tweens.Remove(this);
    }
}

public class Tweener : Tween
{
    internal Tweener(object target, float duration, Func<Action<float>> begin)
    {
        this.target = target;
        this.duration = duration;
        this.begin = begin;
        TweenManager.tweens.Add(this);
    }
}

internal static class TweenManager
{
    internal static readonly List<Tween> tweens = new List<Tween>();

    /// <summary>
    /// Tweens move only when this is called, whereas DOTween advances them every frame on its own.
    /// </summary>
    internal static void Update(float deltaTime)
    {
        foreach (Tween t in tweens.ToArray())
        {
            t.Update(deltaTime);
        }
    }

    internal static int Each(object targetOrId, Action<Tween> action)
    {
        int n = 0;
        foreach (Tween t in tweens.ToArray())
        {
            if (t.Matches(targetOrId))
            {
                action(t);
                n++;
            }
        }
        return n;
    }
}

public static class DOTween
{
    public static int Kill(object targetOrId, bool complete = false)
    {
        return targetOrId == null ? 0 : TweenManager.Each(targetOrId, t => t.Kill(complete));
    }

    public static Tweener ToAlpha(DOGetter<Color> getter, DOSetter<Color> setter, float endValue, float duration)
    {
        return new Tweener(null, duration, () =>
        {
            float from = getter().a;
            return p =>
            {
                Color c = getter();
                c.a = from + (endValue - from) * p;
                setter(c);
            };
        });
    }
}
