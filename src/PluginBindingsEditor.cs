/*
 * Implements the native plugin interfaces for runs inside the Unity editor. Alerts, share panels
 * and web pages are shown by opening a local HTML page or a URL in the system browser. Requests
 * that would finish later on a device invoke the matching callback at once, with a cancelled or
 * closed result. Each callback goes through callbackReceiver, which is resolved when
 * UnityMessageTarget is set; until that succeeds, each simulated callback logs an error instead.
 * Device and memory queries return fixed strings or -1, and printing runs the open command and
 * logs its output.
 */
using System;
using System.Collections;
using UnityEngine;
using System.Collections.Generic;
using System.Diagnostics;
using Debug = UnityEngine.Debug;

public class PluginBindingsEditor : NativePluginBindingsBase, IAlertViews, IAnalytics, IBundleVersion, IDeviceData, ILogging, IMailAndSMS, IMemory, INativePluginBindings, INetworkUtilities, IPresentations, IPrinting, ISharePanels, IUniqueIDs {

	private const string SIMULATED_ALERT_HTML_TEMPLATE_PATH = "/__Tools/Editor/SimulatedAlert.html";
	/// <summary>
	/// Appended after Application.dataPath; it ends in "?message=" so the escaped message becomes
	/// the first query value of the page.
	/// </summary>
	private const string SIMULATED_ALERT_HTML_MESSAGE_FORMAT = "/__Tools/Editor/SimulatedAlert.html?message=";

	private IPluginCallbackReceiver callbackReceiver;
	private GameObject unityMessageTarget;

	/// <summary>
	/// The URL is protocol + dataPath + page path + escaped message, plus "&amp;url=" and the
	/// form-encoded url only when url is non-empty. For example, message "Hi there" with no url
	/// gives ".../SimulatedAlert.html?message=Hi%20there".
	/// </summary>
	public static void SimulateAlert(string message, string url = null) {
		Application.runInBackground = false;
		bool urlValid = !string.IsNullOrEmpty(url);
		string fileURL = string.Format(
			"{0}{1}{2}{3}{4}{5}",
			GlobalDataKeys.IO.Protocols.FILE,
			Application.dataPath,
			SIMULATED_ALERT_HTML_MESSAGE_FORMAT,
			Uri.EscapeUriString(message),
			urlValid ? "&url=" : string.Empty,
			urlValid ? WWW.EscapeURL(url) : string.Empty
		);
		Application.OpenURL(fileURL);
	}

	#region IAlertViews implementation

	/// <summary>
	/// Only the title and message, joined by one space, reach the simulated alert page.
	/// </summary>
	public void ShowAlertWithTitleAndMessage(string title, string message) {
		Utilities.Log.Debug("Plugin Bindings: Show Alert With Title And Message: " + title + " " + message);
		SimulateAlert(title + " " + message);
	}

	/// <summary>
	/// The buttons string is only logged; the page receives the same text as the two-argument
	/// overload.
	/// </summary>
	public void ShowAlertWithTitleMessageAndButtons(string title, string message, string buttons) {
		Utilities.Log.Debug("Plugin Bindings: Show Alert With Title Message And Buttons: " + title + " " + message + " " + buttons);
		SimulateAlert(title + " " + message);
	}

	/// <summary>
	/// Colors are only logged; nothing is stored for later prompts.
	/// </summary>
	public void SetPromptColors(uint borderColor, uint gradientStopOne, uint gradientStopTwo) {
		Utilities.Log.Debug("Plugin Bindings: Set Prompt Colors: " + borderColor + " " + gradientStopOne + " " + gradientStopTwo);
	}

	/// <summary>
	/// No input is gathered: the cancelled callback with an empty string runs synchronously, before
	/// this method returns, so callers see the result during the call.
	/// </summary>
	public void ShowPromptWithOneField(string title, string message, string placeHolder, bool autocomplete) {
		Utilities.Log.Debug("Plugin Bindings: Show Prompt With One Field: "
			+ title + " " + message + " " + placeHolder + " " + autocomplete);

		if (callbackReceiver != null) {
			Utilities.Log.Debug("Plugin Bindings: Show Prompt With One Field: Simulating callback response of \"alert prompt cancelled\"");
			callbackReceiver.alertPromptCancelled(string.Empty);
		} else {
			Utilities.Log.Error("Plugin Bindings: Show Prompt With One Field: Could not find the object to receive plugin callbacks");
		}
	}

