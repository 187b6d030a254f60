// Stand-in for the inner workings of Unity's player loop (not Unity's code): live objects, message calls, coroutines, Invoke and deferred Destroy.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine;

internal static class Lifecycle
{
    internal sealed class InvokeEntry
    {
        public MonoBehaviour owner;
        public string name;
        public MethodInfo method;
        public float at, repeat;
    }

    internal static readonly List<GameObject> gameObjects = new List<GameObject>();
    internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
    internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
    internal static readonly List<InvokeEntry> invokes = new List<InvokeEntry>();
    private static readonly List<KeyValuePair<Object, float>> pendingDestroy = new List<KeyValuePair<Object, float>>();
    private static readonly Dictionary<(Type, string), MethodInfo> cache = new Dictionary<(Type, string), MethodInfo>();
    internal static int step;
    internal static bool inEndOfFrame;
    internal static int gameDepth;

    internal static MethodInfo FindMethod(Type type, string name, params Type[] args)
    {
        const BindingFlags all = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
        {
            MethodInfo m = t.GetMethod(name, all, null, args, null);
            if (m != null)
            {
                return m;
            }
        }
        return null;
    }

    internal static object Send(MonoBehaviour mb, string message, params object[] args)
    {
        if (!cache.TryGetValue((mb.GetType(), message), out MethodInfo m))
        {
            m = FindMethod(mb.GetType(), message, args.Length == 0 ? Type.EmptyTypes : new[] { typeof(bool) });
            cache[(mb.GetType(), message)] = m;
        }
        return Call(mb, m, args);
    }

    internal static object Call(MonoBehaviour mb, MethodInfo method, object[] args = null)
    {
        gameDepth++;
        try
        {
            return method?.Invoke(mb, args == null || args.Length == 0 ? null : args);
        }
        catch (TargetInvocationException e)
        {
            Debug.LogException(e.InnerException ?? e);
            return null;
        }
        finally
        {
            gameDepth--;
        }
    }

    internal static void Added(Component c)
    {
        if (c is MonoBehaviour mb)
        {
            behaviours.Add(mb);
            if (mb.gameObject.activeInHierarchy)
            {
                Activate(mb);
            }
        }
    }

    private static void Activate(MonoBehaviour mb)
    {
        if (!mb._awoken)
        {
            mb._awoken = true;
            Send(mb, "Awake");
        }
        if (mb.enabled && !mb._onEnableCalled && !mb._destroyed && mb.gameObject.activeInHierarchy)
        {
            mb._onEnableCalled = true;
            Send(mb, "OnEnable");
        }
    }

    private static void Deactivate(MonoBehaviour mb)
    {
        if (mb._onEnableCalled)
        {
            mb._onEnableCalled = false;
            Send(mb, "OnDisable");
        }
    }

    internal static void EnabledChanged(MonoBehaviour mb)
    {
        if (!mb._destroyed && mb.gameObject != null && mb.gameObject.activeInHierarchy)
        {
            if (mb.enabled)
            {
                Activate(mb);
            }
            else
            {
                Deactivate(mb);
            }
        }
    }

    internal static List<GameObject> Subtree(GameObject root, bool onlyActiveSelf, List<GameObject> list = null)
    {
        list ??= new List<GameObject>();
        list.Add(root);
        foreach (Transform child in root._transform._children)
        {
            if (!onlyActiveSelf || child._gameObject._activeSelf)
            {
                Subtree(child._gameObject, onlyActiveSelf, list);
            }
        }
        return list;
    }

    internal static void HierarchyActiveChanged(GameObject root, bool active)
    {
        foreach (GameObject go in Subtree(root, true))
        {
            foreach (Component c in go._components.ToArray())
            {
                if (c is MonoBehaviour mb && !mb._destroyed && active && go.activeInHierarchy)
                {
                    Activate(mb);
                }
                else if (c is MonoBehaviour off && !active)
                {
                    Deactivate(off);
                    StopCoroutines(off, co => true);
                }
            }
        }
    }

    internal static void Destroy(Object obj, float delay)
    {
        if (obj)
        {
            pendingDestroy.Add(new KeyValuePair<Object, float>(obj, Time.time + delay));
        }
    }

    internal static void FlushDestroys()
    {
        List<KeyValuePair<Object, float>> due = pendingDestroy.FindAll(p => p.Value <= Time.time);
        pendingDestroy.RemoveAll(p => p.Value <= Time.time);
        due.ForEach(p => DestroyNow(p.Key));
    }

