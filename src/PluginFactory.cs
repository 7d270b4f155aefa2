using UnityEngine;

/// <summary>
/// Hands out the platform implementations of the native facades. Each one is created on first use
/// and then shared, so the Utilities classes that cache UtilityPlugins in static fields all talk to
/// the same bindings.
/// </summary>
public static class PluginFactory
{
	private static INativePluginBindings utilityPlugins;
	private static ICertificateValidation certificateValidator;
	private static ITrackerManager trackerManager;
	private static ICameraDevice cameraDevice;
	private static IDecompressor assetBundleDecompressor;

	// First uses may come from worker threads (logging, downloads); each facade is still made once.
	private static readonly object creationLock = new object();

	private static bool IsAndroid
	{
		get { return Application.platform == RuntimePlatform.Android; }
	}

	/// <summary>
	/// The Android bindings on a device; the editor bindings, which simulate the native side,
	/// everywhere else.
	/// </summary>
	public static INativePluginBindings UtilityPlugins
	{
		get
		{
			lock (creationLock)
			{
				if (utilityPlugins == null)
				{
					if (IsAndroid)
						utilityPlugins = new PluginBindingsAndroid();
					else
						utilityPlugins = new PluginBindingsEditor();
				}
				return utilityPlugins;
			}
		}
	}

	/// <summary>
	/// iOS checks server chains natively; every other platform checks them against the PEM roots
	/// shipped in StreamingAssets.
	/// </summary>
	public static ICertificateValidation CertificateValidator
	{
		get
		{
			lock (creationLock)
			{
				if (certificateValidator == null)
				{
					if (Application.platform == RuntimePlatform.IPhonePlayer)
						certificateValidator = new iOSCertificateValidator();
					else
						certificateValidator = new MonoCertificateValidator();
				}
				return certificateValidator;
			}
		}
	}

	public static ITrackerManager TrackerManager
	{
		get
		{
			lock (creationLock)
			{
				if (trackerManager == null)
					trackerManager = new TrackerManager_Vuforia();
				return trackerManager;
			}
		}
	}

	public static ICameraDevice CameraDevice
	{
		get
		{
			lock (creationLock)
			{
				if (cameraDevice == null)
					cameraDevice = new CameraDevice_Vuforia();
				return cameraDevice;
			}
		}
	}

	/// <summary>
	/// Set up by InitDecompressor during early start-up; a first use before that sets it up too.
	/// </summary>
	public static IDecompressor AssetBundleDecompressor
	{
		get
		{
			InitDecompressor();
			return assetBundleDecompressor;
		}
	}

	public static void InitDecompressor()
	{
		lock (creationLock)
		{
			if (assetBundleDecompressor == null)
				assetBundleDecompressor = new AssetBundleDecompressor_CSharp();
		}
	}

	/// <summary>
	/// Each call creates a new native view; the caller owns it and calls Destroy when done.
	/// </summary>
	public static INativeWebView CreateNativeWebView()
	{
		if (IsAndroid)
			return new NativeWebViewAndroid();
		return new NativeWebViewEditor();
	}

	/// <summary>
	/// Shows a native alert. Buttons, when given, are one comma-separated string
	/// ("button1,button2"); without them the alert has only the platform's default button.
	/// </summary>
	public static void CreateAlertView(string title, string message, string buttons = null)
	{
		if (string.IsNullOrEmpty(buttons))
			UtilityPlugins.ShowAlertWithTitleAndMessage(title, message);
		else
			UtilityPlugins.ShowAlertWithTitleMessageAndButtons(title, message, buttons);
	}
}