	/// <summary>
	/// Behaves like the one-field prompt: a synchronous cancel with an empty string.
	/// </summary>
	public void ShowPromptWithTwoFields(string title, string message, string placeHolder1, string placeHolder2, bool autocomplete) {
		Utilities.Log.Debug("Plugin Bindings: Show Prompt With Two Fields: "
			+ title + " " + message + " " + placeHolder1 + " " + placeHolder2 + " " + autocomplete);

		if (callbackReceiver != null) {
			Utilities.Log.Debug("Plugin Bindings: Show Prompt With Two Fields: Simulating callback response of \"alert prompt cancelled\"");
			callbackReceiver.alertPromptCancelled(string.Empty);
		} else {
			Utilities.Log.Error("Plugin Bindings: Show Prompt With Two Fields: Could not find the object to receive plugin callbacks");
		}
	}

	#endregion

	#region IWebViews implementation

	/// <summary>
	/// A new Random is created on each call and Next() is non-negative, so the ID lies in 0 to
	/// int.MaxValue - 1. The other web view methods ignore the ID.
	/// </summary>
	public static uint CreateWebView() {
		System.Random rnd = new System.Random();
		return (uint)rnd.Next();
	}

	public static void SetWebViewPosition(uint webViewID, float x, float y, bool animated, float animationDuration) {

	}

	public static void SetWebViewSize(uint webViewID, float width, float height, bool animated, float animationDuration) {

	}

	public static void SetWebViewURL(uint webViewID, string URL) {

	}

	public static void SetWebViewAllowScrolling(uint webViewID, bool allow) {

	}

	public static void SetWebViewAllowZooming(uint webViewID, bool allow) {

	}

	public static void ShowWebView(uint webViewID) {

	}

	public static void HideWebView(uint webViewID) {

	}

	public static void DestroyWebView(uint webViewID) {

	}

	/// <summary>
	/// Opens the URL in the default browser; no callback is sent from here.
	/// </summary>
	public static void SimulateWebview(string url) {		
		Application.runInBackground = false;
		Application.OpenURL(url);
	}

	#endregion

	#region IPresentation implementation

	/// <summary>
	/// The webViewClosed callback fires right after the browser is asked to open the page, passing
	/// outsideEventId as a decimal string, so the caller's close handling runs at once.
	/// </summary>
	public void PresentWebPage(string url, string shareMessage, GlobalDataKeys.ShareType shareTypes, bool showControls, int outsideEventId) {
		Utilities.Log.Debug("Plugin Bindings: Present Web Page: "
			+ url + " " + shareMessage + " " + shareTypes + " " + showControls);

		SimulateWebview(url);

		if (callbackReceiver != null) {
			Utilities.Log.Debug("Plugin Bindings: Present Web Page: Simulating callback response of \"dismissing View Controller\"");
			callbackReceiver.webViewClosed(outsideEventId.ToString());
		} else {
			Utilities.Log.Error("Plugin Bindings: Present Web Page: Could not find the object to receive plugin callbacks");
		}
	}

	/// <summary>
	/// Builds a watch URL from the video ID; unlike PresentWebPage, no callback is raised with
	/// outsideEventID.
	/// </summary>
	public void PresentYoutube(string videoID, int outsideEventID) {
		Utilities.Log.Debug("Plugin Bindings: Present Youtube: " + videoID);

		SimulateWebview("http://www.youtube.com/watch?v=" + videoID);
	}

	/// <summary>
	/// Same as PresentYoutube but with a path-style URL; no callback is raised.
	/// </summary>
	public void PresentVimeo(string videoID, int outsideEventID) {
		Utilities.Log.Debug("Plugin Bindings: Present Vimeo: " + videoID);

		SimulateWebview("http://vimeo.com/" + videoID);
	}

	#endregion

	#region IMailAndSMS implementation

	/// <summary>
	/// Always true, so callers take the composer path, which then reports "Cancelled".
	/// </summary>
	public bool IsEmailAvailable {
		get {
			Utilities.Log.Debug("Plugin Bindings: Is Email Available: Emulating TRUE");
			return true;
		}
	}

	public bool IsSMSAvailable {
		get {
			Utilities.Log.Debug("Plugin Bindings: Is SMS Available: Emulating TRUE");
			return true;
		}
	}

	public void ShowMailComposer(string toAddress, string subject, string body, bool isHTML) {
		Utilities.Log.Debug("Plugin Bindings: Show Mail Composer: " + toAddress + " " + subject + " " + body + " " + isHTML);

		if (callbackReceiver != null) {
			Utilities.Log.Debug("Plugin Bindings: Show Mail Composer: Simulating callback response of \"dismissing View Controller\" and \"mail Composer Finished With Result (Cancelled)\"");
			callbackReceiver.mailComposerFinishedWithResult("Cancelled");
		} else {
			Utilities.Log.Error("Plugin Bindings: Show Mail Composer: Could not find the object to receive plugin callbacks");
		}
	}
		
