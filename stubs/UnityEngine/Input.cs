// Stand-in for the Unity engine: Input as in the editor (the host's pointer is mouse button 0, keys, a portrait device's gyro, location from LOCATION_LATLON).
using System;
using System.Collections.Generic;
using System.Globalization;

namespace UnityEngine
{
	public enum TouchPhase { Began = 0, Moved = 1, Stationary = 2, Ended = 3, Canceled = 4 }

	public enum DeviceOrientation { Unknown = 0, Portrait = 1, PortraitUpsideDown = 2, LandscapeLeft = 3, LandscapeRight = 4, FaceUp = 5, FaceDown = 6 }

	public enum LocationServiceStatus { Stopped = 0, Initializing = 1, Running = 2, Failed = 3 }

	public enum KeyCode
	{
		None = 0, Backspace = 8, Return = 13, Escape = 27, Space = 32,
		Alpha0 = 48, Alpha1 = 49, Alpha2 = 50, Alpha3 = 51, Alpha4 = 52, Alpha5 = 53, Alpha6 = 54, Alpha7 = 55, Alpha8 = 56, Alpha9 = 57,
		A = 97, B = 98, C = 99, D = 100, E = 101, F = 102, G = 103, H = 104, I = 105, J = 106, K = 107, L = 108, M = 109,
		N = 110, O = 111, P = 112, Q = 113, R = 114, S = 115, T = 116, U = 117, V = 118, W = 119, X = 120, Y = 121, Z = 122,
		UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276,
		Mouse0 = 323, Mouse1 = 324, Mouse2 = 325
	}

	public struct Touch
	{
		public int fingerId { get; internal set; }
		public Vector2 position { get; internal set; }
		public Vector2 deltaPosition { get; internal set; }
		public float deltaTime { get; internal set; }
		public int tapCount { get; internal set; }
		public TouchPhase phase { get; internal set; }
	}

	public struct LocationInfo
	{
		public float latitude { get; internal set; }
		public float longitude { get; internal set; }
		public float altitude { get; internal set; }
		public float horizontalAccuracy { get; internal set; }
		public float verticalAccuracy { get; internal set; }
		public double timestamp { get; internal set; }
	}

	// A device held upright in portrait, at rest.
	public class Gyroscope
	{
		public bool enabled { get; set; }
		public Quaternion attitude { get { return Quaternion.identity; } }
		public Vector3 gravity { get { return new Vector3(0f, -1f, 0f); } }
		public Vector3 rotationRate { get { return Vector3.zero; } }
		public Vector3 rotationRateUnbiased { get { return Vector3.zero; } }
		public Vector3 userAcceleration { get { return Vector3.zero; } }
		public float updateInterval { get; set; } = 1f / 60f;
	}

	// The device's location comes from LOCATION_LATLON="lat,lon"; without it the user has location switched off.
	// Start moves the status to Initializing, and it is Running from the next frame on.
	public class LocationService
	{
		bool started;
		int startFrame;
		double startTime;

		static bool TryRead(out float lat, out float lon)
		{
			lat = lon = 0f;
			string value = Environment.GetEnvironmentVariable("LOCATION_LATLON");
			if (string.IsNullOrEmpty(value)) return false;
			string[] parts = value.Split(',');
			return parts.Length == 2
				&& float.TryParse(parts[0].Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out lat)
				&& float.TryParse(parts[1].Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out lon);
		}

		public bool isEnabledByUser { get { return TryRead(out _, out _); } }

		public LocationServiceStatus status
		{
			get
			{
				if (!started) return LocationServiceStatus.Stopped;
				if (!isEnabledByUser) return LocationServiceStatus.Failed;
				return Time.frameCount > startFrame ? LocationServiceStatus.Running : LocationServiceStatus.Initializing;
			}
		}

		public LocationInfo lastData
		{
			get
			{
				if (status != LocationServiceStatus.Running || !TryRead(out float lat, out float lon)) return new LocationInfo();
				// The timestamp stays at the moment Start was called for as long as the service
				// runs, and the accuracies are fixed at 10 m, unlike Unity, where each new reading
				// carries its own time and accuracy.
				return new LocationInfo { latitude = lat, longitude = lon, altitude = 0f, horizontalAccuracy = 10f, verticalAccuracy = 10f, timestamp = startTime };
			}
		}

		public void Start() { Start(10f, 10f); }
		public void Start(float desiredAccuracyInMeters) { Start(desiredAccuracyInMeters, 10f); }
		/// <summary>
		/// Both arguments are ignored in this stub, unlike Unity, where they set the accuracy and
		/// the update distance requested from the device's location service.
		/// </summary>
		public void Start(float desiredAccuracyInMeters, float updateDistanceInMeters)
		{
			if (started) return;
			started = true;
			startFrame = Time.frameCount;
			startTime = (DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalSeconds;
		}
		public void Stop() { started = false; }
	}

	public static class Input
	{
		static Vector2 pointer;
		static bool held, down, up;
		static readonly HashSet<KeyCode> keys = new HashSet<KeyCode>();
		static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>();
		static readonly HashSet<KeyCode> keysUp = new HashSet<KeyCode>();
		static Touch[] touch = new Touch[0];
		static float lastTouchTime, lastReleaseTime = float.NegativeInfinity;
		static Vector2 lastReleasePosition;
		static int tapCount;
		static Gyroscope gyroscope = new Gyroscope();
		static LocationService locationService = new LocationService();

