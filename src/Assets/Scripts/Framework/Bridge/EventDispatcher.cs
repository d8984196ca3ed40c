/*
 * Maps each event key of type T to a list of handlers that take a parameter dictionary.
 * RegisterEvent adds a handler once, RemoveEvent drops it, and OnEvent calls the handlers for a
 * key in the order they were registered.
 */
using System;
using System.Collections.Generic;

namespace Assets.Scripts.Framework.Bridge {
    class EventDispatcher<T> {
        readonly Dictionary<T, List<Action<Dictionary<string, object>>>> _eventBindings = new Dictionary<T, List<Action<Dictionary<string, object>>>>();

        public void OnEvent(T anEvent, Dictionary<string, object> parameters) {
            if (!this._eventBindings.ContainsKey(anEvent)) {
                return;
            }

            // Iterates a copy, so a handler that registers or removes handlers during dispatch
            // does not disturb this loop.
            List<Action<Dictionary<string, object>>> eventHandlers = new List<Action<Dictionary<string, object>>>(this._eventBindings[anEvent]);

            for (int i = 0; i < eventHandlers.Count; i++) {
                eventHandlers[i].Invoke(parameters);
            }
        }

        public void RegisterEvent(T anEvent, Action<Dictionary<string, object>> action) {
            if (!this._eventBindings.ContainsKey(anEvent)) {
                this._eventBindings.Add(anEvent, new List<Action<Dictionary<string, object>>>());
            }

            // A handler already bound to this key is not added a second time.
            if (!this._eventBindings[anEvent].Contains(action)) {
                this._eventBindings[anEvent].Add(action);
            }
        }

        public void RemoveEvent(T anEvent, Action<Dictionary<string, object>> action) {
            if (!this._eventBindings.ContainsKey(anEvent)) {
                return;
            }

            if (this._eventBindings[anEvent].Contains(action)) {
                this._eventBindings[anEvent].Remove(action);
            }
        }
    }
}
