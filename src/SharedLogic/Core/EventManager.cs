/*
 * Keeps one multicast delegate per event type: subscribing combines handlers into it,
 * unsubscribing removes them, and pushing invokes them all in subscription order.
 */
using System;
using System.Collections.Generic;

namespace SharedLogic.Core
{
    public class EventManager
    {
        private readonly Dictionary<Type, Delegate> _handlers = new Dictionary<Type, Delegate>();

        public void SubscribeTo<T>(Action<T> handler)
        {
            _handlers.TryGetValue(typeof(T), out var current);
            _handlers[typeof(T)] = Delegate.Combine(current, handler);
        }

        public void UnSubscribeTo<T>(Action<T> handler)
        {
            if (_handlers.TryGetValue(typeof(T), out var current))
            {
                _handlers[typeof(T)] = Delegate.Remove(current, handler);
            }
        }

        /// <summary>
        /// Lookup is by the exact type argument, so a base-type handler never sees derived events.
        /// Delegate.Remove can leave null after the last unsubscribe, hence the null check.
        /// </summary>
        public void PushEvent<T>(T eventData)
        {
            if (_handlers.TryGetValue(typeof(T), out var handlers) && handlers != null)
            {
                ((Action<T>) handlers)(eventData);
            }
        }
    }
}