    internal static void DestroyNow(Object obj)
    {
        if (!obj)
        {
            return;
        }
        if (obj is Transform)
        {
            Debug.LogError("Can't destroy Transform component of '" + obj.name + "'. Destroy the GameObject instead.");
            return;
        }
        if (!(obj is Component || obj is GameObject))
        {
            obj._destroyed = true;
            return;
        }
        GameObject root = obj as GameObject;
        bool whole = root is not null;
        List<GameObject> all = whole ? Subtree(root, false) : new List<GameObject> { ((Component)obj).gameObject };
        foreach (GameObject go in all)
        {
            foreach (Component c in go._components.ToArray())
            {
                if ((whole || c == obj) && c is MonoBehaviour mb && go.activeInHierarchy)
                {
                    Deactivate(mb);
                }
            }
        }
        foreach (GameObject go in all)
        {
            foreach (Component c in go._components.ToArray())
            {
                if (!whole && c != obj)
                {
                    continue;
                }
                if (c is MonoBehaviour mb)
                {
                    StopCoroutines(mb, co => true);
                    invokes.RemoveAll(i => ReferenceEquals(i.owner, mb));
                    behaviours.Remove(mb);
                    if (mb._awoken)
                    {
                        Send(mb, "OnDestroy");
                    }
                }
                c._destroyed = true;
                if (!whole)
                {
                    go._components.Remove(c);
                }
            }
            if (whole)
            {
                go._destroyed = true;
                gameObjects.Remove(go);
            }
        }
        if (whole && root._transform._parent is not null)
        {
            root._transform._parent._children.Remove(root._transform);
            root._transform._parent = null;
        }
    }

    internal static void RunStarts()
    {
        for (bool any = true; any;)
        {
            any = false;
            foreach (MonoBehaviour mb in behaviours.ToArray())
            {
                if (!mb._started && mb._awoken && mb.isActiveAndEnabled)
                {
                    any = mb._started = true;
                    if (Send(mb, "Start") is IEnumerator routine && mb.isActiveAndEnabled)
                    {
                        mb.StartCoroutine(routine);
                    }
                }
            }
        }
    }

    internal static void Broadcast(string message, Func<MonoBehaviour, bool> when, params object[] args)
    {
        foreach (MonoBehaviour mb in behaviours.ToArray())
        {
            if (!mb._destroyed && when(mb))
            {
                Send(mb, message, args);
            }
        }
    }

    internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
    {
        var co = new Coroutine { owner = owner, root = routine };
        co.stack.Push(routine);
        coroutines.Add(co);
        Advance(co);
        return co;
    }

    internal static void StopCoroutines(MonoBehaviour owner, Predicate<Coroutine> match)
    {
        foreach (Coroutine co in coroutines.FindAll(c => ReferenceEquals(c.owner, owner) && match(c)))
        {
            co.done = true;
            coroutines.Remove(co);
        }
    }

    private static void Advance(Coroutine co)
    {
        while (!co.done)
        {
            IEnumerator top = co.stack.Peek();
            bool moved;
            gameDepth++;
            try
            {
                moved = top.MoveNext();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                moved = false;
                co.stack.Clear();
            }
            finally
            {
                gameDepth--;
            }
            if (co.done)
            {
                return;
            }
            if (!moved)
            {
                if (co.stack.Count > 0)
                {
                    co.stack.Pop();
                }
                if (co.stack.Count == 0)
                {
                    co.done = true;
                    coroutines.Remove(co);
                }
                continue;
            }
            if (top.Current is IEnumerator nested)
            {
                co.stack.Push(nested);
                continue;
            }
            co.wait = top.Current;
            co.yieldStep = step;
            co.yieldInEndOfFrame = inEndOfFrame;
            co.resumeAt = co.wait is WaitForSeconds w ? Time.time + w.seconds : 0f;
            return;
        }
    }

    internal static void ResumeCoroutines(bool endOfFrame)
    {
        foreach (Coroutine co in coroutines.ToArray())
        {
            if (co.done || !co.owner || !co.owner.gameObject.activeInHierarchy)
            {
                continue;
            }
            // Any value yielded other than WaitForEndOfFrame or a Coroutine resumes on the first
            // frame after its time has passed. So WaitForFixedUpdate or an AsyncOperation holds
            // the coroutine no longer than that, whereas Unity waits for the fixed step or for the
            // operation to finish.
            bool ready = co.wait switch
            {
                WaitForEndOfFrame _ => endOfFrame && (!co.yieldInEndOfFrame || co.yieldStep < step),
                Coroutine other => !endOfFrame && other.done,
                _ => !endOfFrame && co.yieldStep < step && Time.time >= co.resumeAt,
            };
            if (ready)
            {
                Advance(co);
            }
        }
    }

    internal static void AddInvoke(MonoBehaviour owner, string methodName, float time, float repeat)
    {
        MethodInfo m = FindMethod(owner.GetType(), methodName);
        if (m == null)
        {
            Debug.LogError("Trying to Invoke method: " + owner.GetType().Name + "." + methodName + " couldn't be called.");
            return;
        }
        invokes.Add(new InvokeEntry { owner = owner, name = methodName, method = m, at = Time.time + time, repeat = repeat });
    }

    internal static void RunInvokes()
    {
        List<InvokeEntry> due = invokes.FindAll(i => i.at <= Time.time);
        due.Sort((a, b) => a.at.CompareTo(b.at));
        foreach (InvokeEntry entry in due)
        {
            if (!invokes.Contains(entry))
            {
                continue;
            }
            if (entry.repeat > 0f && entry.owner)
            {
                entry.at += entry.repeat;
            }
            else
            {
                invokes.Remove(entry);
            }
            if (entry.owner)
            {
                Call(entry.owner, entry.method);
            }
        }
    }
}
