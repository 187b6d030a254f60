// Stand-in for UnityEngine.MonoBehaviour (not Unity's code): coroutines and Invoke on the stand-in frame clock.
using System;
using System.Collections;

namespace UnityEngine;

public class MonoBehaviour : Behaviour
{
    [NonSerialized] internal bool _awoken;
    [NonSerialized] internal bool _onEnableCalled;
    [NonSerialized] internal bool _started;

    public Coroutine StartCoroutine(IEnumerator routine)
    {
        if (routine == null)
        {
            throw new NullReferenceException("routine is null");
        }
        if (!gameObject.activeInHierarchy)
        {
            Debug.LogError("Coroutine couldn't be started because the game object '" + name + "' is inactive!");
            return null;
        }
        return Lifecycle.StartCoroutine(this, routine);
    }

    public void StopCoroutine(IEnumerator routine) => Lifecycle.StopCoroutines(this, c => c.root == routine);

    public void StopCoroutine(Coroutine routine) => Lifecycle.StopCoroutines(this, c => c == routine);

    public void StopAllCoroutines() => Lifecycle.StopCoroutines(this, c => true);

    public void Invoke(string methodName, float time) => Lifecycle.AddInvoke(this, methodName, time, -1f);

    /// <summary>
    /// A rate at or below 0.00001 is raised to that value and repeats here, while Unity throws for
    /// such a nonzero rate and runs a zero rate only once.
    /// </summary>
    public void InvokeRepeating(string methodName, float time, float repeatRate) => Lifecycle.AddInvoke(this, methodName, time, Math.Max(repeatRate, 0.00001f));

    public void CancelInvoke() => Lifecycle.invokes.RemoveAll(i => ReferenceEquals(i.owner, this));

    public void CancelInvoke(string methodName) => Lifecycle.invokes.RemoveAll(i => ReferenceEquals(i.owner, this) && i.name == methodName);

    public bool IsInvoking() => Lifecycle.invokes.Exists(i => ReferenceEquals(i.owner, this));

    public bool IsInvoking(string methodName) => Lifecycle.invokes.Exists(i => ReferenceEquals(i.owner, this) && i.name == methodName);
}
