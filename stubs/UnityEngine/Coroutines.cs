// Stand-in for UnityEngine's coroutine yield types (not Unity's code): Coroutine, WaitForSeconds, WaitUntil and the rest.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine;

public class YieldInstruction
{
}

public sealed class Coroutine : YieldInstruction
{
    internal MonoBehaviour owner;
    internal IEnumerator root;
    internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
    internal object wait;
    internal float resumeAt;
    internal int yieldStep;
    internal bool yieldInEndOfFrame;
    internal bool done;
}

public sealed class WaitForSeconds : YieldInstruction
{
    internal readonly float seconds;

    public WaitForSeconds(float seconds) => this.seconds = seconds;
}

public sealed class WaitForEndOfFrame : YieldInstruction
{
}

public abstract class CustomYieldInstruction : IEnumerator
{
    public abstract bool keepWaiting { get; }

    public object Current => null;

    public bool MoveNext() => keepWaiting;

    public virtual void Reset()
    {
    }
}

public sealed class WaitForSecondsRealtime : CustomYieldInstruction
{
    private float _until = -1f;

    public WaitForSecondsRealtime(float time) => waitTime = time;

    public float waitTime { get; set; }

    public override bool keepWaiting
    {
        get
        {
            if (_until < 0f)
            {
                _until = Time.realtimeSinceStartup + waitTime;
            }
            if (Time.realtimeSinceStartup < _until)
            {
                return true;
            }
            _until = -1f;
            return false;
        }
    }
}

public sealed class WaitUntil : CustomYieldInstruction
{
    private readonly Func<bool> _predicate;

    public WaitUntil(Func<bool> predicate) => _predicate = predicate;

    public override bool keepWaiting => !_predicate();
}

public sealed class WaitWhile : CustomYieldInstruction
{
    private readonly Func<bool> _predicate;

    public WaitWhile(Func<bool> predicate) => _predicate = predicate;

    public override bool keepWaiting => _predicate();
}