		public static Vector3 mousePosition { get { return new Vector3(pointer.x, pointer.y, 0f); } }
		/// <summary>
		/// Only button 0, the host's pointer, is backed here: buttons 1 and 2 always give false in
		/// this stub, also through GetKeyUp with Mouse1 or Mouse2, unlike Unity, which reports the
		/// right and middle mouse buttons.
		/// </summary>
		public static bool GetMouseButton(int button) { return button == 0 && held; }
		public static bool GetMouseButtonDown(int button) { return button == 0 && down; }
		public static bool GetMouseButtonUp(int button) { return button == 0 && up; }

		// The editor has no touch screen.
		public static int touchCount { get { return 0; } }
		public static Touch[] touches { get { return new Touch[0]; } }
		public static bool multiTouchEnabled { get; set; } = true;
		// The host's pointer as the one finger of a touch screen, for the gestures library's stand-in.
		internal static Touch[] simulatedTouches { get { return (Touch[])touch.Clone(); } }

		public static bool GetKeyUp(KeyCode key) { return MouseKey(key, up) ?? keysUp.Contains(key); }
		public static bool GetKeyUp(string name) { return GetKeyUp(KeyFromName(name)); }
		public static bool anyKey { get { return held || keys.Count > 0; } }
		public static bool anyKeyDown { get { return down || keysDown.Count > 0; } }

		static bool? MouseKey(KeyCode key, bool state)
		{
			if (key == KeyCode.Mouse0) return state;
			if (key == KeyCode.Mouse1 || key == KeyCode.Mouse2) return false;
			return null;
		}

		// Unity's key names: "a", "1", "escape", "return", "space", "backspace", "up", "mouse 0", ...
		static KeyCode KeyFromName(string name)
		{
			string n = (name ?? "").Trim().ToLowerInvariant();
			if (n.Length == 1 && n[0] >= 'a' && n[0] <= 'z') return (KeyCode)n[0];
			if (n.Length == 1 && n[0] >= '0' && n[0] <= '9') return (KeyCode)n[0];
			switch (n)
			{
				case "up": return KeyCode.UpArrow;
				case "down": return KeyCode.DownArrow;
				case "left": return KeyCode.LeftArrow;
				case "right": return KeyCode.RightArrow;
				case "enter": return KeyCode.Return;
				case "mouse 0": return KeyCode.Mouse0;
				case "mouse 1": return KeyCode.Mouse1;
				case "mouse 2": return KeyCode.Mouse2;
			}
			if (Enum.TryParse(n.Replace(" ", ""), true, out KeyCode key) && !char.IsDigit(n[0])) return key;
			throw new ArgumentException("Input Key named: " + name + " is unknown");
		}

		public static DeviceOrientation deviceOrientation { get; internal set; } = DeviceOrientation.Portrait;
		// The editor has no accelerometer.
		public static Vector3 acceleration { get { return Vector3.zero; } }
		public static Gyroscope gyro { get { return gyroscope; } }
		public static LocationService location { get { return locationService; } }

		// Hooks for the player loop.
		internal static void Reset()
		{
			pointer = Vector2.zero;
			held = down = up = false;
			keys.Clear();
			keysDown.Clear();
			keysUp.Clear();
			touch = new Touch[0];
			lastTouchTime = 0f;
			lastReleaseTime = float.NegativeInfinity;
			tapCount = 0;
			deviceOrientation = DeviceOrientation.Portrait;
			gyroscope = new Gyroscope();
			locationService = new LocationService();
		}

		internal static void Press(Vector2 position)
		{
			pointer = position;
			held = true;
			down = true;
			// Taps in quick succession at about the same place count up, as on a device.
			tapCount = Time.time - lastReleaseTime < 0.5f && (position - lastReleasePosition).magnitude < 40f ? tapCount + 1 : 1;
			SetTouch(TouchPhase.Began, position, Vector2.zero);
		}

		internal static void Move(Vector2 position)
		{
			Vector2 delta = position - pointer;
			pointer = position;
			if (held) SetTouch(TouchPhase.Moved, position, delta);
		}

		internal static void Release(Vector2 position)
		{
			Vector2 delta = position - pointer;
			pointer = position;
			if (!held) return;
			held = false;
			up = true;
			lastReleaseTime = Time.time;
			lastReleasePosition = position;
			SetTouch(TouchPhase.Ended, position, delta);
		}

		static void SetTouch(TouchPhase phase, Vector2 position, Vector2 delta)
		{
			float dt = phase == TouchPhase.Began ? 0f : Time.time - lastTouchTime;
			lastTouchTime = Time.time;
			touch = new[] { new Touch { fingerId = 0, position = position, deltaPosition = delta, deltaTime = dt, tapCount = tapCount, phase = phase } };
		}

		// Two fingers at once, for the host's pinch.
		internal static void SetTouches(TouchPhase phase, Vector2 a, Vector2 b)
		{
			touch = new[] { new Touch { fingerId = 0, position = a, phase = phase }, new Touch { fingerId = 1, position = b, phase = phase } };
		}

		internal static void KeyDown(KeyCode key)
		{
			if (key == KeyCode.Mouse0) { Press(pointer); return; }
			if (keys.Add(key)) keysDown.Add(key);
		}

		internal static void KeyUp(KeyCode key)
		{
			if (key == KeyCode.Mouse0) { Release(pointer); return; }
			if (keys.Remove(key)) keysUp.Add(key);
		}

		// The end of a frame: the one-frame flags go, a began or moved touch rests, an ended one is lifted.
		internal static void EndFrame()
		{
			down = up = false;
			keysDown.Clear();
			keysUp.Clear();
			var resting = new List<Touch>();
			foreach (Touch t in touch)
			{
				if (t.phase == TouchPhase.Ended || t.phase == TouchPhase.Canceled) continue;
				Touch r = t;
				r.phase = TouchPhase.Stationary;
				r.deltaPosition = Vector2.zero;
				resting.Add(r);
			}
			touch = resting.ToArray();
		}
	}
}
