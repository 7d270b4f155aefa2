using UnityEngine;
using Utilities;

namespace Utilities
{
	/// <summary>
	/// Device data exposes information about the device and access to its permissions
	/// </summary>
	public class DeviceData
	{
		// Bindings to native code
		static INativePluginBindings plugins = PluginFactory.UtilityPlugins;

		// provide some helpful datapoints to the outside world
		public static string UserPreferredLanguage{ get {return plugins.UserPreferredLanguage; } }	
		/// <summary>
		/// Each property reads through to the native bindings on every access; nothing is cached
		/// here, so repeated reads may cost a native call each.
		/// </summary>
		public static string CarrierName { get {return plugins.CarrierName; } }			
		public static string MobileCountryCode { get {return plugins.MobileCountryCode; } }
		public static int PhysicalMemory { get { return plugins.PhysicalMemory; } }	
		public static string StreamingAssetsPath { get { return plugins.StreamingAssetsPath; } }
		public static string ApplicationCachePath { get { return plugins.ApplicationCachePath; } }

		/// <summary>
		/// When ask is true the native side may prompt the user; the returned value is the
		/// permission state the binding reports.
		/// </summary>
		public static bool GetCameraVideoPermission(bool ask){
			return plugins.GetCameraVideoPermission (ask);
		}

		/// <summary>
		/// alwaysOn selects background versus in-use location access in the native request.
		/// </summary>
		public static void RequestLocationPermission (bool alwaysOn){
			plugins.RequestLocationPermission (alwaysOn);
		}
	}
}
