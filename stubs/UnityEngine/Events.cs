// Stand-in for UnityEngine.Events (not Unity's code): UnityEvent listeners added at run time and invoked in order.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events;

public delegate void UnityAction();

public delegate void UnityAction<T0>(T0 arg0);

public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

[Serializable]
public abstract class UnityEventBase
{
    [NonSerialized] internal List<Delegate> _listeners = new List<Delegate>();

    internal void Add(Delegate d) => (_listeners ??= new List<Delegate>()).Add(d);

    internal void Remove(Delegate d) => _listeners?.Remove(d);

    internal void Fire(Action<Delegate> call)
    {
        Lifecycle.gameDepth++;
        try
        {
            foreach (Delegate d in _listeners?.ToArray() ?? new Delegate[0])
            {
                call(d);
            }
        }
        finally
        {
            Lifecycle.gameDepth--;
        }
    }

    public void RemoveAllListeners() => _listeners?.Clear();
}

[Serializable]
public class UnityEvent : UnityEventBase
{
    public void AddListener(UnityAction call) => Add(call);
    public void RemoveListener(UnityAction call) => Remove(call);

    /// <summary>
    /// Only listeners added from code are called here. Unity's Invoke also calls listeners set in
    /// the inspector.
    /// </summary>
    public void Invoke() => Fire(d => ((UnityAction)d)());
}

[Serializable]
public class UnityEvent<T0> : UnityEventBase
{
    public void AddListener(UnityAction<T0> call) => Add(call);
    public void RemoveListener(UnityAction<T0> call) => Remove(call);

    public void Invoke(T0 arg0) => Fire(d => ((UnityAction<T0>)d)(arg0));
}

[Serializable]
public class UnityEvent<T0, T1> : UnityEventBase
{
    public void AddListener(UnityAction<T0, T1> call) => Add(call);
    public void RemoveListener(UnityAction<T0, T1> call) => Remove(call);

    public void Invoke(T0 arg0, T1 arg1) => Fire(d => ((UnityAction<T0, T1>)d)(arg0, arg1));
}
