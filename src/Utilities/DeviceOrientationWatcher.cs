/*
 * Polls the device orientation every frame on the most recently awakened instance and notifies
 * registered callbacks when it changes; the static members read or subscribe through that
 * instance.
 */
using System;
using UnityEngine;
using Utilities;

namespace Utilities
{
	/// <summary>
	/// Attach this script to something in the scene to enable
	/// polling of the orientation of the device in the real world
	/// </summary>
	public class DeviceOrientationWatcher : MonoBehaviour
	{
		private DeviceOrientation current;
		private static DeviceOrientationWatcher instance;

		public static DeviceOrientation Current
		{
			get
			{
				if (instance != null)
				{
					return instance.current;
				}

				// Without a live instance, callers get Portrait rather than Unknown.
				return DeviceOrientation.Portrait;
			}
		}

		private event Action<DeviceOrientation> orientationChanged;

		public static void Register(Action<DeviceOrientation> watcher)
		{
			// Registrations made before any instance exists are dropped, not queued.
			if (instance != null)
			{
				instance.orientationChanged += watcher;
			}
		}
		
		public static void Unregister(Action<DeviceOrientation> watcher)
		{
			if (instance != null)
			{
				instance.orientationChanged -= watcher;
			}
		}
		
		void Awake()
		{
			instance = this;
			current = DeviceOrientation.Unknown;
		}

		private void OnEnable()
		{
			// Resetting to Unknown makes the first Update after enabling treat any known reading
			// as a change and notify listeners.
			current = DeviceOrientation.Unknown;
		}
		
		private void Update()
		{
			var orientation = Input.deviceOrientation;
			if (orientation != current)
			{
				current = orientation;

				if (orientationChanged != null)
				{
					orientationChanged(current);
				}
			}
		}
	}
}
