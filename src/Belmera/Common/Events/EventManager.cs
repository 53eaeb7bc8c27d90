/*
 * Keeps listeners per event type and calls them on dispatch. Lookup uses the exact static type T,
 * so an event dispatched as a base type reaches only that type's listeners, in the order they were
 * added. Adding the same delegate twice makes it run twice; removal takes out one equal delegate,
 * so a lambda must be removed with the same instance.
 */
using System;
using System.Collections.Generic;
using Belmera.Utils.Singleton;

namespace Belmera.Common.Events
{
    // Listeners per event class; the table lives as long as the run.
    public class EventManager : ApplicationSingleton<EventManager>
    {
        private readonly Dictionary<Type, List<Delegate>> _listeners = new Dictionary<Type, List<Delegate>>();

        public void AddEventListener<T>(Action<T> listener)
        {
            if (!_listeners.TryGetValue(typeof(T), out List<Delegate> listeners))
            {
                listeners = new List<Delegate>();
                _listeners[typeof(T)] = listeners;
            }
            listeners.Add(listener);
        }

        public void RemoveEventListener<T>(Action<T> listener)
        {
            if (_listeners.TryGetValue(typeof(T), out List<Delegate> listeners))
            {
                listeners.Remove(listener);
            }
        }

        public void DispatchEvent<T>(T gameEvent)
        {
            if (!_listeners.TryGetValue(typeof(T), out List<Delegate> listeners))
            {
                return;
            }
            // A copy: handlers add and remove listeners while the event is dispatched.
            foreach (Delegate listener in listeners.ToArray())
            {
                ((Action<T>)listener)(gameEvent);
            }
        }
    }
}
