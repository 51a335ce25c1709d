/*
 * Keeps script callbacks per event name and calls them when a subclass raises that event. Names
 * are lowercased on every path, so add, remove and dispatch match regardless of letter case. Each
 * operation locks an object that StringLocker returns for the concrete type's full name plus the
 * event name. Listener changes and dispatch for one event are therefore serialized with each
 * other. During dispatch, a callback whose invocation returns nonzero is dropped from its list.
 */
using GarneVel.Utilities.COM;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Evritra.VantageService.Utilities.StringUtil;

namespace GarneVel.InjectionObject.Components.Shared
{
    [ClassInterface(ClassInterfaceType.None)]
    [ComVisible(true)]
    public class EventListener
    {
        /// <summary>
        /// Maps each lowercased event name to its registered callbacks. The dictionary is
        /// concurrent, but the lists inside it are guarded only by the per-name locks below.
        /// </summary>
        protected ConcurrentDictionary<string, List<object>> Listener = new ConcurrentDictionary<string, List<object>>();

        internal EventListener()
        {

        }

        /// <summary>
        /// A null eventName throws at ToLowerInvariant, before any lock is taken.
        /// </summary>
        public void AddEventListener(string eventName, object callback)
        {
            var uEventName = eventName.ToLowerInvariant();
            // The lock key includes GetType().FullName, so the same event name on different
            // subclasses uses different lock keys.
            lock (StringLocker.GetLockObject(GetType().FullName + "-" + uEventName))
            {
                // The first callback for a name creates its list. Later ones are appended.
                if (!Listener.ContainsKey(uEventName))
                {
                    // insert new event
                    Listener[uEventName] = new List<object> { callback };
                }
                else
                {
                    // A callback that already equals one in the list is not added a second time,
                    // so it is called at most once per dispatch.
                    if (!Listener[uEventName].Contains(callback))
                    {
                        Listener[uEventName].Add(callback);
                    }
                }
            }
        }

        /// <summary>
        /// Removing a callback that was never added, or from an unknown name, changes nothing.
        /// </summary>
        public void RemoveEventListener(string eventName, object callback)
        {
            var uEventName = eventName.ToLowerInvariant();
            lock (StringLocker.GetLockObject(GetType().FullName + "-" + uEventName))
            {
                if (Listener.ContainsKey(uEventName))
                {
                    if (Listener[uEventName].Contains(callback))
                    {
                        Listener[uEventName].Remove(callback);
                    }
                }
            }
        }

        /// <summary>
        /// Subclasses pass the event name as sender and the payload as status.
        /// </summary>
        internal void DispatchEvent(object sender, object status)
        {
            // A sender that is not a string is ignored, and nothing is dispatched.
            if (sender is string eventName)
            {
                var uEventName = eventName.ToLowerInvariant();
                // Holding the same lock as add and remove means listeners cannot be added or
                // removed while this event is being dispatched.
                lock (StringLocker.GetLockObject(GetType().FullName + "-" + uEventName))
                {
                    if (Listener.TryGetValue(uEventName, out var listenerList))
                    {
                        // Failed listeners are collected here and removed after the loop, so the
                        // list is not changed while ForEach walks it.
                        List<object> toRemove = new List<object>();
                        listenerList.ForEach(
                            listener =>
                            {
                                // The payload is passed as the only argument. Any nonzero result
                                // marks the listener for removal.
                                if (COMHelper.InvokeJsCallBack(listener, new object[] { status }) != 0)
                                {
                                    LogUtil.Logger.Error("error in event callback " + eventName + ", removing the listener");

                                    toRemove.Add(listener);
                                }
                            }
                        );

                        toRemove.ForEach(item =>
                        {
                            listenerList.Remove(item);
                        }
                        );
                    }
                }
            }
        }
    }
}
