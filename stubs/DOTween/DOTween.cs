// Stand-in for DOTween's DOTween, Tween and Tweener (not DOTween's code): tweens advanced by PlayerLoop.Step that ease to their end value and run their callbacks.
using System;
using System.Collections.Generic;
using DG.Tweening.Core;
using UnityEngine;

namespace DG.Tweening;

public delegate void TweenCallback();

public enum LoopType
{
    Restart,
    Yoyo,
    Incremental,
}

public enum Ease
{
    Unset,
    Linear,
    InQuad,
    OutQuad,
    InOutQuad,
}

public abstract class Tween
{
    internal object target;
    internal object id;
    internal float delay;
    internal float duration;
    internal int loops = 1;
    internal LoopType loopType;
    internal Ease ease = Ease.OutQuad;
    internal bool independentUpdate;
    internal bool autoKill = true;
    internal TweenCallback onStart, onUpdate, onComplete, onKill;
    internal Func<Action<float>> begin;
    private Action<float> _apply;
    private float _elapsed;
    private bool _playing = true;
    private bool _started;
    private bool _completed;
    private bool _killed;

    internal bool Matches(object targetOrId) => Equals(target, targetOrId) || Equals(id, targetOrId);

    private void EnsureStarted()
    {
        if (!_started)
        {
            _started = true;
            _apply = begin();
            onStart?.Invoke();
        }
    }

    internal void Update(float dt)
    {
        if (_killed || !_playing)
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
        EnsureStarted();
        float t = _elapsed - delay;
        if (loops >= 0 && t >= duration * Math.Max(loops, 1))
        {
            Finish();
            return;
        }
        int loop = duration > 0f ? (int)(t / duration) : 0;
        float p = duration > 0f ? (t - loop * duration) / duration : 1f;
        if (loopType == LoopType.Yoyo && loop % 2 == 1)
        {
            p = 1f - p;
        }
        _apply(Evaluate(ease, p));
        onUpdate?.Invoke();
    }

    private void Finish()
    {
        EnsureStarted();
        _apply(loopType == LoopType.Yoyo && Math.Max(loops, 1) % 2 == 0 ? 0f : 1f);
        onUpdate?.Invoke();
        _completed = true;
        _playing = false;
        onComplete?.Invoke();
        if (autoKill)
        {
            Kill(false);
        }
    }

    internal static float Evaluate(Ease ease, float t)
    {
        switch (ease)
        {
            case Ease.Linear: return t;
            case Ease.InQuad: return t * t;
            case Ease.InOutQuad: return t < 0.5f ? 2f * t * t : 1f - (2f - 2f * t) * (2f - 2f * t) / 2f;
            default: return 1f - (1f - t) * (1f - t);
        }
    }

    public void Kill(bool complete = false)
    {
        if (_killed)
        {
            return;
        }
        if (complete && !_completed)
        {
            Finish();
            if (_killed)
            {
                return;
            }
        }
        _killed = true;
        _playing = false;
        TweenManager.tweens.Remove(this);
        onKill?.Invoke();
    }

    public void Complete()
    {
        if (!_killed && !_completed)
        {
            Finish();
        }
    }

    public void Restart(bool includeDelay = true)
    {
        if (_killed)
        {
            return;
        }
        if (_started)
        {
            _apply(0f);
        }
        _elapsed = includeDelay ? 0f : delay;
        _completed = false;
        _playing = true;
    }

    public bool IsActive() => !_killed;

    public bool IsPlaying() => !_killed && _playing;

    public bool IsComplete() => _completed;

    internal void SetPlaying(bool playing)
    {
        if (!_killed && !_completed)
        {
            _playing = playing;
        }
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

    internal static void Update(float deltaTime, float unscaledDeltaTime)
    {
        foreach (Tween t in tweens.ToArray())
        {
            t.Update(t.independentUpdate ? unscaledDeltaTime : deltaTime);
        }
    }

    internal static int Each(object targetOrId, Action<Tween> action)
    {
        int n = 0;
        foreach (Tween t in tweens.ToArray())
        {
            if (targetOrId == null || t.Matches(targetOrId))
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

    public static int KillAll(bool complete = false)
    {
        return TweenManager.Each(null, t => t.Kill(complete));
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
