/*
 * Registers this object's onClick delegates as a cancel handler while it is enabled. The executed
 * flag records that CancelButton already popped this entry, so OnDisable does not try to remove it
 * again and log a warning.
 */
using UnityEngine;
using System.Collections.Generic;

namespace UI.AppMenu
{
    public class CancelButtonSubscriber : MonoBehaviour
    {
        public List<EventDelegate> onClick = new List<EventDelegate>();
    
        private bool executed;

        private void OnEnable()
        {
            executed = false;
            CancelButton.AddCancelSubscriber(this, Execute);
        }

        private void OnDisable()
        {
            if (!executed)
            {
                CancelButton.RemoveCancelSubscriber(this);
            }
        }

        private void Execute()
        {
            executed = true;
            EventDelegate.Execute(onClick);
        }
    }
}
