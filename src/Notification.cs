/*
 * Keeps one combined delegate per string key in a lazily created shared Publisher. Subscribe adds
 * a handler to the key's delegate, Unsubscribe takes one off, and Publish invokes them in the
 * order they were added.
 */
using System;
using System.Collections.Generic;

namespace Notification
{
    /// <summary>
    /// What a publisher hands to its subscribers; carries nothing yet.
    /// </summary>
    public class EventArgs
    {
    }

    /// <summary>
    /// Calls the subscribers of a key when something is published under it.
    /// </summary>
    public class Publisher
    {
        private static Publisher sInstance;

        private Dictionary<string, Action<EventArgs>> mSubscribers = new Dictionary<string, Action<EventArgs>>();

        public static Publisher Instance
        {
            get
            {
                if (sInstance == null)
                {
                    sInstance = new Publisher();
                }
                return sInstance;
            }
        }

        public void Subscribe(string key, Action<EventArgs> subscriber)
        {
            Action<EventArgs> subscribers;
            mSubscribers.TryGetValue(key, out subscribers);
            // For a new key, TryGetValue leaves subscribers null, and null + subscriber is just
            // subscriber, so the first subscription needs no special case. The same delegate
            // subscribed twice runs twice.
            mSubscribers[key] = subscribers + subscriber;
        }

        public void Unsubscribe(string key, Action<EventArgs> subscriber)
        {
            Action<EventArgs> subscribers;
            if (mSubscribers.TryGetValue(key, out subscribers))
            {
                // Removing the last subscriber leaves null stored under the key, which Publish
                // checks for.
                mSubscribers[key] = subscribers - subscriber;
            }
        }

        public void Publish(string key, EventArgs args)
        {
            Action<EventArgs> subscribers;
            // The null check covers keys whose subscribers have all unsubscribed.
            if (mSubscribers.TryGetValue(key, out subscribers) && subscribers != null)
            {
                subscribers(args);
            }
        }
    }
}
