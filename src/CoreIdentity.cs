using UnityEngine;

namespace App.Main.Configuration
{
	/// <summary>
	/// What the app's core is and what it runs on, sent with server requests and analytics events.
	/// The device values are read once by Initialize on the main thread, so worker threads (the
	/// analytics queue, downloads) can read them afterwards.
	/// </summary>
	public static class CoreIdentity
	{
		public const int CORE_VERSION = 1;
		public const int ANALYTICS_VERSION = 1;

		/// <summary>
		/// PEM certificates trusted by fingerprint, fetched from the app's server at start. Fixed,
		/// because it is asked for before the Identity has been read.
		/// </summary>
		public const string TRUSTED_CERTS_URL = "http://127.0.0.1:8480/trusted_certs.pem";

		private static string platform;
		private static string deviceType;
		private static string osVersion;

		/// <summary>
		/// "android" or "ios" on a device, the engine's platform name elsewhere (e.g. "LinuxEditor").
		/// </summary>
		public static string Platform
		{
			get { return platform; }
		}

		public static string DeviceType
		{
			get { return deviceType; }
		}

		public static string OSVersion
		{
			get { return osVersion; }
		}

		public static void Initialize()
		{
			switch (Application.platform)
			{
				case RuntimePlatform.Android:
					platform = "android";
					break;
				case RuntimePlatform.IPhonePlayer:
					platform = "ios";
					break;
				default:
					platform = Application.platform.ToString();
					break;
			}

			deviceType = SystemInfo.deviceModel;
			osVersion = SystemInfo.operatingSystem;
		}
	}
}