	/// <summary>
	/// Does nothing and raises no callback; the coroutine overload below is the one that reports a
	/// result.
	/// </summary>
	public void ShowMailComposerWithScreenshot(string toAddress, string subject, string body, bool isHTML) {
		
	}

	/// <summary>
	/// Must be run through StartCoroutine; mono is only logged. The yield waits one frame, so
	/// "Cancelled" arrives on the next frame rather than during the call.
	/// </summary>
	public IEnumerator ShowMailComposerWithScreenshot(MonoBehaviour mono, string toAddress, string subject, string body, bool isHTML) {
		Utilities.Log.Debug("Plugin Bindings: Show Mail Composer With Screenshot: " 
			+ mono + " " + toAddress + " " + subject + " " + body + " " + isHTML);

		yield return null;

		if (callbackReceiver != null) {
			Utilities.Log.Debug("Plugin Bindings: Show Mail Composer With Screenshot: Simulating callback response of \"dismissing View Controller\" and \"mail Composer Finished With Result (Cancelled)\"");
			callbackReceiver.mailComposerFinishedWithResult("Cancelled");
		} else {
			Utilities.Log.Error("Plugin Bindings: Show Mail Composer With Screenshot: Could not find the object to receive plugin callbacks");
		}
	}

	/// <summary>
	/// The attachment arguments are only logged; the result is the same immediate "Cancelled" as
	/// ShowMailComposer.
	/// </summary>
	public void ShowMailComposerWithAttachment(string filePathToAttachment, string attachmentMimeType, string attachmentFilename, string toAddress, string subject, string body, bool isHTML) {
		Utilities.Log.Debug("Plugin Bindings: Show Mail Composer With Attachment: " 
			+ filePathToAttachment + " " + attachmentMimeType + " " + attachmentFilename + " " + toAddress + " " + subject + " " + body + " " + isHTML);

		if (callbackReceiver != null) {
			Utilities.Log.Debug("Plugin Bindings: Show Mail Composer With Attachment: Simulating callback response of \"dismissing View Controller\" and \"mail Composer Finished With Result (Cancelled)\"");
			callbackReceiver.mailComposerFinishedWithResult("Cancelled");
		} else {
			Utilities.Log.Error("Plugin Bindings: Show Mail Composer With Attachment: Could not find the object to receive plugin callbacks");
		}
	}

	public void ShowSMSComposer(string body) {
		Utilities.Log.Debug("Plugin Bindings: Show SMS Composer: " + body);

		if (callbackReceiver != null) {
			Utilities.Log.Debug("Plugin Bindings: Show SMS Composer: Simulating callback response of \"dismissing View Controller\" and \"sms Composer Finished With Result (Cancelled)\"");
			callbackReceiver.smsComposerFinishedWithResult("Cancelled");
		} else {
			Utilities.Log.Error("Plugin Bindings: Show SMS Composer: Could not find the object to receive plugin callbacks");
		}
	}

	#endregion

	#region ISharePanels implementation

	/// <summary>
	/// The callback payload is a JSON array of two strings, the share method and the event ID; with
	/// outsideEventId 7 it is ["facebook","7"].
	/// </summary>
	public void ShowSharePanelForMessage(string shareMessage, string subject, GlobalDataKeys.ShareType shareMethods, int outsideEventId) {
		Utilities.Log.Debug("Plugin Bindings: Show Share Panel: " + shareMessage + " " + subject + " " + shareMethods);

		SimulateAlert("Share " + shareMessage + " Subject " + subject);

		if (callbackReceiver != null) {
			Utilities.Log.Debug("Plugin Bindings: Show Share Panel: Simulating callback response of \"share Panel Closed\"");
			callbackReceiver.sharePanelClosed(string.Format("[\"{0}\",\"{1}\"]", "facebook", outsideEventId.ToString()));
		} else {
			Utilities.Log.Error("Plugin Bindings: Show Share Panel: Could not find the object to receive plugin callbacks");
		}
	}

