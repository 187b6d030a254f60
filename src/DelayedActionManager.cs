using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Runs named actions again and again, each at its own interval in seconds; setting a name again
/// replaces its action.
/// </summary>
public class DelayedActionManager : SingletonMonoBehaviour<DelayedActionManager>
{
    private class RepeatedAction
    {
        public Action Action;
        public float Interval;
        public float NextTime;
    }

    private readonly Dictionary<string, RepeatedAction> _actions = new Dictionary<string, RepeatedAction>();

    public void SetRepeatedActionByName(string actionName, Action action, float interval)
    {
        _actions[actionName] = new RepeatedAction {Action = action, Interval = interval, NextTime = Time.time + interval};
    }

    private void Update()
    {
        foreach (var action in new List<RepeatedAction>(_actions.Values))
        {
            if (Time.time >= action.NextTime)
            {
                action.NextTime = Time.time + action.Interval;
                action.Action();
            }
        }
    }
}
