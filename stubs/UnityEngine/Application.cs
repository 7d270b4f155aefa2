// Stand-in for the Unity engine: Application, Time, Screen and Debug.
using System;
using System.IO;

namespace UnityEngine
{
	public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13, LinuxEditor = 16 }

	public static class Application
	{
		// Set by Player.Init: the editor's layout, dataPath is the project's Assets folder.
		public static string dataPath { get; internal set; } = "";
		public static string streamingAssetsPath { get; internal set; } = "";
		public static string persistentDataPath { get; internal set; } = "";
		public static string temporaryCachePath { get; internal set; } = "";

		/// <summary>
		/// Always true in this stub, as is isPlaying below, whereas Unity gives true only when
		/// running inside the editor and isPlaying only in play mode.
		/// </summary>
		public static bool isEditor { get { return true; } }
		public static bool isPlaying { get { return true; } }
		public static bool isMobilePlatform { get { return false; } }
		public static RuntimePlatform platform { get { return RuntimePlatform.LinuxEditor; } }
		public static string unityVersion { get { return "4.6.9f1"; } }
		public static string version { get { return "1.0"; } }
		public static bool runInBackground { get; set; }

		// Reachability comes from a setting: NETWORK_REACHABILITY=NotReachable|ReachableViaCarrierDataNetwork|ReachableViaLocalAreaNetwork.
		public static NetworkReachability internetReachability
		{
			get
			{
				string setting = Environment.GetEnvironmentVariable("NETWORK_REACHABILITY");
				return Enum.TryParse(setting, out NetworkReachability r) ? r : NetworkReachability.ReachableViaLocalAreaNetwork;
			}
		}

		public static SystemLanguage systemLanguage
		{
			get
			{
				string setting = Environment.GetEnvironmentVariable("SYSTEM_LANGUAGE");
				return Enum.TryParse(setting, out SystemLanguage l) ? l : SystemLanguage.English;
			}
		}

		/// <summary>
		/// Only logs the address in this stub, whereas Unity opens it in the system browser.
		/// </summary>
		public static void OpenURL(string url) { Debug.Log("Application.OpenURL: " + url); }
		public static void Quit() { Player.Quit(); }

		// Writes a PNG of the screen (blank: nothing renders here); a relative name lands in the project folder, as in the editor.
		public static void CaptureScreenshot(string filename) { CaptureScreenshot(filename, 1); }
		/// <summary>
		/// superSize is ignored in this stub, whereas Unity multiplies the captured resolution by
		/// it.
		/// </summary>
		public static void CaptureScreenshot(string filename, int superSize)
		{
			string path = Path.IsPathRooted(filename) ? filename : Path.Combine(Path.GetDirectoryName(dataPath), filename);
			var texture = new Texture2D(Screen.width, Screen.height);
			File.WriteAllBytes(path, texture.EncodeToPNG());
		}

		// There are no scenes here: loading a level destroys the objects that are not kept across loads.
		public static void LoadLevel(string name)
		{
			Debug.Log("Application.LoadLevel: " + name);
			Player.UnloadScene();
		}
		public static void LoadLevel(int index) { LoadLevel(index.ToString()); }
	}

	public static class Time
	{
		public static float time { get; private set; }
		public static float deltaTime { get; private set; }
		public static float realtimeSinceStartup { get; private set; }
		/// <summary>
		/// Never reset by LoadLevel in this stub, unlike Unity, which counts from the last level
		/// load; smoothDeltaTime below is the raw deltaTime, unlike Unity's smoothed value.
		/// </summary>
		public static float timeSinceLevelLoad { get { return time; } }
		public static float smoothDeltaTime { get { return deltaTime; } }
		public static int frameCount { get; private set; }
		public static float timeScale { get; set; } = 1f;

		internal static void Reset() { time = deltaTime = realtimeSinceStartup = 0f; frameCount = 0; timeScale = 1f; }
		internal static void Advance(float dt)
		{
			frameCount++;
			// Advances by the frame step handed to Advance rather than by wall-clock time as in
			// Unity, so it stops while no frames are stepped.
			realtimeSinceStartup += dt;
			deltaTime = dt * timeScale;
			time += deltaTime;
		}
	}

	public static class Screen
	{
		public static int width { get; internal set; } = 1080;
		public static int height { get; internal set; } = 1920;
		public static float dpi { get { return 320f; } }
		public static ScreenOrientation orientation { get; set; } = ScreenOrientation.Portrait;
		public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
		public static Resolution currentResolution { get { return new Resolution { width = width, height = height, refreshRate = 60 }; } }
	}

	public enum LogType { Error, Assert, Warning, Log, Exception }

	public static class Debug
	{
		public static bool isDebugBuild { get { return true; } }
		static void Write(LogType type, object message, Object context)
		{
			string text = message?.ToString() ?? "Null";
			string line = type == LogType.Log ? text : type + ": " + text;
			if (context) line += " (" + context.name + ")";
			Console.WriteLine(line);
		}
		public static void Log(object message) { Write(LogType.Log, message, null); }
		public static void Log(object message, Object context) { Write(LogType.Log, message, context); }
		public static void LogWarning(object message) { Write(LogType.Warning, message, null); }
		public static void LogWarning(object message, Object context) { Write(LogType.Warning, message, context); }
		public static void LogError(object message) { Write(LogType.Error, message, null); }
		public static void LogError(object message, Object context) { Write(LogType.Error, message, context); }
		public static void LogException(Exception exception) { Write(LogType.Exception, exception, null); }
		public static void LogException(Exception exception, Object context) { Write(LogType.Exception, exception, context); }
	}
}

namespace UnityEngine
{
	public class UnityException : Exception
	{
		public UnityException() { }
		public UnityException(string message) : base(message) { }
		public UnityException(string message, Exception innerException) : base(message, innerException) { }
	}
}