	/// <summary>
	/// shareURL is passed as the url query parameter, so the alert page receives it separately from
	/// the message text.
	/// </summary>
	public void ShowSharePanelForURL(string shareURL, string shareMessage, string subject, string mediaURL, GlobalDataKeys.ShareType shareMethods, int outsideEventId) {
		Utilities.Log.Debug("Plugin Bindings: Show Share Panel: " + shareURL + " " + shareMessage + " " + subject + " " + shareMethods);

		SimulateAlert("Share " + shareMessage + " Subject " + subject, shareURL);

		if (callbackReceiver != null) {
			Utilities.Log.Debug("Plugin Bindings: Show Share Panel: Simulating callback response of \"share Panel Closed\"");
			callbackReceiver.sharePanelClosed(string.Format("[\"{0}\",\"{1}\"]", "facebook", outsideEventId.ToString()));
		} else {
			Utilities.Log.Error("Plugin Bindings: Show Share Panel: Could not find the object to receive plugin callbacks");
		}
	}

	/// <summary>
	/// Unlike the message and URL variants, the first array element is empty, for example ["","7"].
	/// </summary>
	public void ShowSharePanelForImage(string imagePath, string shareMessage, string subject, string mediaURL, GlobalDataKeys.ShareType shareMethods, int outsideEventId) {
		Utilities.Log.Debug("Plugin Bindings: Show Share Panel For Image: " + imagePath + " " + shareMessage + " " + subject + " " + shareMethods);

		SimulateAlert("Share " + shareMessage + " Subject " + subject + " imagePath " + imagePath);

		if (callbackReceiver != null) {
			Utilities.Log.Debug("Plugin Bindings: Show Share Panel For Image: Simulating callback response of \"share Panel Closed\"");
			callbackReceiver.sharePanelClosed(string.Format("[\"{0}\",\"{1}\"]", string.Empty, outsideEventId.ToString()));
		} else {
			Utilities.Log.Error("Plugin Bindings: Show Share Panel For Image: Could not find the object to receive plugin callbacks");
		}
	}

	/// <summary>
	/// Opens the alert page but sends no callback, so viewId is never reported back.
	/// </summary>
	public void ShowSharePanelForURLAndImage(string shareURL, string imagePath, string shareMessage, string subject, GlobalDataKeys.ShareType shareMethods, int viewId) {
		Utilities.Log.Warning("ShowSharePanelForURLAndImage not implemented in Editor");
		SimulateAlert("Share " + shareMessage + " Subject " + subject + " imagePath " + imagePath, shareURL);
	}
	#endregion

	#region NativePluginBindingsBase overrides

	public override GameObject UnityMessageTarget {
		get {
			return unityMessageTarget;
		}
		// The target is stored before it is checked. A null value throws on value.name. If no
		// object is found, callbackReceiver keeps its previous value; if the object lacks the
		// interface, it becomes null.
		set {
			unityMessageTarget = value;

			Utilities.Log.Debug("Plugin Bindings: Set Unity Message Target: " + value);

			// GameObject.Find matches by name among active objects only, so an inactive target
			// takes the error path. If several objects share the name, a different one from value
			// may be found.
			GameObject obj = GameObject.Find(value.name);

			if (obj == null) {
				Utilities.Log.Error("Plugin Bindings: Set Unity Message Target: Could not find the target gameobject we should send the call backs to");
				return;
			}

			callbackReceiver = obj.GetInterface<IPluginCallbackReceiver>();

			if (callbackReceiver == null) {
				Utilities.Log.Error("Plugin Bindings: Set Unity Message Target: The target gameobject specified could not locate the IPluginCallbackReceiver within the gameobject");
				return;
			}
		}
	}

	#endregion

	#region IBundleVersion implementation
	public string BundleVersion {
		get {
			return "stub";
		}
	}
	#endregion

	#region IDeviceData implementation

	public string UserPreferredLanguage {
		get {
			return "stub";
		}
	}

	public string CarrierName {
		get {
			return "stub";
		}
	}

	public string MobileCountryCode {
		get {
			return "stub";
		}
	}

	/// <summary>
	/// -1 marks the value as unavailable, as in the memory properties.
	/// </summary>
	public int PhysicalMemory {
		get {
			Utilities.Log.Debug("DeviceData.PhysicalMemory not implemented on Editor");
			return -1;
		}
	}

	public void GetHeaders(string url) {

	}
  #endregion

	#region INetworkUtilities implementation

	public string ActiveNetworkType {
		get {
			return "stub";
		}
	}

	/// <summary>
	/// Per-instance counter: successive registrations return 1, 2, 3 and so on, whatever the
	/// pattern.
	/// </summary>
	private int handlerID = 1;

	public int RegisterURLHandler(string pattern) {
		return handlerID++;
	}

	#endregion

	#region IUniqueIDs implementation

	/// <summary>
	/// Static, so the cached ID is shared by every instance once set.
	/// </summary>
	private static string _vendorID = null;

