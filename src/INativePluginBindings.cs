/*
 * Declares the full native plugin contract as one interface that inherits twelve feature
 * interfaces. A platform binding must supply every feature, while a caller can hold only the piece
 * it uses. The members declared directly here cover the callback target, two storage paths, and
 * the camera and location permission requests.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

// Everything the app asks of the platform's native plugins. Each feature has its own interface;
// the bindings of a platform implement them all through NativePluginBindingsBase.
public interface INativePluginBindings : IAlertViews, IAnalytics, IBundleVersion, IDeviceData, ILogging, IMailAndSMS, IMemory, INetworkUtilities, IPresentations, IPrinting, ISharePanels, IUniqueIDs
{
	// Native callbacks are sent to this object.
	GameObject UnityMessageTarget { get; set; }

	/// <summary>
	/// Both paths are get-only: callers read them but cannot set them.
	/// </summary>
	string StreamingAssetsPath { get; }

	string ApplicationCachePath { get; }

	bool GetCameraVideoPermission(bool ask);

	void RequestLocationPermission(bool alwaysOn);
}

public interface IAlertViews
{
	void ShowAlertWithTitleAndMessage(string title, string message);

	void ShowAlertWithTitleMessageAndButtons(string title, string message, string buttons);

	/// <summary>
	/// Each colour is passed as a single packed uint.
	/// </summary>
	void SetPromptColors(uint borderColor, uint gradientStopOne, uint gradientStopTwo);

	void ShowPromptWithOneField(string title, string message, string placeHolder, bool autocomplete);

	void ShowPromptWithTwoFields(string title, string message, string placeHolder1, string placeHolder2, bool autocomplete);
}

public interface IAnalytics
{
	/// <summary>
	/// Event parameters must be flattened to string keys and string values before the call.
	/// </summary>
	void FlurryLog(string eventName, Dictionary<string, string> paramsData);
}

public interface IBundleVersion
{
	string BundleVersion { get; }
}

public interface IDeviceData
{
	string UserPreferredLanguage { get; }

	string CarrierName { get; }

	string MobileCountryCode { get; }

	int PhysicalMemory { get; }
}

public interface ILogging
{
	/// <summary>
	/// stackTrace may be left out, and null is then passed.
	/// </summary>
	void Log(GlobalDataKeys.LogLevel level, string message, string stackTrace = null);

	void ReportEvent(string eventType, string eventData);

	void ReportCrash();
}

public interface IMailAndSMS
{
	bool IsEmailAvailable { get; }

	bool IsSMSAvailable { get; }

	void ShowMailComposer(string toAddress, string subject, string body, bool isHTML);

	/// <summary>
	/// The attachment needs its path, MIME type and shown file name besides the usual mail fields.
	/// </summary>
	void ShowMailComposerWithAttachment(string filePathToAttachment, string attachmentMimeType, string attachmentFilename, string toAddress, string subject, string body, bool isHTML);

	void ShowSMSComposer(string body);
}

public interface IMemory
{
	int Free { get; }

	int Used { get; }
}

public interface INetworkUtilities
{
	string ActiveNetworkType { get; }

	// Returns the id under which matches of the pattern are reported.
	int RegisterURLHandler(string pattern);
}

public interface IPresentations
{
	/// <summary>
	/// shareTypes is a ShareType flag set, so several share targets can be offered together, or
	/// NONE for none.
	/// </summary>
	void PresentWebPage(string url, string shareMessage, GlobalDataKeys.ShareType shareTypes, bool showControls, int outsideEventId);

	void PresentYoutube(string videoID, int outsideEventID);

	void PresentVimeo(string videoID, int outsideEventID);
}

public interface IPrinting
{
	void PrintImage(string imagePath);

	bool PrintingIsAvailable();

	/// <summary>
	/// completionHandler may be omitted and then defaults to null.
	/// </summary>
	void SaveImage(string imagePath, Action<bool> completionHandler = null);
}

public interface ISharePanels
{
	/// <summary>
	/// shareMethods is a flag set as well; ALL offers every ShareType target.
	/// </summary>
	void ShowSharePanelForMessage(string shareMessage, string subject, GlobalDataKeys.ShareType shareMethods, int shareID);

	void ShowSharePanelForURL(string shareURL, string shareMessage, string subject, string mediaURL, GlobalDataKeys.ShareType shareMethods, int shareID);

	void ShowSharePanelForImage(string imagePath, string shareMessage, string subject, string mediaURL, GlobalDataKeys.ShareType shareMethods, int shareID);
}

public interface IUniqueIDs
{
	string VendorID { get; }

	string AdvertiserID { get; }
}
