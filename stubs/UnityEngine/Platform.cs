// Stand-in for the Unity engine: the platform (SystemInfo of this machine as a desktop editor, Handheld, inert Android JNI
// bridges that log their calls, and the platform enums).
using System;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text;

namespace UnityEngine
{
	/// <summary>
	/// SystemInfo answers with this machine's name, processor, memory and OS, and with fixed
	/// desktop values for the rest. Handheld and the Android JNI classes only log through Debug.Log
	/// and return true, zero or defaults.
	/// </summary>
	public enum DeviceType { Unknown = 0, Handheld = 1, Console = 2, Desktop = 3 }

	public enum NetworkReachability { NotReachable = 0, ReachableViaCarrierDataNetwork = 1, ReachableViaLocalAreaNetwork = 2 }

	public enum ScreenOrientation { Unknown = 0, Portrait = 1, PortraitUpsideDown = 2, LandscapeLeft = 3, LandscapeRight = 4, AutoRotation = 5 }

	public enum SystemLanguage
	{
		Afrikaans = 0, Arabic = 1, Basque = 2, Belarusian = 3, Bulgarian = 4, Catalan = 5, Chinese = 6, Czech = 7, Danish = 8, Dutch = 9,
		English = 10, Estonian = 11, Faroese = 12, Finnish = 13, French = 14, German = 15, Greek = 16, Hebrew = 17, Hungarian = 18,
		Icelandic = 19, Indonesian = 20, Italian = 21, Japanese = 22, Korean = 23, Latvian = 24, Lithuanian = 25, Norwegian = 26,
		Polish = 27, Portuguese = 28, Romanian = 29, Russian = 30, SerboCroatian = 31, Slovak = 32, Slovenian = 33, Spanish = 34,
		Swedish = 35, Thai = 36, Turkish = 37, Ukrainian = 38, Vietnamese = 39, ChineseSimplified = 40, ChineseTraditional = 41, Unknown = 42
	}

	public enum FullScreenMovieControlMode { Full = 0, Minimal = 1, CancelOnInput = 2, Hidden = 3 }

	public enum FullScreenMovieScalingMode { None = 0, AspectFit = 1, AspectFill = 2, Fill = 3 }

	public static class SleepTimeout
	{
		public const int NeverSleep = -1;
		public const int SystemSetting = -2;
	}

	public struct Resolution
	{
		public int width { get; set; }
		public int height { get; set; }
		public int refreshRate { get; set; }
		public override string ToString() { return string.Format("{0} x {1} @ {2}Hz", width, height, refreshRate); }
	}

	public static class SystemInfo
	{
		static string uniqueId;
		static string processor;

		public static string deviceModel { get { return "PC"; } }
		public static string deviceName { get { return Environment.MachineName; } }
		// Stable for this machine: the SHA-1 of its name, as hex.
		public static string deviceUniqueIdentifier
		{
			get
			{
				if (uniqueId == null)
					using (SHA1 sha = SHA1.Create())
						uniqueId = string.Concat(sha.ComputeHash(Encoding.UTF8.GetBytes(Environment.MachineName)).Select(b => b.ToString("x2")));
				return uniqueId;
			}
		}
		public static DeviceType deviceType { get { return DeviceType.Desktop; } }
		public static string operatingSystem { get { return RuntimeInformation.OSDescription; } }
		public static string processorType
		{
			get
			{
				if (processor != null) return processor;
				try
				{
					string line = File.Exists("/proc/cpuinfo") ? File.ReadLines("/proc/cpuinfo").FirstOrDefault(l => l.StartsWith("model name")) : null;
					processor = line != null ? line.Substring(line.IndexOf(':') + 1).Trim() : RuntimeInformation.ProcessArchitecture.ToString();
				}
				catch (IOException) { processor = RuntimeInformation.ProcessArchitecture.ToString(); }
				return processor;
			}
		}
		public static int processorCount { get { return Environment.ProcessorCount; } }
		public static int systemMemorySize { get { return (int)(GC.GetGCMemoryInfo().TotalAvailableMemoryBytes / (1024 * 1024)); } }
		public static string graphicsDeviceName { get { return "Null Device"; } }
		public static int graphicsMemorySize { get { return 0; } }
		public static bool supportsGyroscope { get { return false; } }
		public static bool supportsLocationService { get { return Input.location.isEnabledByUser; } }
		public static bool supportsVibration { get { return false; } }
	}

