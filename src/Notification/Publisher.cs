/*
 * Keeps one lazily created Publisher that maps each event name to a single multicast delegate;
 * Register chains handlers onto that name's delegate, Unregister takes them off again, and Publish
 * invokes the chain in registration order with the event name and optional data.
 */
using System.Collections.Generic;

namespace Notification {
    public class Publisher {
        private static Publisher _instance;
        public delegate void OnReceive(string eventKey, object eventData);
        /// <summary>
        /// Each key holds one combined delegate rather than a list, so a handler registered twice
        /// is invoked twice.
        /// </summary>
        private Dictionary<string, OnReceive> notificationListeners = new Dictionary<string, OnReceive>();

        public static Publisher Instance {
            get {
                if (_instance == null)
                {
                    _instance = new Publisher();
                }

                return _instance;
            }
        }

        public void Register(string eventKey, OnReceive callback)
        {
            OnReceive prevRecievers;
            if(notificationListeners.TryGetValue(eventKey, out prevRecievers))
            {
                // Delegates are immutable, so the combined result must be written back into the
                // dictionary.
                prevRecievers += callback;
                notificationListeners[eventKey] = prevRecievers;
            }
            else
            {
                notificationListeners.Add(eventKey, callback);
            }
        }

        public void Unregister(string eventKey, OnReceive callback)
        {
            OnReceive prevRecievers;
            if (notificationListeners.TryGetValue(eventKey, out prevRecievers))
            {
                if (prevRecievers.GetInvocationList().Length > 1 || prevRecievers != callback)
                {
                    prevRecievers -= callback;
                    notificationListeners[eventKey] = prevRecievers;
                }
                else
                {
                    notificationListeners.Remove(eventKey);
                }
            }
        }

        /// <summary>
        /// Unknown event names are ignored; the null check covers a key added with a null callback.
        /// </summary>
        public void Publish(string eventKey, object eventData = null)
        {
            OnReceive recievers;
            if (notificationListeners.TryGetValue(eventKey, out recievers))
            {
                if(recievers != null)
                {
                    recievers(eventKey, eventData);
                }
            }
        }
    }
}
