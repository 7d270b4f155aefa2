/*
 * Keeps a static stack of cancel handlers shared by every CancelButton. Subscribers push entries,
 * and a click pops and runs only the most recently added one; clicks are ignored while a UI
 * transition runs. Subscribers that go away without being invoked remove their own entry by
 * reference.
 */
using System;
using System.Collections.Generic;
using Utilities;

namespace UI.AppMenu
{
    public class CancelButton : UnityEngine.MonoBehaviour
    {
        private static readonly List<KeyValuePair<CancelButtonSubscriber, Action>> subscribers = new List<KeyValuePair<CancelButtonSubscriber, Action>>();

        public static void InvokeActiveButton()
        {
            if (!UIManager.Transitioning && subscribers.Count > 0)
            {
                int index = subscribers.Count - 1;
                KeyValuePair<CancelButtonSubscriber, Action> kvp = subscribers[index];
                // The entry is removed before it is invoked, so the handler can add or remove
                // subscribers safely. For example, after A then B subscribe, one click runs B and
                // a second runs A.
                subscribers.RemoveAt(index);
                kvp.Value.Invoke();
            }
        }

        public static bool HasActiveButton()
        {
            return subscribers.Count > 0;
        }
        
        public static void AddCancelSubscriber(CancelButtonSubscriber cancelSubscriber, Action action)
        {
            subscribers.Add(new KeyValuePair<CancelButtonSubscriber, Action>(cancelSubscriber, action));
        }

        public static bool RemoveCancelSubscriber(CancelButtonSubscriber cancelSubscriber)
        {
            // Only the first match is removed, which is the oldest entry if a subscriber was added
            // more than once.
            int index = subscribers.FindIndex(subscriber => cancelSubscriber == subscriber.Key);

            if (index != -1)
            {
                subscribers.RemoveAt(index);
                return true;
            }
            else
            {
                Log.Warning("CancelButton::RemoveCancelSubscriber -- Could not locate cancelSubscriber to remove.");
                return false;
            }
        }

        void OnClick()
        {
            InvokeActiveButton();
        }
    }
}
