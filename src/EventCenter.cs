/*
 * A static, string-keyed event bus. Handlers are multicast delegates stored per event name and
 * called synchronously by Invoke. Names registered as non-real-time also remember the last
 * argument they were invoked with. A listener added later to such a name is called at once with
 * that argument.
 */
using System;
using System.Collections.Generic;
using UnityEngine.Events;

public class EventCenter
{
    public EventCenter()
    {
    }

    static private Dictionary<string, UnityAction<object>> listeners =
        new Dictionary<string, UnityAction<object>>();

    static private Dictionary<string, object> nonAgingHandlers = new Dictionary<string, object>();
    /// <summary>
    /// A sentinel meaning "registered but never invoked". It lets a real null argument still count
    /// as an invocation.
    /// </summary>
    static readonly object notInvokeFlag = new object();
    
    
    /// <summary>
    /// 非真时异步执行事件，之前执行过的会立马执行，之后执行以最后一次为准
    /// </summary>
    static public void RegisterNonRealTimeEvent(string type)
    {
        if (!nonAgingHandlers.ContainsKey(type))
        {
            nonAgingHandlers.Add(type, notInvokeFlag);
        }
    }
  

    static public void AddListener(string type, UnityAction<object> handler)
    {
        // Replays the stored argument before subscribing. So after Invoke("x", 5) on a registered
        // "x", a new handler is called with 5 immediately.
        if (nonAgingHandlers.ContainsKey(type) && nonAgingHandlers[type] != notInvokeFlag)
        {
            handler(nonAgingHandlers[type]);
        }
        UnityAction<object> d;
        if (listeners.TryGetValue(type, out d))
        {
            // Delegate.Remove returns the same list when the handler is absent. Equality therefore
            // means the handler is new, and duplicates are skipped.
            if (d == Delegate.Remove(d, handler))
            {
                listeners[type] = (UnityAction<object>)Delegate.Combine(d, handler);
            }
        }
        else
        {
            listeners.Add(type, handler);
        }
    }

    static public void RemoveListener(string type, UnityAction<object> handler)
    {
        UnityAction<object> d;
        if (listeners.TryGetValue(type, out d))
        {
            d = (UnityAction<object>)Delegate.Remove(d, handler);
            // Removing the last handler leaves null, so the key is dropped entirely.
            if (d == null)
            {
                listeners.Remove(type);
            }
            else
            {
                listeners[type] = d;
            }
        }
    }

    static public void Invoke(string type, object args = null)
    {
        if (nonAgingHandlers.ContainsKey(type))
        {
            // Only names already registered store their argument. Unregistered names keep nothing.
            nonAgingHandlers[type] = args;
        }
        if (listeners.ContainsKey(type))
        {
            try
            {
                // An exception thrown by one handler stops any handlers after it in the list, and
                // only the stack trace is logged.
                listeners[type](args);
            }
            catch (Exception ex)
            {
				UnityEngine.Debug.LogError(ex.StackTrace);
            }
        }
    }

    static public void RemoveAll()
    {
        // Also forgets every non-real-time registration, not just the listeners.
        listeners = new Dictionary<string, UnityAction<object>>();
        nonAgingHandlers = new Dictionary<string, object>();
    }

    // The same, for callers that name the argument type (always object).
    static public void AddListener<T>(string type, UnityAction<object> handler) { AddListener(type, handler); }
    static public void RemoveListener<T>(string type, UnityAction<object> handler) { RemoveListener(type, handler); }
    static public void Invoke<T>(string type, object args = null) { Invoke(type, args); }

}