	public static class Handheld
	{
		public static bool PlayFullScreenMovie(string path) { return PlayFullScreenMovie(path, Color.black, FullScreenMovieControlMode.Full, FullScreenMovieScalingMode.AspectFit); }
		public static bool PlayFullScreenMovie(string path, Color bgColor) { return PlayFullScreenMovie(path, bgColor, FullScreenMovieControlMode.Full, FullScreenMovieScalingMode.AspectFit); }
		public static bool PlayFullScreenMovie(string path, Color bgColor, FullScreenMovieControlMode controlMode) { return PlayFullScreenMovie(path, bgColor, controlMode, FullScreenMovieScalingMode.AspectFit); }
		public static bool PlayFullScreenMovie(string path, Color bgColor, FullScreenMovieControlMode controlMode, FullScreenMovieScalingMode scalingMode)
		{
			// Nothing is played: the call is logged and reports true at once, where Unity on a
			// handheld device plays the file full screen.
			Debug.Log("Handheld.PlayFullScreenMovie(" + path + ", " + controlMode + ", " + scalingMode + ")");
			return true;
		}
	}

	public static class StackTraceUtility
	{
		public static string ExtractStackTrace() { return new System.Diagnostics.StackTrace(1, true).ToString(); }
	}

	[StructLayout(LayoutKind.Explicit)]
	public struct jvalue
	{
		[FieldOffset(0)] public bool z;
		[FieldOffset(0)] public sbyte b;
		[FieldOffset(0)] public char c;
		[FieldOffset(0)] public short s;
		[FieldOffset(0)] public int i;
		[FieldOffset(0)] public long j;
		[FieldOffset(0)] public float f;
		[FieldOffset(0)] public double d;
		[FieldOffset(0)] public IntPtr l;
	}

	// No Java VM here: every call is logged and answers the type's default.
	public class AndroidJavaObject : IDisposable
	{
		internal readonly string className;

		public AndroidJavaObject(string className, params object[] args)
		{
			this.className = className;
			Log("new " + GetType().Name, args);
		}

		internal void Log(string what, object[] args)
		{
			Debug.Log("[Android, inert] " + className + ": " + what + "(" + string.Join(", ", (args ?? new object[0]).Select(a => a == null ? "null" : a.ToString())) + ")");
		}

		public void Call(string methodName, params object[] args) { Log(methodName, args); }
		public T Call<T>(string methodName, params object[] args) { Log(methodName, args); return default(T); }
		public void CallStatic(string methodName, params object[] args) { Log(methodName, args); }
		public T CallStatic<T>(string methodName, params object[] args) { Log(methodName, args); return default(T); }
		public T Get<T>(string fieldName) { Log("get " + fieldName, null); return default(T); }
		public void Set<T>(string fieldName, T val) { Log("set " + fieldName, new object[] { val }); }
		public T GetStatic<T>(string fieldName) { Log("get static " + fieldName, null); return default(T); }
		public void SetStatic<T>(string fieldName, T val) { Log("set static " + fieldName, new object[] { val }); }
		public IntPtr GetRawObject() { return IntPtr.Zero; }
		public IntPtr GetRawClass() { return IntPtr.Zero; }
		/// <summary>
		/// Dispose does nothing, whereas Unity's releases the Java reference the object holds.
		/// </summary>
		public void Dispose() { }
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className) : base(className) { }
	}

	public static class AndroidJNIHelper
	{
		public static IntPtr GetMethodID(IntPtr javaClass, string methodName) { return IntPtr.Zero; }
		public static IntPtr GetMethodID(IntPtr javaClass, string methodName, string signature) { return IntPtr.Zero; }
		public static IntPtr GetMethodID(IntPtr javaClass, string methodName, string signature, bool isStatic) { return IntPtr.Zero; }
		/// <summary>
		/// The array is sized to args but every element stays zero, whereas Unity's fills each
		/// jvalue from the matching argument.
		/// </summary>
		public static jvalue[] CreateJNIArgArray(object[] args) { return new jvalue[args != null ? args.Length : 0]; }
	}

	public static class AndroidJNI
	{
		public static IntPtr CallObjectMethod(IntPtr obj, IntPtr methodID, jvalue[] args)
		{
			Debug.Log("[Android, inert] AndroidJNI.CallObjectMethod");
			return IntPtr.Zero;
		}
	}
}