	/// <summary>
	/// The device name is cached only when read on the thread with that exact name. Calls from
	/// other threads get "Unknown" without caching, so a later main-thread call can still fill it;
	/// once filled, any thread gets it.
	/// </summary>
	public string VendorID {
		get {
			
			// Works on the device, returns "iPhone" in the editor thread, so prevent it from being 
			// sent to analytics and locked in to the ID.
			// This prevents editor mode from sending that value to Mixpanel - except if its the main thread
			if (_vendorID == null && System.Threading.Thread.CurrentThread.Name == "Galdarix Main Thread")
			{
				_vendorID = SystemInfo.deviceName;
			}
			return _vendorID == null ? "Unknown" : _vendorID;
		}
	}

	public string AdvertiserID {
		get {
			return "stub";
		}
	}

	public string AppleAdvertiserOrVendorID {
		get {
			return "stub";
		}
	}

	#endregion
	
	//IPrinting
  public void PrintImage(string imagePath){
    // Runs open on the image path. The path is wrapped in quotes, with backslashes and double
    // quotes escaped so it stays one argument; for example a"b becomes "a\"b". A null path gives
    // an empty quoted argument.
    Process newProcess = new Process();
    newProcess.StartInfo.FileName = "open";
    newProcess.StartInfo.Arguments = string.Format(" \"{0}\"", imagePath == null ? string.Empty : imagePath.Replace("\\", "\\\\").Replace("\"", "\\\""));
    newProcess.StartInfo.RedirectStandardError = true;
    newProcess.StartInfo.RedirectStandardOutput = true;
    newProcess.StartInfo.WindowStyle = System.Diagnostics.ProcessWindowStyle.Normal;
    newProcess.StartInfo.CreateNoWindow = true;
    newProcess.StartInfo.WorkingDirectory = string.Empty;
    // Redirecting the output streams requires UseShellExecute to be false.
    newProcess.StartInfo.UseShellExecute = false;
    newProcess.Start();

    // read outputs
    string line = newProcess.StandardOutput.ReadLine();
    // Blocks the calling thread until the process closes its standard output, and only then drains
    // standard error.
    while (line!= null)
    {

        Debug.Log("line:" + line);

        line = newProcess.StandardOutput.ReadLine();

    }
    line = newProcess.StandardError.ReadLine();
    while (line != null)
    {
        Debug.LogWarning("error line:" + line);
        line = newProcess.StandardError.ReadLine();
    }

    // Called after both streams are read to end, so the method returns only once the process has
    // exited.
    newProcess.WaitForExit();//ensure our app doesnt close while printing is being attempted.
  }

  public bool PrintingIsAvailable(){
    return true;
  }

  /// <summary>
  /// Only logs an error; completionHandler is not invoked.
  /// </summary>
  public void SaveImage(string imagePath, System.Action<bool> completionHandler = null){
    Utilities.Log.Error("SaveImage not implemented in Editor");
  }


	#region IMemory implementation

	/// <summary>
	/// Both memory figures return -1 to mean not available.
	/// </summary>
	public int Free {
		get {
			Utilities.Log.Debug("Memory.Free not implemented on Editor");
			return -1;
		}
	}

	public int Used {
		get {
			Utilities.Log.Debug("Memory.Used not implemented on Editor");
			return -1;
		}
	}

	#endregion


	#region IAnalytics implementation

	public void FlurryLog(string eventName, Dictionary<string, string> paramsData) {
		
	}

	#endregion

	#region ILogging implementation
	/// <summary>
	/// ERROR and WARNING map to the matching Unity log calls; every other level, DEBUG included,
	/// goes to Debug.Log. stackTrace is not passed on.
	/// </summary>
	public void Log(GlobalDataKeys.LogLevel level, string message, string stackTrace = null)
	{
		if (level == GlobalDataKeys.LogLevel.ERROR)
		{
			Debug.LogError(message);
		}
		else if (level == GlobalDataKeys.LogLevel.WARNING)
		{
			Debug.LogWarning(message);
		}
		else
		{
			Debug.Log(message);
		}
	}

	/// <summary>
	/// Logged as "type:data" at DEBUG; for example "purchase" and "42" give "purchase:42".
	/// </summary>
	public void ReportEvent(string eventType, string eventData)
	{
		Log(GlobalDataKeys.LogLevel.DEBUG, eventType + ":" + eventData);
	}

	/// <summary>
	/// Application.Quit is ignored in the editor, so in play mode this call does not stop the game.
	/// </summary>
	public void ReportCrash()
	{
		UnityEngine.Application.Quit();
	}
	#endregion
}
