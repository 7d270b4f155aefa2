using System.Collections.Generic;
using TrackingEffects.EffectBehaviors;
using UnityEngine;

namespace TrackingEffects
{
    /// <summary>
    /// The one on screen effect shown while a chapter is changing.  Tracking effects subscribe to it while they
    /// want it shown; it is shown while it has at least one subscriber and hidden once the last one leaves.
    /// </summary>
    public static class ChapterChangingIndicator
    {
        #region private variables

        /// <summary>
        /// Effect shown as the indicator
        /// </summary>
        private static EffectBehaviorBase effect;

        /// <summary>
        /// Delay before a chapter change shows the indicator
        /// </summary>
        private static int milliSecondDelay = 100;

        /// <summary>
        /// Tracking effects that want the indicator shown
        /// </summary>
        private static readonly HashSet<TrackingEffectBase> subscribers = new HashSet<TrackingEffectBase>();
        #endregion

        #region public properties

        /// <summary>
        /// Gets the delay, in milliseconds, a chapter change waits before it asks for the indicator
        /// </summary>
        public static int MilliSecondDelay
        {
            get
            {
                return milliSecondDelay;
            }
        }
        #endregion

        #region functions

        /// <summary>
        /// Sets the effect used as the indicator and the delay before it is asked for.  An earlier indicator effect is destroyed.
        /// </summary>
        /// <param name="effect">effect shown as the indicator (may be null: nothing is shown)</param>
        /// <param name="milliSecondDelay">delay of a chapter change before it asks for the indicator</param>
        public static void Init(EffectBehaviorBase effect, int milliSecondDelay)
        {
            // replace the old indicator
            if (ChapterChangingIndicator.effect != null && ChapterChangingIndicator.effect != effect)
            {
                Object.Destroy(ChapterChangingIndicator.effect.gameObject);
            }

            ChapterChangingIndicator.effect = effect;
            ChapterChangingIndicator.milliSecondDelay = milliSecondDelay;

            // start in the state the subscribers ask for
            if (subscribers.Count > 0)
            {
                Show();
            }
            else if (effect != null)
            {
                // hidden until a subscriber asks for it
                effect.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Adds a subscriber; the first one shows the indicator
        /// </summary>
        /// <param name="subscriber">tracking effect that wants the indicator shown</param>
        public static void AddSubscriber(TrackingEffectBase subscriber)
        {
            if (subscriber != null && subscribers.Add(subscriber) && subscribers.Count == 1)
            {
                Show();
            }
        }

        /// <summary>
        /// Removes a subscriber; when none is left the indicator is hidden
        /// </summary>
        /// <param name="subscriber">tracking effect that no longer wants the indicator</param>
        public static void RemoveSubscriber(TrackingEffectBase subscriber)
        {
            if (subscriber != null && subscribers.Remove(subscriber) && subscribers.Count == 0)
            {
                Hide();
            }
        }

        /// <summary>
        /// Shows the indicator effect
        /// </summary>
        private static void Show()
        {
            // an effect that finished by destroying itself is gone
            if (effect != null && !effect.IsActivated)
            {
                effect.Activate();
            }
        }

        /// <summary>
        /// Hides the indicator effect, keeping it for the next chapter change
        /// </summary>
        private static void Hide()
        {
            if (effect != null)
            {
                effect.DeActivate();

                // inactive rather than destroyed, so the next Activate can show it again
                effect.gameObject.SetActive(false);
            }
        }
        #endregion
    }
}
