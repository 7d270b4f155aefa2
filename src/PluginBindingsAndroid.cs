using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading;
using UnityEngine;
using UnityEngine.SceneManagement;
using Utilities;
using Utilities.Android;


/// <summary>
/// The primary meta plugin bindings for android. This class covers the entire
/// spectrum of plugin bindings and offers a variety of functions.
/// </summary>
public class PluginBindingsAndroid : NativePluginBindingsBase, 
	IAlertViews, 
	IAnalytics, 
	IBundleVersion, 
	IDeviceData, 
	ILogging, 
	IMailAndSMS, 
	IMemory, 
	INativePluginBindings, 
	INetworkUtilities, 
	IPresentations, 
	IPrinting, 
	ISharePanels, 
	IUniqueIDs {
	
	#region IMetaPlugin members
	
	/// <summary>
	/// A reference to the galdarix share class.
	/// </summary>
	static private AndroidJavaObject galdarixShare;

	/// <summary>
	/// A reference to the galdarix alert.
	/// </summary>
	static private AndroidJavaObject galdarixAlert;

	/// <summary>
	/// A reference to the galdarix web.
	/// </summary>
	static private AndroidJavaClass galdarixWebView;

	/// <summary>
	/// A reference to the galdarix Video.
	/// </summary>
	static private AndroidJavaClass galdarixVideo;

	/// <summary>
	/// A reference to the galdarix tools.
	/// </summary>
	static private AndroidJavaClass galdarixTools;

    /// <summary>
    /// A reference to the galdarix events.
    /// </summary>
    static private AndroidJavaClass galdarixEvents;

	/// <summary>
	/// The name of the game object that receives the plugin messages.
	/// </summary>
	static private string unityMessageTargetName;

    /// <summary>
    /// Initializes the android plugin.
    /// </summary>
    static private void InitializeAndroidPlugin()
	{
		// Set the game object name for the plugin manager.

		unityMessageTargetName = "PluginsManager";

		// Acquire the android plugins. We check # these for null.
		if (galdarixTools == null)
		{
			// Each handle is created only if still null, so calling this again keeps existing Java
			// objects. Share and alert are instances; the others are static-only classes.
			galdarixTools = new AndroidJavaClass("com.galdarix.daqritools.GaldarixTools");
		}
        if (galdarixEvents == null)
        {
            galdarixEvents = new AndroidJavaClass("com.galdarix.daqritools.GaldarixEvents");
        }
        if (galdarixShare == null)
		{
			galdarixShare = new AndroidJavaObject("com.galdarix.daqrishare.GaldarixSharePanel");
		}
		if (galdarixAlert == null)
		{
			galdarixAlert = new AndroidJavaObject("com.galdarix.daqrialert.GaldarixAlertManager");
		}
		if(galdarixVideo == null)
		{
		    	galdarixVideo = new AndroidJavaClass("com.galdarix.daqrivideoplayer.GaldarixVideoManager");
		}
		if(galdarixWebView == null)
		{
			galdarixWebView = new AndroidJavaClass("com.galdarix.daqriweb.GaldarixWebviewActivity");
		}
	} // end InitializeAndroidPlugin()

	/// <summary>
	/// Move Unity Task to background in android devices
	/// </summary>
	public static bool MoveTaskToBack()
	{
		// Acquire the android plugins. We check these for null.
		if (galdarixTools == null)
		{
			// Every entry point initialises lazily, so no setup call is needed before first use.
			InitializeAndroidPlugin();
		}

		// Simply invoke the method through the android plugin. Depends
		return galdarixTools.CallStatic<bool>("MoveTaskToBack");
	} // end MoveTaskToBack()

	/// <summary>
	/// Is android using ART runtime
	/// </summary>
	/// <returns>True when using ART, false otherwise</returns>
	public static bool IsAndroidArt()
	{
		// Acquire the android plugins. We check these for null.
		if (galdarixTools == null)
		{
			InitializeAndroidPlugin();
		}

		// Simply invoke the method through the android plugin. Depends
		return galdarixTools.CallStatic<bool>("IsRuntimeArt");        
	} // end IsAndroidArt()

	private static void SendSMS(string gameObject, string callbackMethod, string body)
	{
		// Acquire the android plugins. We check these for null.
		if (galdarixShare == null)
		{
			InitializeAndroidPlugin();
		}

		galdarixShare.Call("sendSMS", new object[]{gameObject, callbackMethod, body});
	}

	/// <summary>
	/// Sends the email.
	/// </summary>
	/// <param name="gameObject">Game object.</param>
	/// <param name="callbackMethod">Callback method.</param>
	/// <param name="dest">Destination.</param>
	/// <param name="subject">Subject.</param>
	/// <param name="body">Body.</param>
	/// <param name="isHTML">If set to <c>true</c> is html.</param>
	private static void SendEmail(string gameObject, string callbackMethod, string dest, string subject, string body, bool isHTML, string filePathToAttachment, string attachmentMimeType)
	{
		// Acquire the android plugins. We check these for null.
		if (galdarixShare == null)
		{
			InitializeAndroidPlugin();
		}

		// Call the method in the android plugin to send the email.
		galdarixShare.Call("sendEmail", new object[] {gameObject, callbackMethod, dest, subject, body, isHTML, filePathToAttachment, attachmentMimeType});
	} // end SendEmail()

	/// <summary>
	/// The cached mobile country and network code.
	/// </summary>
	private static string[] mccAndMnc;

	/// <summary>
	/// The memory information. 0 = total memory, 1 = free memory, 2 = custom memory allocation.
	/// </summary>
	private static int[] memory;

	/// <summary>
	/// Gets the memory information.
	/// </summary>
	private static void GetMemoryInfo()
	{
		// The plugin returns the memory figures as one colon-separated string. Index 0 is total
		// memory and index 1 is free memory; PhysicalMemory, Free and Used rely on that order.
		string javaMemoryString = galdarixTools.CallStatic<string>("getMemoryInfo");

		// Convert the java string array to a C# string array.
		string[] memoryString = javaMemoryString.Split(':');

		// Re-size our memory array.
		memory = new int[memoryString.Length];

		// Copy the string values to int values and convert them to MB.
		for (int i = 0; i < memoryString.Length; i++)
		{
			// Each field is divided by 1024*1024, so byte counts become whole MB, truncated. For
			// example "3221225472" becomes 3072. Parsing as long first keeps values above 2 GB
			// from overflowing before the division.
			memory[i] = (int) (long.Parse(memoryString[i])/ (1024*1024));
		}
	} // end GetMemoryInfo()

	/// <summary>
	/// Gets whether the screen was on, as reported by the power receiver.
	/// </summary>
	/// <value><c>true</c> if the screen was on or the plugin is not loaded; otherwise, <c>false</c>.</value>
	public static bool WasScreenOn {
		get {
			bool wasScreenOn = true;
			// The plugin is never initialised here, so true is returned until some other call has
			// loaded it.
			if (galdarixTools != null)
			{
				// This reads a static field on the Java class directly instead of calling a
				// method.
				wasScreenOn = galdarixTools.GetStatic<bool>("wasScreenOn");
			}
			return wasScreenOn;
		}
	}

	/// <summary>
	/// Registers the power receiver in the android plugin.
	/// </summary>
	public static void RegisterPowerReceiver()
	{
		// Acquire the android plugins. We check these for null.
		if (galdarixTools == null)
		{
			InitializeAndroidPlugin();
		}

		galdarixTools.CallStatic("registerPowerReceiver");
	} // end RegisterPowerReceiver()


	#endregion

    /// <summary>
    /// The instances
    /// </summary>
    private static Dictionary<uint, AndroidJavaObject> instances = new Dictionary<uint, AndroidJavaObject>();

    private static uint instanceID = 0;

    public static uint CreateWebView()
    {
        // IDs start at 1 and only grow, so a destroyed ID is never reused within a run.
        instanceID++;
        Debug.Log("######Step 1");

        // Both constructor arguments are passed as empty strings.
        instances.Add(instanceID, new AndroidJavaObject("com.galdarix.daqriweb.GaldarixSimpleWebview", String.Empty, String.Empty) );

        return instanceID;
    } // end CreateWebView()

    public static void SetWebViewPosition(uint webViewID, float x, float y, bool animated, float animationDuration)
    {
        // Calls with an unknown or destroyed ID are silently ignored, as in the setters, Show and
        // Hide below.
        if (instances.ContainsKey(webViewID))
        {
            Debug.Log("######Step 3");
            instances[webViewID].Call("setPosition", x, y, animated, animationDuration);
        }
    } // end SetWebViewPosition()

    public static void SetWebViewSize(uint webViewID, float width, float height, bool animated, float animationDuration)
    {
        if (instances.ContainsKey(webViewID))
        {
            Debug.Log("######Step 4");
            instances[webViewID].Call("setSize", width, height, animated, animationDuration);
        }
    } // end SetWebViewSize()

    public static void SetWebViewURL(uint webViewID, string URL)
    {
        if (instances.ContainsKey(webViewID))
        {
            Debug.Log("######Step 5");
            instances[webViewID].Call("LoadURL", URL);
        }
    } // end SetWebViewURL()

    public static void SetWebViewAllowScrolling(uint webViewID, bool allow)
    {
        Utilities.Log.Warning("SetWebViewAllowScrolling not implemented on Android");
    } // end SetWebViewAllowScrolling()

    public static void SetWebViewAllowZooming(uint webViewID, bool allow)
    {
        Utilities.Log.Warning("SetWebViewAllowZooming not implemented on Android");
    } // end SetWebViewAllowZooming()

    public static void ShowWebView(uint webViewID)
    {
        if (instances.ContainsKey(webViewID))
        {
            Debug.Log("######Step 6");
            instances[webViewID].Call("setVisible", true);
        }
    } // end ShowWebView()

    public static void HideWebView(uint webViewID)
    {
        if (instances.ContainsKey(webViewID))
        {
            instances[webViewID].Call("setVisible", false);
        }
    } // end HideWebView()

    public static void DestroyWebView(uint webViewID)
    {
        if (instances.ContainsKey(webViewID))
        {
            // The Java view is told to destroy itself before its entry is removed, so the ID stays
            // valid until that call returns.
            instances[webViewID].Call("destroy");
            instances.Remove(webViewID);
        }
    } // end DestroyWebView()

	#region IAlertViews

	/// <summary>
	/// Creates a native alert through the android plugin.
	/// </summary>
	/// <param name="message">Message.</param>
	/// <param name="title">Title.</param>
	/// <param name="gameObject">Game object.</param>
	/// <param name="callbackMethod">Callback method.</param>
	/// <param name="addCancel">If set to <c>true</c> add a cancel button.</param>
	/// <param name="addText">If set to <c>true</c> add a text field.</param>
	/// <param name="addText2">If set to <c>true</c> add a second text field.</param>
	/// <param name="hintText">Hint text of the first text field.</param>
	/// <param name="hintText2">Hint text of the second text field.</param>
	/// <param name="textCallBackMethod">Callback method for the entered text.</param>
	private static void CreateAlert(string message, string title, string gameObject, string callbackMethod, bool addCancel, bool addText, bool addText2, string hintText, string hintText2, string textCallBackMethod)
	{
		// Acquire the android plugins. We check these for null.
		if (galdarixAlert == null)
		{
			InitializeAndroidPlugin();
		}

		galdarixAlert.Call("createAlert", new object[] { message, title, gameObject, callbackMethod, addCancel, addText, addText2, hintText, hintText2, textCallBackMethod });
	} // end CreateAlert()
	
	/// <summary>
	/// Shows an alert with title and message.
	/// </summary>
	/// <param name="title">Title.</param>
	/// <param name="message">Message. Must add a \ before next to each apostrof ' ==> \'</param>
	public void ShowAlertWithTitleAndMessage(string title, string message) {

		// Call the creation of the alert message.
		CreateAlert(message, title, unityMessageTargetName, "alertViewClickedButton", false, false, false, string.Empty, string.Empty, string.Empty);
	} // end ShowAlertWithTitleAndMessage()

	/// <summary>
	/// Shows an alert with title, message and buttons. If there are no commas in the button then replace with only one button.
	/// </summary>
	/// <param name="title">Title.</param>
	/// <param name="message">Message.</param>
	/// <param name="buttons">Buttons. Need to be formatted with commas: "button1,button2" - into a single string</param>
	public void ShowAlertWithTitleMessageAndButtons(string title, string message, string buttons) {

		// Call the creation of the alert message.
		CreateAlert(message, title, unityMessageTargetName, "alertViewClickedButton", true, false, false, string.Empty, string.Empty, string.Empty);
	} // end ShowAlertWithTitleMessageAndButtons()

	/// <summary>
	/// Sets the Android Prompt colors.
	/// </summary>
	/// <param name="borderColor">Border color.</param>
	/// <param name="gradientStopOne">Gradient stop one.</param>
	/// <param name="gradientStopTwo">Gradient stop two.</param>
	public void SetPromptColors(uint borderColor, uint gradientStopOne, uint gradientStopTwo)
    {
		Utilities.Log.Warning("SetPromptColors not implemented on Android");
    }

	/// <summary>
	/// Shows a prompt with one text field, title and message.
	/// </summary>
	/// <param name="title">Title.</param>
	/// <param name="message">Message.</param>
	/// <param name="autocomplete">(This parameter is ignored on Android)</param>
	public void ShowPromptWithOneField(string title, string message, string placeHolder, bool autocomplete) {

		// The entered text is delivered to "alertPromptEnteredText" and button presses go to
		// "alertViewClickedButton".
		CreateAlert(message, title, unityMessageTargetName, "alertViewClickedButton", false, true, false, placeHolder, string.Empty, "alertPromptEnteredText");
    }

	/// <summary>
	/// Shows a prompt with two text fields, title and message.
	/// </summary>
	/// <param name="title">Title.</param>
	/// <param name="message">Message.</param>
	/// <param name="autocomplete">(This is ignored on Android)</param>
	public void ShowPromptWithTwoFields(string title, string message, string placeHolder1, string placeHolder2, bool autocomplete) {
	
		// Both fields share one text callback method.
		CreateAlert(message, title, unityMessageTargetName, "alertViewClickedButton", false, true, true, placeHolder1, placeHolder2, "alertPromptEnteredText");
   	}
	
	#endregion


	#region IPresentations
	
	/// <summary>
	/// Presents a web page with the given URL.
	/// </summary>
	/// <param name="url">URL.</param>
	public void PresentWebPage(string url, string shareMessage, GlobalDataKeys.ShareType shareOptions, Boolean showControls, int viewId)    
	{
		// Acquire the android plugins. We check these for null.
		if (galdarixWebView == null)
		{
			InitializeAndroidPlugin();
		}

		// Only the URL reaches the plugin; the share, control and view ID arguments are not
		// passed.
		galdarixWebView.CallStatic("LoadURL", new object[] {url});
    }

	/// <summary>
	/// Launches the youtube video with the provided ID.
	/// </summary>
	/// <param name="videoID">Video ID.</param>
	public void PresentYoutube(string videoID, int outsideEventID) {

		// Acquire the android plugins. We check these for null.
		if (galdarixVideo == null)
		{
			InitializeAndroidPlugin();
		}

		// outsideEventID is not passed on to the plugin.
		galdarixVideo.CallStatic("PlayYoutubeVideo", new object[] { videoID });
	}

	/// <summary>
	/// Launches the vimeo video with the provided ID.
	/// </summary>
	/// <param name="videoID">Video ID.</param>
	public void PresentVimeo(string videoID, int outsideEventID) {

		// Acquire the android plugins. We check these for null.
		if (galdarixVideo == null) {
			InitializeAndroidPlugin();
		}

		galdarixVideo.CallStatic("PlayVimeoVideo", new object[] { videoID});

	} // end PresentVimeo()


	#endregion
	
	#region IURLHandler

	/// <summary>
	/// Not implemented on Android but needed for compatibility with iOS plugin.
	/// </summary>
	/// <returns>Always returns -1 on Android.</returns>
	/// <param name='pattern'>Regexpattern for filtering the URLs.</param>
	public int RegisterURLHandler(string pattern) {
		Utilities.Log.Debug("Plugin Bindings: RegisterURLHandler (Not implemented on Android)");
		// -1 is the fixed result here.
		return -1;
	}

	#endregion

	#region INetworkUtilities
	
	/// <summary>
	/// Gets the active network type (3g/4g/wifi/wwan/none).
	/// </summary>
	/// <value>The active network type.</value>
	public string ActiveNetworkType {
		get {
			// Acquire the android plugins. We check these for null.
			if (galdarixTools == null)
			{
				InitializeAndroidPlugin();
			}
			
			return galdarixTools.CallStatic<string>("getNetworkType");
		}
	}
	
	
	#endregion	
	
	#region IMailAndSMS


	/// <summary>
	/// Gets a value indicating whether an email account is present and if email app is ready to send 
	/// email.
	/// </summary>
	/// <value><c>true</c> if is email available; otherwise, <c>false</c>.</value>
	public bool IsEmailAvailable {
		get {
			// Acquire the android plugins. We check these for null.
			if (galdarixShare == null)
			{
				InitializeAndroidPlugin();
			}

			return galdarixShare.Call<bool>("isEmailAvailable");
		}
	}

	/// <summary>
	/// Gets a value indicating whether this sms mail is available.
	/// </summary>
	/// <value><c>true</c> if this instance is sms mail available; otherwise, <c>false</c>.</value>
	public bool IsSMSAvailable {
		get {
			// Acquire the android plugins. We check these for null.
			if (galdarixShare == null)
			{
				InitializeAndroidPlugin();
			}

			return galdarixShare.Call<bool>("isSMSAvailable");
		}
	}
	
	/// <summary>
	/// Show a native email composer.
	/// </summary>
	/// <param name="toAddress">Destination email address.</param>
	/// <param name="subject">Subject.</param>
	/// <param name="body">Body.</param>
	/// <param name="isHTML">(Not implemented on Android)</param>
	public void ShowMailComposer(string toAddress, string subject, string body, bool isHTML) {
		SendEmail(unityMessageTargetName, "mailComposerFinishedWithResult", toAddress, subject, body, isHTML, string.Empty, string.Empty);
	} // end ShowMailComposer()
	
	/// <summary>
	/// Not implemented on Android; logs a warning and returns null.
	/// </summary>
	/// <returns>Always null on Android.</returns>
	/// <param name="mono">The MonoBehaviour that hosts this coroutine.</param>
	/// <param name="toAddress">Destination email address.</param>
	/// <param name="subject">Subject.</param>
	/// <param name="body">Body.</param>
	/// <param name="isHTML">(Not implemented on Android)</param>
	public IEnumerator ShowMailComposerWithScreenshot(MonoBehaviour mono, string toAddress, string subject, string body, bool isHTML) {
		Utilities.Log.Warning("ShowMailComposerWithScreenshot not implemented on Android");
		return null;
	} // end ShowMailComposerWithScreenshot()
	
	/// <summary>
	/// Shows the mail composer with attachment.
	/// </summary>
	/// <param name="filePathToAttachment">File path to attachment.</param>
	/// <param name="attachmentMimeType">Attachment MIME type.</param>
	/// <param name="attachmentFilename">(Not implemented on Android. Use the same filename from the 
	/// filePath</param>
	/// <param name="toAddress">Destination email address.</param>
	/// <param name="subject">Subject.</param>
	/// <param name="body">Body.</param>
	/// <param name="isHTML">(Not implemented on Android)</param>
	public void ShowMailComposerWithAttachment(string filePathToAttachment, string attachmentMimeType, 
	                                           string attachmentFilename, string toAddress, string subject, 
	                                           string body, bool isHTML) {
		SendEmail(unityMessageTargetName, "mailComposerFinishedWithResult", toAddress, subject, body, isHTML, filePathToAttachment, attachmentMimeType);
	} // end ShowMailComposerWithAttachment()
	
	/// <summary>
	/// Shows a native sms composer.
	/// </summary>
	/// <param name="body">Body.</param>
	public void ShowSMSComposer(string body) {
		// The SMS result is routed to the share panel's close callback.
		SendSMS(unityMessageTargetName, "sharePanelClosed", body);
	} // end ShowSMSComposer()
	
	#endregion
	
	#region ISharePanels
	
	/// <summary>
	/// Creates the socialite panel.
	/// </summary>
	/// <param name="gameObject">Game object.</param>
	/// <param name="callbackMethod">Callback method.</param>
	/// <param name="subject">Subject.</param>
	/// <param name="message">Message.</param>
	/// <param name="shareUrl">Share URL.</param>
	/// <param name="intID">Int ID.</param>
	private static void CreateSharePanel(string gameObject, string callbackMethod, string subject, string message, string shareUrl, int intID)
	{
		// Acquire the android plugins. We check these for null.
		if (galdarixShare == null)
		{
			InitializeAndroidPlugin();
		}

		galdarixShare.Call("createSharePanel", new object[] { gameObject, callbackMethod, subject, message, shareUrl, intID });
	}
	
	/// <summary>
	/// Shows a share panel for a text message. (Add hashtag to the end of the message using '#')
	/// </summary>
	/// <param name="shareMessage">Share message.</param>
	/// <param name="subject">Subject.</param>
	/// <param name="shareMethods">(Not implemented on Android)</param>
	/// <param name="shareID">Share ID.</param>
	public void ShowSharePanelForMessage(string shareMessage, string subject, GlobalDataKeys.ShareType shareMethods, int shareID) {
		// A null share URL marks this as a message-only share.
		CreateSharePanel(unityMessageTargetName, "sharePanelClosed", subject, shareMessage, null, shareID);
	} // end ShowSharePanelForMessage()
	
	/// <summary>
	/// Shows a share panel for an image.
	/// </summary>
	/// <param name="imagePath">Image path.</param>
	/// <param name="shareMessage">Share message.</param>
	/// <param name="subject">Subject.</param>
	/// <param name="mediaURL">(Not implemented on Android)</param>
	/// <param name="shareMethods">(Not implemented on Android)</param>
	/// <param name="shareID">Share ID.</param>
	public void ShowSharePanelForImage(string imagePath, string shareMessage, string subject, string mediaURL,
	                                   GlobalDataKeys.ShareType shareMethods, int shareID) {
		CreateSharePanel(unityMessageTargetName, "sharePanelClosed", subject, shareMessage, imagePath, shareID);
	} // end ShowSharePanelForImage()
	
	/// <summary>
	/// Shows a share panel for an URL.
	/// </summary>
	/// <param name="shareURL">Share URL.</param>
	/// <param name="shareMessage">Share message.</param>
	/// <param name="subject">(Not implemented on Android)</param>
	/// <param name="mediaURL">Media URL.</param>
	/// <param name="shareMethods">(Not implemented on Android)</param>
	/// <param name="shareID">Share ID.</param>
	public void ShowSharePanelForURL(string shareURL, string shareMessage, string subject, string mediaURL,
	                                 GlobalDataKeys.ShareType shareMethods, int shareID) {
		CreateSharePanel(unityMessageTargetName, "sharePanelClosed", subject, shareMessage, shareURL, shareID);
	} // end ShowSharePanelForURL()
	
	/// <summary>
	/// Shows a share panel for a URL and image.
	/// </summary>
	/// <param name="shareURL">Share URL.</param>
	/// <param name="imagePath">Image path.</param>
	/// <param name="shareMessage">Share message.</param>
	/// <param name="subject">(Not implemented on Android)</param>
	/// <param name="shareMethods">(Not implemented on Android</param>
	/// <param name="shareID">Share ID.</param>
	public void ShowSharePanelForURLAndImage(string shareURL, string imagePath, string shareMessage, string subject,
	                                         GlobalDataKeys.ShareType shareMethods, int shareID) {
		// Only the URL is passed; the image path is not forwarded.
		CreateSharePanel(unityMessageTargetName, "sharePanelClosed", subject, shareMessage, shareURL, shareID);
	} // end ShowSharePanelForURLAndImage()
	
	#endregion
	
	#region IUniqueIDs

	/// <summary>
	/// The cached device ID.
	/// </summary>
	private static string deviceID = String.Empty;

	/// <summary>
	/// Gets the advertiser ID.
	/// </summary>
	/// <value>The advertiser ID.</value>
	public string AdvertiserID {
		get {

			Utilities.Log.Debug("Plugin Bindings: Advertiser Id:");
			// Both the advertiser ID and the vendor ID return the same device identifier.
			return DeviceID;

		}
	}

	/// <summary>
	/// Gets the vendor ID.
	/// </summary>        
	/// <value>The vendor ID.</value>
	public string VendorID {
		get {

			Utilities.Log.Debug("Plugin Bindings: Vendor Id:");
			return DeviceID;

		}
	}

	private string DeviceID {
		get {
			// The cache is keyed on emptiness, so an empty identifier is looked up again on every
			// call.
			if(string.IsNullOrEmpty(deviceID))
			{

				// Getting the Device ID has to happen on the main thread
				// Therefore, we are going to cache it so that the second call returns the ID (as long as it's on the main thread)
				if(Thread.CurrentThread.Name == "Galdarix Main Thread")
				{
					// The identifier is only read when the current thread's name matches this
					// exact string. On any other thread the property returns the cached value,
					// which stays empty until a matching thread reads it.
					deviceID = SystemInfo.deviceUniqueIdentifier;
				}
			}
			return deviceID;
		}
	}

	#endregion
	
	#region IDeviceData

	/// <summary>
	/// Gets the user preferred language.
	/// </summary>
	/// <value>The user preferred language.</value>
	public string UserPreferredLanguage {
		get {
			// Acquire the android plugins. We check these for null.
			if (galdarixTools == null)
			{
				InitializeAndroidPlugin();
			}

			return galdarixTools.CallStatic<string>("getLanguage");
		}
	}

	/// <summary>
	/// Gets the name of the phone carrier service provider. Returns "unknown" if not able to read. Returns
	/// "no carrier" if phone has no sim card. (Probably obsolete, this information can be gleamed from MCC/MOC
	/// NSDictionary.) see link above for how we could get this easily at that point.
	/// </summary>
	/// <value>The name of the carrier.</value>
	public string CarrierName {
		get {
			// Acquire the android plugins. We check these for null.
			if (galdarixTools == null)
			{
				InitializeAndroidPlugin();
			}

			return galdarixTools.CallStatic<string>("getCarrierName");
		}
	}
	
	/// <summary>
	/// Gets the mobile country code.
	/// </summary>
	/// <value>The mobile country code.</value>
	public string MobileCountryCode {
		get {
			// Acquire the android plugins. We check these for null.
			if (galdarixTools == null)
			{
				InitializeAndroidPlugin();
			}

			// Cache the MNC and MCC.
			if (mccAndMnc == null)
			{
				string androidString = galdarixTools.CallStatic<string>("getCountryAndNetworkCode");
				
				// If the string is not longer than 3 (meaning it is null or empty), return.
				if (androidString == null || androidString.Length <= 3)
				{
					// This returns before anything is cached, so a later call asks the plugin
					// again. A three-character or shorter string cannot hold both codes.
					return "NONE";
				}
				
				// The first three characters are the mobile country code and the rest is the
				// network code. For example "310260" splits into "310" and "260".
				mccAndMnc = new string[] {androidString.Substring(0, 3), 
					androidString.Substring(3)};
			}
			
			// Return the MCC.
			return (mccAndMnc != null) ? mccAndMnc[0] : "NONE";
		}
	}
	
	/// <summary>
	/// The number of MB of physical memory (RAM) on device.
	/// </summary>
	/// <value>The physical memory.</value>
	public int PhysicalMemory {
		get {
			// Acquire the android plugins. We check these for null.
			if (galdarixTools == null)
			{
				InitializeAndroidPlugin();
			}

			// Cache the memory.
			if (memory == null)
			{
				// The memory figures are fetched once here; Free and Used fetch them again on each
				// read.
				GetMemoryInfo();
			}

			// Return the total memory.
			return memory[0]; 
		}
	}
	
	
	/// <summary>
	/// Gets the bundle version. Not implemented on Android.
	/// </summary>
	/// <value>The bundle version.</value>
	public string BundleVersion {
		get {
			// The fixed placeholder string is returned in place of a version.
			return "Not Implemented";
		}
	}

	/// <summary>
	/// The streaming assets path.
	/// </summary>
	private string streamingAssetsPath;

	/// <summary>
	/// The unity message target.
	/// </summary>
	private GameObject unityMessageTarget;

	/// <summary>
	/// Gets or sets the unity message target.
	/// </summary>
	/// <value>The unity message target.</value>
	public override GameObject UnityMessageTarget {
		get {
			return unityMessageTarget;
		}
		set {

			// Force initialize the android components if not done so already.
			if (string.IsNullOrEmpty(unityMessageTargetName))
			{
				// Initialising first ensures the plugin's default name assignment cannot later
				// overwrite the name set below, because it only runs while the name is still
				// empty.
				InitializeAndroidPlugin();
			}

			// Cache these values.
			unityMessageTarget = value;
			// A null value throws here, after unityMessageTarget has already been set. Every later
			// alert, mail, SMS and share callback is addressed to this object's name.
			unityMessageTargetName = value.name;
				
		}
	}
	
	#endregion
	
	#region ILogging
	
	/// <summary>
	/// Logs to the java source which redirects to console with the logcat logger.
	/// </summary>
	/// <param name="level">Level.</param>
	/// <param name="message">Message.</param>
	/// <param name="stackTrace">Stack trace.</param>
	public void Log(GlobalDataKeys.LogLevel level, string message, string stackTrace = null)
	{

		// If on the main thread, we can save some CPU cylcles by not Looping
		if(Core.IsMainThread()){
			LogMonolithic (level, message, stackTrace);
		} else{
			// If on another thread, we delegate the operation to the main thread and mark the message as asynchronous.
			Loom.QueueOnMainThread(()=>	{LogMonolithic (level, "ASYNC_LOG - " + message, stackTrace);}	);
		}

	} // end Log()

    /// <summary>
    /// Logs to the java source which redirects to console with the logcat logger.
    /// </summary>
    /// <param name="level">Level.</param>
    /// <param name="message">Message.</param>
    /// <param name="stackTrace">Stack trace.</param>
    private void LogMonolithic(GlobalDataKeys.LogLevel level, string message, string stackTrace = null)
    {
        // Acquire the android plugin. We check these for null.
        if (galdarixTools == null)
        {
            InitializeAndroidPlugin();
        }

        // Need to split the message/stack trace by line and send to the Android log one by one
        if (galdarixTools != null)
        {
            // A message split on '\n' yields one entry per line, and an empty message still sends
            // one empty line. A null message throws here.
            var lines = message.Split(new []{'\n'});
            foreach (var line in lines)
            {
                // Each line is sent as its own log call. The stack trace is attached only for
                // ERROR, and it is taken from this point, not from the stackTrace argument.
                galdarixTools.CallStatic("galdarixLog", (int)level, line, level == GlobalDataKeys.LogLevel.ERROR ? StackTraceUtility.ExtractStackTrace() : null);
            }
        }
    }

    public void ReportEvent(string eventType, string eventData)
    {
        // Acquire the android plugin. We check these for null.
        if (galdarixTools == null)
        {
            InitializeAndroidPlugin();
        }
        galdarixEvents.CallStatic("ReportEvent", eventType, eventData);
    }
    
    /// <summary>
    /// Add crash data to file so it will be sent later by the app
    /// </summary>
    public void ReportCrash()
    {
        // Acquire the android plugin. We check these for null.
        if (galdarixTools == null)
        {
            InitializeAndroidPlugin();
        }
        
        // The crash data is recorded by the Java side.
        galdarixTools.CallStatic("reportCrash");
    }
    
    #endregion

	#region IPrinting members

	/// <summary>
	/// Gets whether printing is available which depending on platform could mean
	/// print was enabled and/or there is a  printer discoverable.
	/// </summary>
	/// <returns><c>true</c>, if is available, <c>false</c> otherwise.</returns>
	public bool PrintingIsAvailable() {

		// Acquire the android plugin. We check these for null.
		if (galdarixShare == null)
		{
			InitializeAndroidPlugin();
		}

		return galdarixShare.Call<bool> ("isPrintAvailable");

	} // end PrintingIsAvailable()

	/// <summary>
	/// Prints the image at the given path.
	/// </summary>
	/// <param name="imagePath">Image path.</param>        
	public void PrintImage(string imagePath) {

		// Acquire the android plugin. We check these for null.
		if (galdarixShare == null)
		{
			InitializeAndroidPlugin();
		}
			
		galdarixShare.Call("printImage", new object[] { imagePath });
	} // end PrintImage()

	/// <summary>
	/// Saves the image at the given path in the device gallery.
	/// </summary>
	/// <param name="imagePath">Image path.</param>
	/// <param name="completionHandler">(Not implemented on Android)</param>
	public void SaveImage(string imagePath, Action<bool> completionHandler = null) {

		// Acquire the android plugin. We check these for null.
		if (galdarixTools == null)
		{
			InitializeAndroidPlugin();
		}

		// The handler is never invoked; a warning is logged when one is given.
		if (completionHandler != null)
		{
			Utilities.Log.Warning("SaveImage completionHandler not implemented on Android");
		}

		// The save runs through the tools class, whereas printing goes through the share object.
		galdarixTools.CallStatic("saveImageInGallery", new object[] { imagePath });
	} // end SaveImage()

	#endregion
	
	#region IMemory members

    /// <summary>
    /// Gets the free.
    /// </summary>
    /// <value>The free.</value>
    public int Free
    {

		get {

			// Acquire the android plugins. We check these for null.
			if (galdarixTools == null)
			{
				InitializeAndroidPlugin();
			}

			// Refresh the memory.
			GetMemoryInfo();

			// Return the free memory
			return memory[1];                
		}
	}

    /// <summary>
    /// Gets the used.
    /// </summary>
    /// <value>The used.</value>
    public int Used
    {

		get {

			// Acquire the android plugins. We check these for null.
			if (galdarixTools == null)
			{
				InitializeAndroidPlugin();
			}

			// Refresh the memory.
			GetMemoryInfo();

			// Return the used memory
			return memory[0] - memory[1];    
		}
	}


	#endregion

    #region IAnalytics members

    public void FlurryLog(string eventName, Dictionary<string, string> paramsData)
    {
        // Acquire the android plugin. We check these for null.
        if (galdarixTools == null)
        {
            InitializeAndroidPlugin();
        }

        // The event name is wrapped as a java.lang.String and disposed at the end of the block,
        // which releases the JNI reference.
        using (AndroidJavaObject javaEventName = new AndroidJavaObject("java.lang.String", eventName))
        {
            if (javaEventName == null)
            {
                Utilities.Log.Error("PluginBindingsAndroid: FlurryLog: Failed to make AndroidJavaObject javaEventName");
                return;
            }

            using (AndroidJavaObject map = new AndroidJavaObject("java.util.HashMap"))
            {
                if (map == null)
                {
                    Utilities.Log.Error("PluginBindingsAndroid: FlurryLog: Failed to make AndroidJavaObject map");
                    return;
                }
                // Loop through the dictionary and add the key and value to the map, converting from .net string to
                // java string in the process

                // cache our 'put' method for faster access
                IntPtr putMethod = AndroidJNIHelper.GetMethodID(map.GetRawClass(), "put",
                                                                "(Ljava/lang/Object;Ljava/lang/Object;)Ljava/lang/Object;");
                // One argument array is reused on every iteration; both slots are overwritten
                // before each put.
                object[] paramData = new object[2];

                // A null paramsData throws here. An empty dictionary sends an empty map.
                foreach (var kvp in paramsData)
                {
                    using (AndroidJavaObject key = new AndroidJavaObject("java.lang.String", kvp.Key))
                    {
                        if (map == null)
                        {
                            Utilities.Log.Error("PluginBindingsAndroid: FlurryLog: Failed to make AndroidJavaObject key");
                            return;
                        }
                        using (AndroidJavaObject value = new AndroidJavaObject("java.lang.String", kvp.Value))
                        {
                            if (map == null)
                            {
                                Utilities.Log.Error("PluginBindingsAndroid: FlurryLog: Failed to make AndroidJavaObject value");
                                return;
                            }

                            // insert the (key, value) pair in the HashMap
                            paramData[0] = key;
                            paramData[1] = value;
                            // The return value of put (the previous value for the key) is ignored.
                            // A duplicate key keeps only the last value.
                            AndroidJNI.CallObjectMethod(map.GetRawObject(), putMethod, AndroidJNIHelper.CreateJNIArgArray(paramData));
                        }
                    }
                }

                // The map is passed while still inside its using block; once this returns, the
                // Java references are released.
                galdarixTools.CallStatic("galdarixFlurryLog", javaEventName, map);
            }
        }
    }
    #endregion
} // end class PluginBindingsAndroid
