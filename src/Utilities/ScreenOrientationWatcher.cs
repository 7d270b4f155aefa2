/*
 * Polls Screen.orientation each frame and raises an event whenever it differs from the last value
 * seen. The most recently awakened instance is kept in a static field, and Current, Register and
 * Unregister all go through it. Awake and OnEnable reset the stored value to Unknown, so the first
 * Update after enabling reports the orientation to watchers.
 */
using UnityEngine;
using System;

namespace Utilities
{
    public class ScreenOrientationWatcher : MonoBehaviour
    {
        private ScreenOrientation current;
        private static ScreenOrientationWatcher instance;

        public static ScreenOrientation Current
        {
            get
            {
                // With no instance yet, Portrait is reported.
                return instance != null ?
                    instance.current :
                    ScreenOrientation.Portrait;
            }
        }

        /// <summary>
        /// Calls made before any instance has run Awake are dropped, not queued.
        /// </summary>
        public static void Register(Action<ScreenOrientation> watcher)
        {
            if (instance != null)
            {
                instance.orientationChanged += watcher;
            }
        }

        public static void Unregister(Action<ScreenOrientation> watcher)
        {
            if (instance != null)
            {
                instance.orientationChanged -= watcher;
            }
        }

        private event Action<ScreenOrientation> orientationChanged;

        private void Awake()
        {
            instance = this;
            this.current = ScreenOrientation.Unknown;
        }

        private void OnEnable()
        {
            this.current = ScreenOrientation.Unknown;
        }

        private void Update()
        {
            var newOrientation = Screen.orientation;
            if (newOrientation != this.current)
            {
                this.current = newOrientation;
                if (this.orientationChanged != null)
                {
                    this.orientationChanged(this.current);
                }
            }
        }
    }
}
