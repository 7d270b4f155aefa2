/*
 * Provides an immediate-mode debug overlay. When hidden it shows a single Debug button; when
 * shown, DrawGUI draws a header and then the menu selected by menuState. The menus fire test calls
 * into native plugins, downloads, analytics, error reporting, configuration loading and scene
 * loading, and can build sample target and configuration data that is serialized for unit tests.
 * The constructor scales a loaded GUISkin to the screen and asks IOManager for the manifest; its
 * semicolon-separated entries later become the local configuration buttons. The owner must supply
 * the apply and reload delegates before those configuration buttons are used, and calls Destroy to
 * release the native web views the menus created.
 */
using UnityEngine;
using System;
using System.IO;
using System.Collections;
using System.Reflection;
using System.Xml.Serialization;
using System.Text.RegularExpressions;
using System.Collections.Generic;
using Targets;
using Vuforia;

using Object = UnityEngine.Object;
using System.Threading;
using Types;
/// <summary>
/// Display debug menus, contains code to test plugins and functionality, as well as generating sample 
/// data for unit testing and future features.
/// </summary>
/// 
/// <see cref="IOManager">Used to get MANIFEST_FILE_NAME for dynamicly finding local assets.</see>
/// <see cref="ConfigurationManager">Used to apply a new app configuration.</see>
/// <see cref="ErrorSystem"></see>
public class DebugMenu
{
    /// <summary>
    /// Native web view opened by the Display Test Card button. It is created once and reused while
    /// non-null; Destroy releases it and sets it back to null.
    /// </summary>
    INativeWebView cardView;

	#region Constants
	/// <summary>
	/// Resources path of the debug skin. If the skin fails to load, the constructor returns early
	/// and DrawGUI draws nothing, not even the Debug button.
	/// </summary>
	private const string RESOURCE_STRING_GUISKIN = "coreappresources/GUISkins/DebugLog";
	/// <summary>
	/// Font size as a fraction of the longer screen side. For example, a 1920 px long side gives
	/// (int)(0.03 * 1920) = 57.
	/// </summary>
	private const float PERCENT_OF_SCREEN_FOR_TEXT = 0.03f;
	/// <summary>
	/// Padding and spacer size as a fraction of the font size. For example, a font size of 57 gives
	/// (int)(57 * 0.4) = 22.
	/// </summary>
	private const float PERCENT_OF_TEXT_FOR_SPACE = 0.4f;

	/// <summary>
	/// Label of the button drawn in the top-right quarter while the menu is hidden.
	/// </summary>
	private const string GLOBAL_STRING_DEBUG = "Debug";
	/// <summary>
	/// Prefixes of the header lines; the tabs line up the values drawn after them.
	/// </summary>
	private const string GLOBAL_STRING_IDENTITY = "Identity:\t\t";
	private const string GLOBAL_STRING_NOT_SET = "Not set";
	private const string GLOBAL_STRING_VERSION = "Version:\t\t";
	private const string GLOBAL_STRING_CONFIGURATION = "Configuration:\t";
	private const string GLOBAL_STRING_API = "API Level:\t\t";

	/// <summary>
	/// Main menu button labels.
	/// </summary>
	private const string GLOBAL_STRING_CONFIGURATION_MENU = "Display Configuration Menu";
	private const string GLOBAL_STRING_TEST_MENU = "Display Functional Test Menu";
	private const string GLOBAL_STRING_PLUGIN_MENU = "Display Plugin Test Menu";
	private const string GLOBAL_STRING_VIEW_MENU = "Display Native View Test Menu";
	private const string GLOBAL_STRING_DISABLE_BEHAVIORS = "Behaviors: Disable";
	private const string GLOBAL_STRING_ENABLE_BEHAVIORS = "Behaviors: Enable";
	private const string GLOBAL_STRING_HIDE_DEBUG = "Hide Debug Menu";
	private const string GLOBAL_STRING_CLEAR_TRACKABLES = "Clear Trackables";
	private const string GLOBAL_STRING_BACK = "Return to Debug Menu";

	/// <summary>
	/// Labels and sample arguments used by the plugin test menu.
	/// </summary>
	private const string GLOBAL_STRING_PLUGIN_ALERT_VIEW = "Alert View";
	private const string GLOBAL_STRING_PLUGIN_SHOW_ALERT_TAM = "Show Alert With Title And Message";
	private const string GLOBAL_STRING_PLUGIN_SHOW_ALERT_TMB = "Show Alert With Title Message And Buttons";
	private const string GLOBAL_STRING_PLUGIN_TITLE = "some title";
	private const string GLOBAL_STRING_PLUGIN_MESSAGE = "some message";
	private const string GLOBAL_STRING_PLUGIN_BUTTON = "some button";
	private const string GLOBAL_STRING_PLUGIN_BORDER_COLOR = "Border Color";
	private const string GLOBAL_STRING_PLUGIN_GRADIENT_ONE = "Gradient Stop One";
	private const string GLOBAL_STRING_PLUGIN_GRADIENT_TWO = "Gradient Stop Two";
	private const string GLOBAL_STRING_PLUGIN_SHOW_ALERT_F1F = "Show Prompt With One Field";
	private const string GLOBAL_STRING_PLUGIN_SHOW_ALERT_F2F = "Show Prompt With Two Fields";
	private const string GLOBAL_STRING_PLUGIN_FIELD_ONE = "some field 1";
	private const string GLOBAL_STRING_PLUGIN_FIELD_TWO = "some field 2";
	private const string GLOBAL_STRING_PLUGIN_WEB_MAIL = "Web and Mail";

	/// <summary>
	/// Configuration menu button labels; the local entries are suffixed with ": " and a manifest
	/// file name.
	/// </summary>
	private const string GLOBAL_STRING_MENU_VIEW_SERVER_CONFIGURATION = "View Server Configuration";
	private const string GLOBAL_STRING_MENU_USE_SERVER_CONFIGURATION = "Use Server Configuration";
	private const string GLOBAL_STRING_MENU_VIEW_LOCAL_CONFIGURATION = "View Local Configuration";
	private const string GLOBAL_STRING_MENU_USE_LOCAL_CONFIGURATION = "Use Local Configuration";
	private const string GLOBAL_STRING_MENU_RELOAD_CURRENT_CONFIGURATION = "Reload Current Configuration";
	private const string GLOBAL_STRING_MENU_REFRESH_SERVER_CONFIGURATION = "Refresh Server Configuration";
	#endregion

	#region Initialization
	/// <summary>
	/// Menu drawn by DrawGUI on each frame. It starts at MainMenu, the enum's first value, and
	/// changes only through button handlers and ShowDebugText.
	/// </summary>
	private MenuState menuState;
	/// <summary>
	/// State that the text window's Back button restores; ShowDebugText sets it.
	/// </summary>
	private MenuState backAction;
	private GUISkin guiSkin;
	/// <summary>
	/// Scroll offset shared by every scroll view. ShowDebugText resets it to zero; other menu
	/// switches keep the old offset.
	/// </summary>
	private Vector2 position;
	/// <summary>
	/// Called by the Reload Current Configuration button; set through
	/// SetReloadConfigurationDelegate.
	/// </summary>
	private Action configurationReload;
	/// <summary>
	/// Called with a file path, or with null for the server configuration; set through
	/// SetApplyConfigurationDelegate.
	/// </summary>
	private UIManager.ApplyConfiguration configurationApply;
	/// <summary>
	/// False at first, so only the Debug button is drawn until it is pressed.
	/// </summary>
	private bool displayDebug;
	/// <summary>
	/// Font size computed in the constructor from the screen size.
	/// </summary>
	private int scl;
	/// <summary>
	/// Padding and vertical spacer size derived from scl.
	/// </summary>
	private int scl2;

	/// <summary>
	/// Name of the manifest file.
	/// </summary> 
	/// @property
	/// @readonly
	/// @type string
	private readonly string MANIFEST_FILE_NAME = "manifest.json";

	/// <summary>
	/// Manifest entries shown as local configuration buttons. They stay empty until GotManifest
	/// fills them, so no local buttons appear before the manifest arrives or when it fails or is
	/// empty.
	/// </summary>
	private string[] localFiles = new string[0];

	/// <summary>
	/// Initializes a new instance of the <see cref="DebugMenu"/> class.
	/// </summary>
	/// <remarks>
	/// Used to load the <see cref="guiSkin"/> and populate the <see cref="localFiles"/> with the manifest file.
	/// </remarks>
	/// <see cref="MANIFEST_FILE_NAME"/>
	/// <see cref="localFiles"/>
	/// <see cref="IOManager"/>
	public DebugMenu()
	{
		// The as-cast yields null both when the resource is missing and when it is not a GUISkin.
		this.guiSkin = Resources.Load(RESOURCE_STRING_GUISKIN) as GUISkin;
		// Uses the larger of the two dimensions, so the font size is the same in portrait and
		// landscape.
		int longSideScreenSize = Screen.height > Screen.width ? Screen.height : Screen.width;
		// On this early return scl and scl2 stay zero and the manifest is never requested.
		if (this.guiSkin == null)
		{
			return;
		}

		// Example: a 1080x1920 screen gives (int)(0.03 * 1920) = 57 for labels, buttons and text
		// fields.
		this.scl = (int)(PERCENT_OF_SCREEN_FOR_TEXT * longSideScreenSize);
		this.guiSkin.label.fontSize = this.scl;
		this.guiSkin.button.fontSize = this.scl;
        this.guiSkin.textField.fontSize = this.scl;

		// Example: scl 57 gives (int)(22.8) = 22.
		this.scl2 = (int)(this.scl * PERCENT_OF_TEXT_FOR_SPACE);

		// The same padding is applied on all four sides and is shared by buttons, scroll views,
		// boxes and text fields.
		RectOffset rectOffset = new RectOffset(this.scl2, this.scl2, this.scl2, this.scl2);
		this.guiSkin.button.padding = rectOffset;
		this.guiSkin.scrollView.padding = rectOffset;
		this.guiSkin.box.padding = rectOffset;
        this.guiSkin.textField.padding = rectOffset;
		// The read is asynchronous; GotManifest receives the text, url and error.
		IOManager.GetText(Path.Combine(Utilities.DeviceData.StreamingAssetsPath, this.MANIFEST_FILE_NAME), this.GotManifest);
	}//End DebugMenu()

	/// <summary>
	/// Serializer used by GenerateSampleTargetData and GenerateSampleConfig.
	/// </summary>
	private SerializationHandler serializationHandler = new SerializationHandler();

	/// <summary>
	/// Static, so the capture texture is shared across DebugMenu instances and is created lazily by
	/// captureTexture.
	/// </summary>
	private static Texture2D _captureTexture = null;

	/// <summary>
	/// Fills the given texture with a translucent green placeholder color.
	/// </summary>
	/// <param name="toMake">The 2x2 texture to fill.</param>
	private static void makePlaceholdlerTexture(Texture2D toMake)
	{
		// Green with about one third opacity, so the placeholder is visible without hiding the
		// scene.
		Color placeholderColor = new Color(0f, 1f, 0f, 0.33f);
		// The loops set pixels 0..1 on both axes, which covers the 2x2 textures that both callers
		// create.
		for (int x = 0; x < 2; x++)
		{
			for (int y = 0; y < 2; y++)
			{
				toMake.SetPixel(x, y, placeholderColor);
			}
		}
		// Uploads the SetPixel changes; without this call the texture would not show the new
		// colour.
		toMake.Apply();
	}

	/// <summary>
	/// Lazily creates the 2x2 placeholder. Later, loadIntoCaptureTexture loads a captured or test
	/// image into this same texture object.
	/// </summary>
	private Texture2D captureTexture
	{
		get
		{
			if (DebugMenu._captureTexture == null)
			{
				// Uses ARGB32 with no mipmaps, matching the placeholder fill.
				DebugMenu._captureTexture = new Texture2D(2, 2, TextureFormat.ARGB32, false);
				DebugMenu.makePlaceholdlerTexture(DebugMenu._captureTexture);
			}
			return DebugMenu._captureTexture;
		}
	}

	/// <summary>
	/// Destroys all native views created by the debug menu.
	/// </summary>
	public void Destroy()
	{
		// This destroys the views tracked in the kittens list and the test card view.
		foreach (INativeWebView kitten in this.kittens)
		{
			// Releases the native view behind each kitten created in the native view menu.
			kitten.Destroy();
		}
		if (this.cardView != null)
		{
			this.cardView.Destroy();
			// Clearing the field lets Display Test Card create a new view later.
			this.cardView = null;
		}
	}

	/// <summary>
	/// Callback for the manifest read. On error it raises a soft error and keeps the current
	/// localFiles.
	/// </summary>
	private void GotManifest(string data, string url, string error)
	{
		if (string.IsNullOrEmpty(error) == false)
		{
			ErrorSystem.RaiseSoftError(new IOException("Debug Menu: Got Manifest: " + error));
			return;
		}

		if (string.IsNullOrEmpty(data) == false)
		{
			// Splitting on ';' keeps empty entries. For example, "a.json;;b.json" gives three
			// entries with an empty middle one, and each entry becomes a pair of buttons.
			this.localFiles = data.Split(new char[] { ';' });
		}
	}

	/// <summary>
	/// Must be called before Use Server Configuration or any Use Local button is pressed, because
	/// those buttons invoke the delegate directly.
	/// </summary>
	public void SetApplyConfigurationDelegate(UIManager.ApplyConfiguration configurationApply)
	{
		this.configurationApply = configurationApply;
	}

	/// <summary>
	/// Must be called before Reload Current Configuration is pressed, because that button invokes
	/// the delegate directly.
	/// </summary>
	public void SetReloadConfigurationDelegate(Action configurationReload)
	{
		this.configurationReload = configurationReload;
	}
	#endregion

	#region Drawing Functions

	/// <summary>
	/// Draws the GUI.
	/// </summary>
	/// <remarks>
	/// Draws the debug button while hidden, otherwise the header and the menu for the current state.
	/// </remarks>
	public void DrawGUI()
	{

		// Without a skin nothing is drawn at all, so the menu cannot be opened.
		if (this.guiSkin == null)
		{
			return;
		}

		if (this.displayDebug == true)
		{
			// Saves the global skin and restores it after drawing, so other OnGUI code keeps its
			// own skin.
			GUISkin staleSkin = GUI.skin;
			GUI.skin = this.guiSkin;

			float scrollWidth = Screen.width;
			// The video test menu uses half the screen width.
			if (this.menuState == MenuState.VideoTestMenu)
			{
				scrollWidth *= 0.5f;
			}
			// Box width is the scroll width minus the box's left and right margins. For example,
			// 1080 with margins 4 and 4 gives 1072.
			this.guiSkin.box.fixedWidth = scrollWidth - (this.guiSkin.box.margin.left + this.guiSkin.box.margin.right);
			this.guiSkin.scrollView.fixedWidth = scrollWidth - this.guiSkin.scrollView.margin.left;
			// Fixed 35 px scrollbar with a thumb 2 px narrower (33 px).
			this.guiSkin.verticalScrollbar.fixedWidth = 35.0f;
			this.guiSkin.verticalScrollbarThumb.fixedWidth = (this.guiSkin.verticalScrollbar.fixedWidth) - 2.0f;
			// The header is drawn above whichever menu is active.
			this.DrawMenuHeader();

			switch (this.menuState)
			{
				case MenuState.MainMenu:
					this.DrawMainMenu();
					break;

				case MenuState.ConfigurationMenu:
					this.DrawConfigurationMenu();
					break;

				case MenuState.TestMenu:
					this.DrawTestMenu();
					break;

				case MenuState.PluginTestMenu:
					this.DrawPluginTestMenu();
					break;

				case MenuState.VideoTestMenu:
					this.DrawVideoTestMenu();
					break;

				case MenuState.TextWindow:
					this.DrawDebugText();
					break;
				case MenuState.NativeViewMenu:
					this.DrawNativeViewMenu();
					break;
				case MenuState.DebugIdentify:
					this.DrawDebugIdentify();
					break;

				default:
					break;
			}//End switch(this.menuState)
			// Restores the skin saved above.
			GUI.skin = staleSkin;
		}//if(this.displayDebug == true)
		else
		{
			// The hidden branch does not swap GUI.skin, so the button below passes the debug
			// skin's button style explicitly.
			GUILayout.BeginHorizontal();
			float topRightAreaWidth = Screen.width * 0.25f;
			// The spacer pushes the button into the right quarter. For example, a width of 1080
			// gives an 810 px spacer and a 270 px button.
			GUILayout.Space(Screen.width - topRightAreaWidth);
			if (GUILayout.Button(GLOBAL_STRING_DEBUG, this.guiSkin.button, GUILayout.Width(topRightAreaWidth)) == true)
			{
				this.displayDebug = true;
			}
			GUILayout.EndHorizontal();
		}//End else
	}//End DrawGUI()

	/// <summary>
	/// Draws a header, easily viewable from any menu.
	/// </summary>
	/// 
	/// <remarks>
	/// Displays information to the user about the identity of the application,
	/// as well as the current configuration.
	/// </remarks>
	private void DrawMenuHeader()
	{
		GUILayout.BeginVertical(this.guiSkin.box);
		// Falls back to "Not set" when no identity has been assigned yet.
		GUILayout.Label(GLOBAL_STRING_IDENTITY + (ConfigurationManager.CurrentIdentity != null ? ConfigurationManager.CurrentIdentity.AppID.ToString() : GLOBAL_STRING_NOT_SET));
		// appVersion starts as an empty string, so this line shows only the prefix unless the
		// field is given a value.
		GUILayout.Label(GLOBAL_STRING_VERSION + this.appVersion);
		GUILayout.Label(GLOBAL_STRING_CONFIGURATION + ConfigurationManager.CurrentConfiguration);
		// Shows the server API level, or "Not Set" when there is no identity.
		GUILayout.Label(GLOBAL_STRING_API + (ConfigurationManager.CurrentIdentity != null ? ConfigurationManager.CurrentIdentity.ServerAPILevel.ToString() : "Not Set"));
		GUILayout.EndVertical();
	}//End DrawMenuHeader()

	/// <summary>
	/// URL handler registered by Display Test Card. The matched URL argument is not read; the panel
	/// shares fixed text with every share type except PRINT, which &amp; ~PRINT clears.
	/// </summary>
	private void ShowSharePanel(string someURL)
	{
		Utilities.SharePanels.ShowSharePanelForURL(
			"http://www.company.example",
			"I love this company but it needs cats somewhere",
			"placeholderSubject",
			GlobalDataKeys.ShareType.ALL & ~GlobalDataKeys.ShareType.PRINT);
	}

	/// <summary>
	/// URL handler registered alongside cardView. It logs the matched URL and points the card view
	/// at a fixed page, so cardView must exist when a matching URL arrives.
	/// </summary>
	private void OpenCard(string someURL)
	{

		Utilities.Log.Debug("OpenCard got URL : '" + someURL + "'");

		this.cardView.SetURL("http://dimensions.example/lab/dimensions/");
	}

	/// <summary>
	/// Draw a menu for switching between various debug menus, as well as enabling/disabling the
	/// tracking of behaviors and hiding the debug menu.
	/// </summary>
	/// 
	/// <see cref="DebugMenu.MenuState.ConfigurationMenu"/>
	/// <see cref="DebugMenu.MenuState.TestMenu"/>
	/// <see cref="DebugMenu.MenuState.PluginTestMenu"/>
	/// <see cref="BehaviorController.Alive"/>
	private void DrawMainMenu()
	{
		// BeginScrollView returns the updated offset; storing it keeps the scroll position between
		// frames.
		this.position = GUILayout.BeginScrollView(this.position);

		// A button returns true only on the frame it is clicked; changing menuState makes the next
		// frame draw the new menu.
		if (GUILayout.Button(GLOBAL_STRING_CONFIGURATION_MENU) == true)
		{
			this.menuState = MenuState.ConfigurationMenu;
		}
		if (GUILayout.Button(GLOBAL_STRING_TEST_MENU) == true)
		{
			this.menuState = MenuState.TestMenu;
		}
		if (GUILayout.Button(GLOBAL_STRING_PLUGIN_MENU) == true)
		{
			this.menuState = MenuState.PluginTestMenu;
		}
		if (GUILayout.Button(GLOBAL_STRING_VIEW_MENU) == true)
		{
			this.menuState = MenuState.NativeViewMenu;
		}

    if (GUILayout.Button("Display Test Card") == true)
    {
      // While a card view exists, further presses do nothing.
      if (this.cardView == null)
      {
        this.cardView = PluginFactory.CreateNativeWebView();
        Utilities.Log.Debug("Creating Card View....");

        // Sizes and positions are screen fractions: 80% size at a 10% offset leaves a 10% margin
        // on every side.
        this.cardView.SetSize(0.8f, 0.8f);
        this.cardView.SetPosition(0.1f, 0.1f);

        string url = "http://webview-test.example/webview1.html";

        // Registers patterns that match URLs carrying these parameter names after '?' or '&',
        // routing them to ShowSharePanel and OpenCard.
        Utilities.Network.RegisterURLHandler("[?&]galdarix_share_panel", ShowSharePanel);
        Utilities.Network.RegisterURLHandler("[?&]galdarix_open_card", OpenCard);
        
        this.cardView.SetURL(url);

        this.cardView.Show();
      }
    }
    
        
		GUILayout.Space(this.scl2);
		// The button label names the action that flips BehaviorController.Alive from its current
		// value.
		if (BehaviorController.Alive == true)
		{
			if (GUILayout.Button(GLOBAL_STRING_DISABLE_BEHAVIORS) == true)
			{
				BehaviorController.Alive = false;
			}
		}
		else
		{
			if (GUILayout.Button(GLOBAL_STRING_ENABLE_BEHAVIORS) == true)
			{
				BehaviorController.Alive = true;
			}
		}
		GUILayout.Space(this.scl2);
		if (GUILayout.Button(GLOBAL_STRING_HIDE_DEBUG) == true)
		{
			// Hiding keeps menuState, so reopening shows the same menu.
			this.displayDebug = false;
		}
		GUILayout.EndScrollView();
	}
	
	private void DrawTestMenu()
	{
		this.position = GUILayout.BeginScrollView(this.position);

		if (GUILayout.Button(GLOBAL_STRING_CLEAR_TRACKABLES) == true)
		{
			// Stops tracking and clears trackables through the tracker manager, passing true.
			PluginFactory.TrackerManager.StopAndClearTrackables(true);
		}

		GUILayout.Space(this.scl2);

		if (GUILayout.Button("Clear File Cache") == true)
		{
			// After clearing the cache the menu returns to the main state and hides itself.
			IOManager.ClearCache();
			this.menuState = MenuState.MainMenu;
			this.displayDebug = false;
		}

		GUILayout.Space(this.scl2);

        if (GUILayout.Button("Debug Identify") == true)
        {
            // Opens the identify form drawn by DrawDebugIdentify.
            this.menuState = MenuState.DebugIdentify;
        }

		GUILayout.Space(this.scl2);

        if (GUILayout.Button("Upload and Share Screenshot") == true)
        {
        	// Uploads a screenshot; the callback opens a share panel for the returned url with
        	// every share type. mediaUrl and error are not read.
        	IOManager.UploadScreenshot(
        		(url, mediaUrl, error) =>
        		{
					Utilities.SharePanels.ShowSharePanelForURL(
						url,
						"I'm sharing this URL to a screenshot!",
						"placeholderSubject",
            			GlobalDataKeys.ShareType.ALL);
				});
        }

		GUILayout.Space(this.scl2);
		if (GUILayout.Button("Load Scene2") == true)
		{
			// Loads a scene by name; the scene must be in the build settings.
			Application.LoadLevel("_scene2");
		}

		if (GUILayout.Button("Load empty") == true)
		{
			Application.LoadLevel("_empty");
		}

		GUILayout.Space(this.scl2);
		if (GUILayout.Button("Download: Large") == true)
        {
        	// Starts the URL group dl1; Dl1Ready is called when it completes.
        	IOManager.Download(this.dl1, this.Dl1Ready);
        }

		if (GUILayout.Button("Download: Average") == true)
        {
        	IOManager.Download(this.dl2, this.Dl2Ready);
        }

		GUILayout.Space(this.scl2);

		if (GUILayout.Button("Cancel Download: Large") == true)
        {
			// Cancels only the URLs in dl1. The parameterless overload below cancels every
			// download.
			IOManager.CancelDownloads(this.dl1);
        }

		if (GUILayout.Button("Cancel Download: Average") == true)
        {
			IOManager.CancelDownloads(this.dl2);
        }

		if (GUILayout.Button("Cancel Download: ALL") == true)
        {
			IOManager.CancelDownloads();
        }
        
		GUILayout.Space(this.scl2);
        if (GUILayout.Button("Create Analytics Implementation: 1") == true)
        {
        	// Each press builds a new debug implementation and passes it to AddImplementation.
        	this.CreateAnalyticsImplementation1();
        }
        if (GUILayout.Button("Create Analytics Implementation: 2") == true)
        {
        	this.CreateAnalyticsImplementation2();
        }
        if (GUILayout.Button("Fire Analytic: Single") == true)
        {
            // Searches the loaded objects for an ApplicationManager; when none is found it logs an
            // error instead of throwing.
            ApplicationManager instanceReference = GameObject.FindObjectOfType(typeof(ApplicationManager)) as ApplicationManager;
            if (instanceReference != null)
            {
                this.TestAddAnalyticEvent(instanceReference.AnalyticsReporter);
            }
            else
            {
                Utilities.Log.Error("Could not locate the \"ApplicationManager\"");
            }
        }
        if (GUILayout.Button("Fire Analytic: Multiple") == true)
        {
            ApplicationManager instanceReference = GameObject.FindObjectOfType(typeof(ApplicationManager)) as ApplicationManager;
            if (instanceReference != null)
            {
                this.TestAddAllAnalyticEvents(instanceReference.AnalyticsReporter);
            }
            else
            {
                Utilities.Log.Error("Could not locate the \"ApplicationManager\"");
            }
        }

		GUILayout.Space(this.scl2);
        if (GUILayout.Button("Fire Error: Soft") == true)
        {
            // Raises a soft error, then a hard error with the INTERNAL_ERROR key, both carrying
            // the same exception type and message.
            ErrorSystem.RaiseSoftError(new DivideByZeroException("WHAAAAAAAAAARGARBL"));
        }
        if (GUILayout.Button("Fire Error: Hard") == true)
        {
            ErrorSystem.RaiseHardError(new DivideByZeroException("WHAAAAAAAAAARGARBL"), GlobalDataKeys.ErrorKeys.INTERNAL_ERROR);
        }
        
		GUILayout.Space(this.scl2);
        if (GUILayout.Button("Generate Sample: Configuration") == true)
        {
            // The returned XML is discarded here; the output is visible only in the debug log
            // written by the generator.
            this.GenerateSampleConfig();
        }
        if (GUILayout.Button("Generate Sample: Target Data") == true)
        {
            this.GenerateSampleTargetData();
        }

		GUILayout.Space(this.scl2);
		
		if (GUILayout.Button(GLOBAL_STRING_BACK) == true)
		{
			this.menuState = MenuState.MainMenu;
		}
		GUILayout.EndScrollView();
	}
	
	/// <summary>
	/// Returns a sample chapter and experience document as compact JSON. It is written with single
	/// quotes inside a verbatim string so it needs no escaping.
	/// </summary>
	public static string GetAudioJSON()
	{

		string json = @"
			{
			    'chapters': [
			        {
			            'defaultLighting': false,
			            'experienceKeys': [
			                'hva7qblc-n9tj3'
			            ],
			            'transition': {
			                'end': 'None',
			                'start': 'None'
			            }
			        },
			        {
			            'defaultLighting': false,
			            'experienceKeys': [
			                'hva62l8t-1e98iq'
			            ],
			            'transition': {
			                'end': 'None',
			                'start': 'None'
			            }
			        },
			        {
			            'defaultLighting': false,
			            'experienceKeys': [],
			            'transition': {
			                'end': 'None',
			                'start': 'None'
			            }
			        },
			        {
			            'defaultLighting': false,
			            'experienceKeys': [],
			            'transition': {
			                'end': 'None',
			                'start': 'None'
			            }
			        },
			        {
			            'defaultLighting': false,
			            'experienceKeys': [],
			            'transition': {
			                'end': 'None',
			                'start': 'None'
			            }
			        },
			        {
			            'defaultLighting': false,
			            'experienceKeys': [],
			            'transition': {
			                'end': 'None',
			                'start': 'None'
			            }
			        },
			        {
			            'defaultLighting': false,
			            'experienceKeys': [],
			            'transition': {
			                'end': 'None',
			                'start': 'None'
			            }
			        },
			        {
			            'defaultLighting': false,
			            'experienceKeys': [],
			            'transition': {
			                'end': 'None',
			                'start': 'None'
			            }
			        }
			    ],
			    'contentID': 538,
			    'enterpriseID': 1,
			    'experiences': {
			        'hva62l8t-1e98iq': {
			            '#type': 'LaunchButtonExperience',
			            'card': {
			                'cardType': 'general',
			                'description': null,
			                'id': 626,
			                'imageFullUrl': 'https://staging-assets.example/uploads/asset/file/1259/falcorcat.jpg',
			                'imageThumbUrl': 'https://staging-assets.example/uploads/asset/file/1259/thumb_falcorcat.jpg',
			                'imageUrl': 'https://staging-assets.example/uploads/asset/file/1259/show_falcorcat.jpg',
			                'mobileAppId': 1,
			                'offerCode': null,
			                'offerExpiration': null,
			                'offerRedemptionUrl': null,
			                'offerTermsUrl': null,
			                'rank': null,
			                'shareUrl': 'http://test-portal.example/mobile/v1/card/626/html/desktop',
			                'sharing': {
			                    'email': true,
			                    'facebook': true,
			                    'favoritable': true,
			                    'pinterest': true,
			                    'printable': true,
			                    'twitter': true
			                },
			                'status': 'Live',
			                'title': 'falcorcat.jpg',
			                'videoName': null,
			                'videoPreviewThumbUrl': null,
			                'videoPreviewUrl': null,
			                'videoUrl': null,
			                'vimeoUrl': null,
			                'youtubeUrl': null
			            },
			            'id': 'hva62l8t-1e98iq',
			            'imageURL': 'https://staging-assets.example/uploads/asset/file/696/numbers-2.jpg',
			            'name': 'button 1',
			            'redirect': 'chapter://0',
			            'region': {
			                'h': 0.3412969283276451,
			                'w': 0.3333333333333333,
			                'x': 0.32,
			                'y': 0.23208191126279865
			            }
			        },
			        'hva7qblc-n9tj3': {
			            '#type': 'AudioExperience',
			            'audioURL': 'https://staging-assets.example/uploads/asset/file/1596/yougetnothing.mp3',
						'audioLengthInSeconds': 5.0,
			            'card': {
			                'cardType': '4d',
			                'description': null,
			                'id': 627,
			                'imageFullUrl': 'https://staging-assets.example/uploads/asset/file/1259/falcorcat.jpg',
			                'imageThumbUrl': 'https://staging-assets.example/uploads/asset/file/1259/thumb_falcorcat.jpg',
			                'imageUrl': 'https://staging-assets.example/uploads/asset/file/1259/show_falcorcat.jpg',
			                'mobileAppId': 1,
			                'offerCode': null,
			                'offerExpiration': null,
			                'offerRedemptionUrl': null,
			                'offerTermsUrl': null,
			                'rank': null,
			                'shareUrl': 'http://test-portal.example/mobile/v1/card/627/html/desktop',
			                'sharing': {
			                    'email': true,
			                    'facebook': true,
			                    'favoritable': true,
			                    'pinterest': true,
			                    'printable': true,
			                    'twitter': true
			                },
			                'status': 'Draft',
			                'title': 'falcorcat.jpg',
			                'videoName': 'Dragon_Races1.m4v',
			                'videoPreviewThumbUrl': 'http://staging-assets.example/uploads/asset/file/2271/small_0000.png',
			                'videoPreviewUrl': 'http://staging-assets.example/uploads/asset/file/2271/show_0000.png',
			                'videoUrl': 'http://staging-assets.example/uploads/asset/file/2271/Dragon_Races1.processed.m4v',
			                'vimeoUrl': null,
			                'youtubeUrl': null
			            },
			            'endOptions': {
			                'option': 'Redirect',
			                'redirect': 'chapter://1'
			            },
			            'id': 'hva7qblc-n9tj3',
			            'name': 'audio 1',
			            'region': {
			                'h': 0.06825938566552901,
			                'w': 1.0,
			                'x': 0.0,
			                'y': 0.931740614334471
			            },
			            'startOptions': {
			                'option': 'AutoPlay'
			            },
			            'touchOptions': {
			                'option': 'None'
			            }
			        }
			    },
			    'extendedTracking': true,
			    'mobileAppID': 1,
			    'projectID': 95,
			    'recoID': '6578d62cb70f47a28e57e656af70c7eb',
			    'targetID': 395,
			    'tier': 3
			}";
			
		// Turns every single quote into a double quote, making the text valid JSON; any apostrophe
		// inside a value would also be converted.
		json = json.Replace("'", "\"");
        // Removes every whitespace run, including those inside string values. For example, 'button
        // 1' comes out as "button1".
        json = Regex.Replace(json, @"\s+", string.Empty);

        return json;
	}
	
	private void DrawVideoTestMenu()
	{
	}

	/// <summary>
	/// Callback for AsyncGetHeaders. It rebuilds testReceivedHeaders as one "key : value" line per
	/// header; for example, key A with value 1 adds "A : 1\n". It logs the name of the thread it
	/// runs on.
	/// </summary>
	private void TestMenuSetHeaders(CaseInsensitiveOrdinalDictionary<string> headers)
	{
		Utilities.Log.Debug("TestMenuSetHeaders called on thread '" + Thread.CurrentThread.Name + "'");
		if (headers.Count > 0)
		{
			this.testReceivedHeaders = string.Empty;
			foreach (string key in headers.Keys)
			{
				this.testReceivedHeaders += key;
				this.testReceivedHeaders += " : " + headers[key];
				this.testReceivedHeaders += "\n";
			}
		}
		else
		{
			// An empty result is shown as a fixed message rather than the "--" used for an unset
			// value.
			this.testReceivedHeaders = "Empty Dictionary";
		}
	}

	/// <summary>
	/// Holds editable values and cached results for the plugin test menu between frames.
	/// </summary>
	private class PluginsTests
	{
		public static Color HEADER_COLOR = Color.green;
		/// <summary>
		/// Preferred attachment name looked up in the application cache directory.
		/// </summary>
		public static string FILE_TO_SEND = "unity.txt";

        /// <summary>
        /// Prompt colours edited as eight hex digits in the plugin menu and passed to
        /// SetPromptColors.
        /// </summary>
        public uint borderColor = 0xFF0000FF;
        public uint gradientStopOne = 0xFF000000;
        public uint gradientStopTwo = 0xFF0000FF;

        /// <summary>
        /// Null until the matching button is pressed; the label shows "?" while null.
        /// </summary>
        public bool? isEmailAvailable;
        public bool? isSMSAvailable;
        public bool? isPrintAvailable;
	}

	private PluginsTests pluginTest = new PluginsTests();

    private string debugText = string.Empty;

    private string appVersion = string.Empty;
    /// <summary>
    /// Results shown as labels in the plugin menu; an empty value is drawn as "--".
    /// </summary>
    private string testReceivedHeaders = string.Empty;
    private string testExternalIP = string.Empty;
    private string testMemoryInfo = string.Empty;
    private string testUserLanguage = string.Empty;

    /// <summary>
    /// Native web views created by Create Kitten. Items are stored untyped and cast back to
    /// INativeWebView when read.
    /// </summary>
    System.Collections.ArrayList kittens = new System.Collections.ArrayList();

    /// <summary>
    /// Second URL group. The same array instance is passed to both Download and CancelDownloads.
    /// </summary>
    string[] dl2 = new string[]
    {
		"https://dev-assets.example/DownloadTest/ZXing.Net.0.11.0.0.zip",
		"https://dev-assets.example/DownloadTest/Json50r6.zip",
		"https://dev-assets.example/DownloadTest/JakeWharton-ActionBarSherlock-4.4.0-0-g4a79d53.zip",
		"https://dev-assets.example/DownloadTest/SkyDrive.pkg",
		"https://dev-assets.example/DownloadTest/19300001193680131667124420216_950.jpg",
    };

    /// <summary>
    /// First URL group, started and cancelled as a unit in the same way as dl2.
    /// </summary>
    string[] dl1 = new string[]
    {
		"https://dev-assets.example/SigmaTest/SigmaTest.zip-old",
		"https://dev-assets.example/SparkVisualARApp_android.unity3d",
		"https://dev-assets.example/SparkVisualARApp_iOS.unity3d",
		"https://dev-assets.example/SparkVisualVidTarget_iOS.unity3d",
    };

	/// <summary>
	/// Draw a menu for testing plugins.
	/// </summary>
	private void DrawPluginTestMenu()
	{
		// Unlike the main and test menus, this scroll view uses the box style.
		this.position = GUILayout.BeginScrollView(this.position, guiSkin.box);

		GUILayout.Label(GLOBAL_STRING_PLUGIN_ALERT_VIEW);
		if (GUILayout.Button(GLOBAL_STRING_PLUGIN_SHOW_ALERT_TAM) == true)
		{
			Utilities.AlertViews.ShowAlertWithTitleAndMessage(GLOBAL_STRING_PLUGIN_TITLE, GLOBAL_STRING_PLUGIN_MESSAGE);
		}

		if (GUILayout.Button(GLOBAL_STRING_PLUGIN_SHOW_ALERT_TMB) == true)
		{
			// Button titles are passed as a JSON array string, here ["some button"].
			Utilities.AlertViews.ShowAlertWithTitleMessageAndButtons(GLOBAL_STRING_PLUGIN_TITLE, GLOBAL_STRING_PLUGIN_MESSAGE, "[\"" + GLOBAL_STRING_PLUGIN_BUTTON + "\"]");
		}

		GUILayout.BeginHorizontal();
		GUILayout.Label(GLOBAL_STRING_PLUGIN_BORDER_COLOR);
		try
		{
			// The field shows the value as eight uppercase hex digits, and the edited text is
			// parsed back in base 16. Text that is not hex or that overflows 32 bits throws, and
			// the error is raised as a soft error. The field is reformatted from the stored value
			// on the next frame, so a rejected edit disappears.
			this.pluginTest.borderColor = Convert.ToUInt32(GUILayout.TextField(this.pluginTest.borderColor.ToString("X8")),16);
		}
		catch (Exception e)
		{
			ErrorSystem.RaiseSoftError(e);
		}
		
		GUILayout.EndHorizontal();

		GUILayout.BeginHorizontal();
		GUILayout.Label(GLOBAL_STRING_PLUGIN_GRADIENT_ONE);
		
		try
		{
			this.pluginTest.gradientStopOne = Convert.ToUInt32(GUILayout.TextField(this.pluginTest.gradientStopOne.ToString("X8")),16);
		}
		catch (Exception e)
		{
			ErrorSystem.RaiseSoftError(e);
		}
		GUILayout.EndHorizontal();

		GUILayout.BeginHorizontal();
		GUILayout.Label(GLOBAL_STRING_PLUGIN_GRADIENT_TWO);
		try
		{
			this.pluginTest.gradientStopTwo = Convert.ToUInt32(GUILayout.TextField(this.pluginTest.gradientStopTwo.ToString("X8")),16);
		}
		catch (Exception e)
		{
			ErrorSystem.RaiseSoftError(e);
		}
		GUILayout.EndHorizontal();

        if (GUILayout.Button("Set Prompt Colors") == true)
        {
            // Sends the three values currently shown in the fields.
            Utilities.AlertViews.SetPromptColors(this.pluginTest.borderColor, this.pluginTest.gradientStopOne, this.pluginTest.gradientStopTwo);
        }

		if (GUILayout.Button(GLOBAL_STRING_PLUGIN_SHOW_ALERT_F1F) == true)
		{
			Utilities.AlertViews.ShowPromptWithOneField(GLOBAL_STRING_PLUGIN_TITLE,GLOBAL_STRING_PLUGIN_MESSAGE,"some field",true);
		}
		if (GUILayout.Button(GLOBAL_STRING_PLUGIN_SHOW_ALERT_F2F) == true)
		{
			Utilities.AlertViews.ShowPromptWithTwoFields(GLOBAL_STRING_PLUGIN_TITLE,GLOBAL_STRING_PLUGIN_MESSAGE,GLOBAL_STRING_PLUGIN_FIELD_ONE,GLOBAL_STRING_PLUGIN_FIELD_TWO,true);
		}

		GUILayout.Space(this.scl2);
		GUILayout.Label(GLOBAL_STRING_PLUGIN_WEB_MAIL);

        // This row holds the presentation buttons and the email check together.
        GUILayout.BeginHorizontal();
		if (GUILayout.Button("Present Web Page") == true)
		{
            Utilities.Presentations.PresentWebPage("http://icanhas.cheezburger.com/lolcats", "I loves me some cats", GlobalDataKeys.ShareType.ALL, true, "someExperienceId", "someTargetId", "someProjectFolder", "contentId");
		}

		if (GUILayout.Button("Present Youtube") == true)
		{
            Utilities.Presentations.PresentYoutube("gcY_Ojy4GLQ","someExprienceID","someTargetID","someProjectFolder", "contentId");
		}
		if (GUILayout.Button("Present Youtube (URL) ") == true)
		{
			Utilities.Presentations.PresentYoutubeWithURL("http://www.youtube.com/watch?v=gppbrYIcR80","someExprienceID","someTargetID","someProjectFolder", "contentId"); 
		}

		if (GUILayout.Button("Present Vimeo") == true)
		{
            Utilities.Presentations.PresentVimeoWithID("82531615","someExprienceID","someTargetID","someProjectFolder", "contentId"); 
		}
		if (GUILayout.Button("Present Vimeo (URL) ") == true)
		{
            Utilities.Presentations.PresentVimeoWithURL("http://vimeo.com/77634349","someExprienceID", "someTargetID", "someProjectFolder", "contentId");
		}

		if (GUILayout.Button("Is Email Available") == true)
		{
			this.pluginTest.isEmailAvailable = Utilities.MailAndSMS.IsEmailAvailable;
		}
		// Shows "?" until checked, then True or False.
		GUILayout.Label(!this.pluginTest.isEmailAvailable.HasValue ? "?" : this.pluginTest.isEmailAvailable.ToString());
		
		GUILayout.EndHorizontal();
		
		GUILayout.BeginHorizontal();
		
		if (GUILayout.Button("Is SMS Available") == true)
		{
			this.pluginTest.isSMSAvailable = Utilities.MailAndSMS.IsSMSAvailable;
		}

		if (GUILayout.Button("Is Print Available") == true)
		{
			this.pluginTest.isPrintAvailable = Utilities.Printing.PrintingIsAvailable();
		}

		GUILayout.Label(!this.pluginTest.isSMSAvailable.HasValue ? "?" : this.pluginTest.isSMSAvailable.ToString());
		GUILayout.Label(!this.pluginTest.isPrintAvailable.HasValue ? "?" : this.pluginTest.isPrintAvailable.ToString());
		
		GUILayout.EndHorizontal();
		
		// Controls drawn while GUI.enabled is false appear disabled and cannot be pressed, so this
		// block's handler does not run in the current layout.
		GUI.enabled = false;

		if (GUILayout.Button("Show Mail Composer With Attachment") == true)
		{
			DirectoryInfo directoryInfo = new DirectoryInfo(Utilities.DeviceData.ApplicationCachePath);
        	FileInfo[] fileInfo = directoryInfo.GetFiles();
        	foreach (FileInfo fileItem in fileInfo)
        	{
        		Utilities.Log.Debug(fileItem.Name);
        	}

        	string fileToSend = null;

			// Prefers FILE_TO_SEND, falls back to the first cached file, and sends nothing when
			// the cache directory is empty.
			if (Array.Find<FileInfo>(fileInfo, (f) => 
												{ return f.Name == DebugMenu.PluginsTests.FILE_TO_SEND; }) != null)
			{
				fileToSend = DebugMenu.PluginsTests.FILE_TO_SEND;
			}
			else if (fileInfo.Length > 0)
			{
				fileToSend = fileInfo[0].Name;
			}

			if (fileToSend != null)
			{
				Utilities.MailAndSMS.ShowMailComposerWithAttachment(Utilities.DeviceData.ApplicationCachePath + "/" + fileToSend, "text/plain", fileToSend, "to address", "subject", "body", true);
			}
		}
		// Turns controls back on for the buttons that follow.
		GUI.enabled = true;
		
		if (GUILayout.Button("Get Headers (Async)") == true)
		{
            Utilities.Log.Debug("Calling Network.AsyncGetHeaders from '" + Thread.CurrentThread.Name + "'");
			// Asynchronous: the label below updates on a later frame, once TestMenuSetHeaders has
			// stored the result.
			Utilities.Network.AsyncGetHeaders("http://www.google.com", this.TestMenuSetHeaders); 
		}

        GUILayout.Label(string.IsNullOrEmpty(this.testReceivedHeaders) == true ? "--" : this.testReceivedHeaders);

		// The IP and memory buttons are drawn disabled, like the mail composer button.
		GUI.enabled = false;
		if (GUILayout.Button("Public (External) IP") == true)
		{
			Utilities.Core.UpdateIP(false);
			// WaitOne blocks the calling thread until the address-acquired event is signalled,
			// then the address is read.
			Utilities.Core.ipAddress.aquiredEvent.WaitOne();
			this.testExternalIP = Utilities.Core.ipAddress.ip;
		}
		GUILayout.Label(string.IsNullOrEmpty(this.testExternalIP) == true ? "--" : this.testExternalIP);

        if (GUILayout.Button("Memory Info") == true)
        {
            // Waits on the same address event before reading memory values. Physical memory is
            // labelled in MB; used and free memory in KB.
            Utilities.Core.ipAddress.aquiredEvent.WaitOne();
            this.testMemoryInfo = "Physical: " + Utilities.DeviceData.PhysicalMemory + "MB\n" + 
									"Used: " + Utilities.Memory.Used + "KB\n" + 
									"Free: " + Utilities.Memory.Free + "KB";
        }
        GUILayout.Label(string.IsNullOrEmpty(this.testMemoryInfo) == true ? "--" : this.testMemoryInfo);
		GUI.enabled = true;
        
		if (GUILayout.Button("User Langugage") == true)
		{
			this.testUserLanguage = Utilities.DeviceData.UserPreferredLanguage;
		}
		GUILayout.Label(string.IsNullOrEmpty(this.testUserLanguage) == true ? "--" : this.testUserLanguage);
		
		GUILayout.Space(this.scl2);
		
		GUILayout.Label("Share Panel");
		
		if (GUILayout.Button("(Message) Show Share Panel ") == true)
		{
			Utilities.SharePanels.ShowSharePanelForMessage("I have something to say.", "test subject", GlobalDataKeys.ShareType.ALL, null);
		}
		
		if (GUILayout.Button("(URL) Show Share Panel") == true)
		{
			// The null and -1 arguments are passed through to the plugin unchanged.
			Utilities.SharePanels.ShowSharePanelForURL("http://www.plentifulpet.com/product_images/uploaded_images/cute-kittens-20-great-pictures-1.jpg", 
			                                           "awwwww", "test subject", GlobalDataKeys.ShareType.ALL, null, -1, null);
		}

		if (GUILayout.Button("(Image) Share Panel") == true)
		{
			Utilities.SharePanels.ShowSharePanelForImage(Utilities.DeviceData.StreamingAssetsPath + "/test_image.jpg", 
			                                             "I <3 kitties!", "test subject", GlobalDataKeys.ShareType.ALL, null, -1, null);
		}
		
		if (GUILayout.Button("(Screenshot) Share Panel") == true)
		{
            // The screenshot share is a coroutine and needs a MonoBehaviour to run it, so it is
            // started on ApplicationManager.Instance.
            ApplicationManager.Instance.StartCoroutine(Utilities.SharePanels.ShowSharePanelForScreenshot("How many kittens can you find in this image?", "test subject", GlobalDataKeys.ShareType.ALL, null));
		}
		
		GUI.enabled = false;
		if (GUILayout.Button("Show SMS Composer") == true)
		{
			Utilities.MailAndSMS.ShowSMSComposer("body");
		}
		GUI.enabled = true;
		
		GUILayout.Space(this.scl2);
		
		if (GUILayout.Button("Print Image") == true)
		{
			Utilities.Printing.PrintImage(Utilities.DeviceData.StreamingAssetsPath + "/test_image.jpg");
		}
		
		if (GUILayout.Button("Save Image") == true)
		{
            // Started as a coroutine because saveTestImage waits across frames for the read to
            // finish.
            ApplicationManager.Instance.StartCoroutine(this.saveTestImage());
		}
		
		if (GUILayout.Button(GLOBAL_STRING_BACK) == true)
		{
			this.menuState = MenuState.MainMenu;
		}
		
		GUILayout.EndScrollView();
    }

    /// <summary>
    /// Copies the bundled test image into the cache and saves it through the core plugin. The copy
    /// is read with WWW so that streaming assets packaged inside an archive can be read.
    /// </summary>
    IEnumerator saveTestImage()
    {
    	string imageSource = Path.Combine(Application.streamingAssetsPath, "test_image.jpg");
    	if (imageSource.Contains("://") == false)
    	{
    		imageSource = "file://" + imageSource;
    	}
    	WWW copyTheThing = new WWW(imageSource);
		// Yields one frame at a time until the read completes.
		while (copyTheThing.isDone == false)
		{
			yield return null;
		}
		// On a read error it raises a soft error and stops before writing anything.
		if (string.IsNullOrEmpty(copyTheThing.error) == false)
		{
			ErrorSystem.RaiseSoftError(new IOException("Debug Menu: Save Test Image: " + copyTheThing.error));
			yield break;
		}
    	Utilities.Log.Debug("saveTestImage wrote " + copyTheThing.bytes.Length + " bytes");
		// Overwrites any earlier copy, then hands the written path to SaveImage.
		File.WriteAllBytes(Path.Combine(Utilities.DeviceData.ApplicationCachePath, "test_image.jpg"), copyTheThing.bytes);
		Utilities.Core.SaveImage(Path.Combine(Utilities.DeviceData.ApplicationCachePath, "test_image.jpg"));
	}


	public class VideoTest
	{
		/// <summary>
		/// Number of fake targets and the length of every per-target array.
		/// </summary>
		public static readonly int COUNT = 3;

		/// <summary>
		/// UV corners in vertex order: (0,0) for (-w,-h), (0,1) for (-w,+h), (1,1) for (+w,+h) and
		/// (1,0) for (+w,-h).
		/// </summary>
		private static readonly Vector2[] UV = new Vector2[] { Vector2.zero, Vector2.up, Vector2.one, Vector2.right };
		/// <summary>
		/// Two triangles, 0-1-2 and 0-2-3, that share the diagonal 0-2 and cover the quad.
		/// </summary>
		private static readonly int[] TRIANGLES = new int[] { 0, 1, 2, 0, 2, 3 };

		public VideoExperience[] experiences = new VideoExperience[COUNT];
		public Transform[] targets = new Transform[COUNT];
		public IEnumerator[] animations = new IEnumerator[COUNT];
		public bool[] resart = new bool[COUNT];
		/// <summary>
		/// Readonly but assigned in the constructor. It stays zero when the first target has no
		/// mesh filter.
		/// </summary>
		public readonly Vector2 targetSize = Vector2.zero;

		public VideoTest()
		{
			for (int index = 0; index < COUNT; index++)
			{
				this.targets[index] = this.CreateFakeTarget(index);
			}
			
			// Reads the size from the first target, since every target is built with the same
			// dimensions.
			if (COUNT > 0)
			{
				MeshFilter meshFilter = this.targets[0].GetComponent<MeshFilter>();
				if (meshFilter == null)
				{
					Utilities.Log.Error("Failed to caluculate size of targets due to not being able to locate the mesh filter on the targets.");
					return;
				}
				
				Vector3 singleTargetSize = meshFilter.mesh.bounds.size;
				// The mesh lies in its local XZ plane, so x and z give the width and height.
				this.targetSize = new Vector2(singleTargetSize.x, singleTargetSize.z);
			}
		}

		/// <summary>
		/// Creates the fake targets.
		/// </summary>
		/// <param name="index">The index of the fake target being created.</param>
		/// <returns>Transform of the fake target.</returns>
		public Transform CreateFakeTarget(int index)
		{
			// Requires a camera tagged MainCamera.
			Camera camera = Camera.main;
			Transform cameraTransform = camera.transform;

			GameObject go = new GameObject("Fake Video Target # " + index);
			Transform transform = go.transform;

			// Distance in front of the camera. For example, a near plane of 0.3 gives 2.3.
			float targetPlacementScale = camera.nearClipPlane + 2f;
			// Tilting by -90 degrees about x turns the mesh's XZ plane to face the camera.
			transform.rotation = cameraTransform.rotation * Quaternion.Euler(Vector3.right * -90f);
			transform.position = cameraTransform.position + cameraTransform.forward * targetPlacementScale; 

			// Half of the visible frustum height at that distance. For example, a 60 degree field
			// of view at 2.3 gives 2 * 2.3 * 0.577 * 0.5 ≈ 1.33, and an aspect ratio of 1.5 makes
			// the width about 2.0.
			float height = 2f * targetPlacementScale * Mathf.Tan( camera.fieldOfView * 0.5f * Mathf.Deg2Rad ) * 0.5f;
			float width = height * camera.aspect;
			
			// Offsets along world forward, not camera forward. The second step moves index i back
			// by ((i + 0.5) / 3) * 2: 0.33, 1.0 and 1.67 for i = 0, 1, 2.
			transform.position += Vector3.forward * height * 0.5f;
			transform.position -= Vector3.forward * ((index + 0.5f) / VideoTest.COUNT) * 2f;

			MeshFilter meshFilter = go.AddComponent<MeshFilter>();
			MeshRenderer meshRenderer = go.AddComponent<MeshRenderer>();
			Mesh mesh = new Mesh();

			// Each target takes a third of the height. For example, 1.33 becomes about 0.44.
			height /= VideoTest.COUNT;
			float halfHeight = height * 0.5f;
			float halfWidth = width * 0.5f;
			Vector3[] points = 
			{
				new Vector3(-halfWidth, 0.0f, -halfHeight), 
				new Vector3(-halfWidth, 0.0f,  halfHeight),
				new Vector3( halfWidth, 0.0f,  halfHeight),
				new Vector3( halfWidth, 0.0f, -halfHeight), 
			};
			
			mesh.vertices = points;
			mesh.uv = VideoTest.UV;
			mesh.triangles = VideoTest.TRIANGLES;
			
			meshFilter.mesh = mesh;
			
			// Shader.Find looks the shader up by name, so it must be included in the build.
			meshRenderer.material.shader = Shader.Find("Unlit/Transparent Colored");
			// All targets share one static placeholder texture.
			meshRenderer.material.mainTexture = this.texture;
			
			return transform;
		}
		
		/// <summary>
		/// Static, so every VideoTest instance shares this texture.
		/// </summary>
		private static Texture2D _texture = null;
		private Texture2D texture
		{
			get
			{
				if (VideoTest._texture == null)
				{
					VideoTest._texture = new Texture2D(2, 2, TextureFormat.ARGB32, false);
					DebugMenu.makePlaceholdlerTexture(VideoTest._texture);
				}
				return VideoTest._texture;
			}
		}

		/// <summary>
		/// Animates the given target transform.
		/// </summary>
		/// <param name="transform">The transform to animate.</param>
		/// <returns>Enumerator that runs the animation while the transform exists.</returns>
		public IEnumerator Animate(Transform transform)
		{
			Quaternion startRot = transform.rotation;
			float rotTime = 2.5f;
			// Random starting point in [0, 2.5], so targets started together do not move in step.
			float currentTime = UnityEngine.Random.Range(0f, rotTime);
			// Uses realtimeSinceStartup, which is unaffected by timeScale.
			float lastTime = Time.realtimeSinceStartup;

			while (transform != null)
			{
				float delta = Time.realtimeSinceStartup - lastTime;
				currentTime = Mathf.Max(currentTime + delta, rotTime);

				float lerp = currentTime / rotTime;

				// rotate back and forth
				transform.rotation = startRot * Quaternion.Euler(Vector3.forward * 45f * Mathf.Sin(lerp));
				
				lastTime = Time.realtimeSinceStartup;
				// When run as a coroutine this advances once per frame.
				yield return null;
			}
		}
	}

    /// <summary>
    /// Draws the web view tests without a scroll view. Every view created here goes into kittens so
    /// it can be moved, destroyed, captured, or released by Destroy.
    /// </summary>
    void DrawNativeViewMenu()
    {
    	if (GUILayout.Button("Create Kitten") == true)
		{
			// A new Random is created on each click and is seeded from the clock.
			System.Random rnd = new System.Random();

            INativeWebView toKitten = PluginFactory.CreateNativeWebView();
            
            // Each side is 0.3 + Next(400) / 1000, which lies in [0.3, 0.699]. For example, a draw
            // of 150 gives 0.45.
            Vector2 viewSize = new Vector2(0.3f + rnd.Next(400) / 1000.0f, 0.3f + rnd.Next(400) / 1000.0f);
            // x lies in [0, 1 - width), so the view fits horizontally. y is the height plus a draw
            // from [0, 1 - height), so y minus height is never negative. For example, a height of
            // 0.45 and a draw of 100 give y = 0.55.
            Vector2 topCorner = new Vector2(rnd.Next(1000 - (int)(viewSize.x * 1000)) / 1000.0f, viewSize.y + rnd.Next(1000 - (int)(viewSize.y * 1000)) / 1000.0f);
            
            toKitten.SetSize(viewSize.x, viewSize.y);
            toKitten.SetPosition(topCorner.x, topCorner.y);
            
            string page = "file://" + Utilities.DeviceData.StreamingAssetsPath + "/kitten_1.html";
            
            toKitten.SetURL(page);
            toKitten.Show();
            
            // Tracked so Move, Murder, Capture and Destroy can reach the view.
            this.kittens.Add(toKitten);
		}

        if (GUILayout.Button("Move Kittens") == true)
        {
            System.Random rnd = new System.Random();
            foreach (INativeWebView item in this.kittens)
            {
                // Uses the same size and position rules as Create Kitten, drawn afresh for each
                // view.
                Vector2 viewSize = new Vector2(0.3f + rnd.Next(400) / 1000.0f, 0.3f + rnd.Next(400) / 1000.0f);
                Vector2 topCorner = new Vector2(rnd.Next(1000 - (int)(viewSize.x * 1000)) / 1000.0f, viewSize.y + rnd.Next(1000 - (int)(viewSize.y * 1000)) / 1000.0f);
                
                item.SetSize(viewSize.x, viewSize.y, true);
                item.SetPosition(topCorner.x, topCorner.y, true);
            }
        }

    	if (GUILayout.Button("Murder Kitten") == true)
		{
			System.Random rnd = new System.Random();

			if (this.kittens.Count > 0)
            {
                // Picks a random index in [0, Count), destroys that view and removes it from the
                // list.
                int totally = rnd.Next(this.kittens.Count);
                Utilities.Log.Debug("Murdering Kitten #" + totally);

                INativeWebView goingToDie = (INativeWebView)this.kittens[totally];
                goingToDie.Destroy();
            	this.kittens.RemoveAt(totally);

                Utilities.Log.Debug("(" + this.kittens.Count + " kittens remaining)");
            }
		}

		if (GUILayout.Button("Capture Kitten") == true)
        {
			if (this.kittens.Count > 0)
			{
				Utilities.Log.Debug("Capturing Kitten #0");

				INativeWebView toCapture = (INativeWebView)this.kittens[0];
				string imagePath = "file://" + toCapture.Capture();

				Utilities.Log.Debug("Load '" + imagePath + "' into capture texture");

            	WWW imageTest = new WWW(imagePath);

        		// DebugMenu is not a MonoBehaviour, so the loading coroutine runs on
        		// ApplicationManager.Instance.
        		ApplicationManager.Instance.StartCoroutine(this.loadIntoCaptureTexture(imageTest));
			}
			else
			{
				// With no kittens, the bundled test image is loaded instead so the texture path
				// can still be exercised.
				string imagePath = "file://" + Utilities.DeviceData.StreamingAssetsPath + "/test_image.jpg";
				Utilities.Log.Debug("Load '" + imagePath + "' into capture texture");

            	WWW imageTest = new WWW(imagePath);

        		ApplicationManager.Instance.StartCoroutine(this.loadIntoCaptureTexture(imageTest));
			}
        }

    	if (GUILayout.Button(GLOBAL_STRING_BACK) == true)
		{
			this.menuState = MenuState.MainMenu;
		}
        
        // Shows the green placeholder until loadIntoCaptureTexture has filled the texture.
        GUILayout.Label(this.captureTexture);
    }

    /// <summary>
    /// Waits frame by frame for the request, then loads the image into the shared capture texture;
    /// LoadImageIntoTexture resizes it to the image's dimensions.
    /// </summary>
    IEnumerator loadIntoCaptureTexture(WWW source)
    {
        while (source.isDone == false)
        {
            yield return null;
        }
        source.LoadImageIntoTexture(this.captureTexture);
    }

	/// <summary>
	/// Draw a menu for testing the network config options.
	/// </summary>
	/// <remarks>
	/// Displays options for switching between <see cref="ApplicationConfiguration"/> settings.
	/// </remarks>
	private void DrawConfigurationMenu()
	{
		if (GUILayout.Button(GLOBAL_STRING_MENU_VIEW_SERVER_CONFIGURATION) == true)
		{
			// The server configuration text is shown in the text window through GotDisplayText.
			IOManager.GetText(IOManager.GetServerConfigurationPath(), this.GotDisplayText);
		}

		if (GUILayout.Button(GLOBAL_STRING_MENU_USE_SERVER_CONFIGURATION) == true)
		{
			// Passes null instead of a file path, unlike LoadLocalAppConfig.
			this.configurationApply.Invoke(null);
		}

		if (this.localFiles != null)
		{
			// Draws a view button and a use button for each manifest entry.
			for (int index = 0; index < this.localFiles.Length; index++)
			{
				if (GUILayout.Button(GLOBAL_STRING_MENU_VIEW_LOCAL_CONFIGURATION + ": " + this.localFiles[index]) == true)
				{
					this.ViewLocalAppConfig(this.localFiles[index]);
				}
				
				if (GUILayout.Button(GLOBAL_STRING_MENU_USE_LOCAL_CONFIGURATION + ": " + this.localFiles[index]) == true)
				{
					this.LoadLocalAppConfig(this.localFiles[index]);
				}
			}
		}

		GUILayout.Space(this.scl2);
		if (GUILayout.Button(GLOBAL_STRING_MENU_RELOAD_CURRENT_CONFIGURATION) == true)
		{
			this.configurationReload.Invoke();
		}

		GUILayout.Space(this.scl2);
		if (GUILayout.Button(GLOBAL_STRING_MENU_REFRESH_SERVER_CONFIGURATION) == true)
		{
			// Static call that does not go through either delegate.
			ApplicationManager.RefreshServerConfig();
		}

		GUILayout.Space(this.scl2);
		
		if (GUILayout.Button(GLOBAL_STRING_BACK) == true)
		{
			this.menuState = MenuState.MainMenu;
		}
	}
	
	/// <summary>
	/// Switches to a new menu state and displays a scrolling view of text.
	/// </summary>
	/// <param name="debugText">Debug text to be displayed</param>
	/// <param name="backAction">The menu action to go to on hitting back.</param>
	private void ShowDebugText(string debugText, MenuState backAction)
	{
		this.debugText = debugText;
		this.backAction = backAction;
		this.menuState = MenuState.TextWindow;
		this.position = Vector2.zero;
	}

	/// <summary>
	/// Draws the debug text.
	/// </summary>
	/// <remarks>
	/// Draws a scroll view containing the debug text.
	/// Also draws a back button that sets the current menu state to the 
	/// back action passed in <see cref="ShowDebugText"/>
	/// </remarks>
	private void DrawDebugText()
	{
		// The Back button sits outside the scroll view, so it stays visible however long the text
		// is.
		this.position = GUILayout.BeginScrollView(this.position, this.guiSkin.box);
		GUILayout.Label(this.debugText);
		GUILayout.EndScrollView();
		
		if (GUILayout.Button("Back") == true)
		{
			this.menuState = this.backAction;
		}
	}

    // Used for the debug data
    string deviceName = string.Empty;
    /// <summary>
    /// Form fields keep their values between frames and after a submit.
    /// </summary>
    string department = string.Empty;
    string deviceCategory = string.Empty;
    string specialEventName = string.Empty;

    private void DrawDebugIdentify()
    {

        GUILayout.Label("Device Name");

        // The second argument limits the text field to 16 characters.
        this.deviceName = GUILayout.TextField(this.deviceName,16);
        
        GUILayout.Label("Device Department");

        this.department = GUILayout.TextField(this.department, 16);

        GUILayout.Label("Device Category");

        this.deviceCategory = GUILayout.TextField(this.deviceCategory, 16);
        
        GUILayout.Label("Special Event Name");

        this.specialEventName = GUILayout.TextField(this.specialEventName, 16);
        if (GUILayout.Button("Submit") == true)
        {
            // Device name and department are required; category and event name may be empty.
            if (this.deviceName != string.Empty && this.department != string.Empty)
            {
                ApplicationManager.Instance.AnalyticsReporter.LogDebugIdentify(
                                                                this.deviceName, 
                                                                this.department, 
                                                                this.deviceCategory, 
                                                                this.specialEventName);

                // Returns to the main menu only after a successful submit; the alert path stays on
                // the form.
                this.menuState = MenuState.MainMenu;
            }
            else
            {
                PluginFactory.CreateAlertView("Hey!", "Device name and department are required!", null);
            }
        }

        if (GUILayout.Button(GLOBAL_STRING_BACK) == true)
        {
            this.menuState = MenuState.MainMenu;
        }
    }

    /// <summary>
	/// Read and display a local config file.
	/// </summary>
	/// <remarks>
	/// Reads a file as text and displays the file text.
	/// See <see cref="ShowDebugText"/> and <see cref="DrawDebugText"/>
	/// </remarks>
	/// 
	/// <see cref="IOManager"/>
	/// <see cref="ApplicationConfiguration"/>
	private void ViewLocalAppConfig(string chosenFileName)
	{
		// Reads the chosen manifest entry from streaming assets and shows it through
		// GotDisplayText.
		IOManager.GetText(Path.Combine(Utilities.DeviceData.StreamingAssetsPath, chosenFileName), this.GotDisplayText);
	}

	/// <summary>
	/// Callback for configuration text reads. An error raises a soft error and leaves the menu
	/// unchanged. Empty data does nothing. Other data opens the text window, whose Back button
	/// returns to the configuration menu.
	/// </summary>
	private void GotDisplayText(string data, string url, string error)
	{
		if (string.IsNullOrEmpty(error) == false)
		{
			ErrorSystem.RaiseSoftError(new IOException("Debug Menu: Got Display Text: " + error));
			return;
		}

		if (string.IsNullOrEmpty(data) == false)
		{
			this.ShowDebugText(data, MenuState.ConfigurationMenu);
		}
	}

	/// <summary>
	/// Load and apply a local config file.
	/// </summary>
	/// <remarks>
	/// Passes the path of the chosen file to the apply configuration delegate.
	/// </remarks>
	/// <see cref="UIManager.ApplyConfiguration"/>
	/// <see cref="ApplicationConfiguration"/>
	private void LoadLocalAppConfig(string chosenFileName)
	{
		// Builds the full streaming-assets path and hands it to the apply delegate.
		this.configurationApply.Invoke(Path.Combine(Utilities.DeviceData.StreamingAssetsPath, chosenFileName));
	}


	#endregion
	#region Test Code

	/// <summary>
	/// Used as a callback for testing simultaneous downloads.
	/// </summary>
	/// <param name="requestedURLs">The requested URLs.</param>
	/// <param name="error">The error.</param>
	private void Dl1Ready(string[] requestedURLs, string error)
	{
		// When error is null or empty, the log line ends after "Dl1 Finished ".
		Utilities.Log.Debug(string.Format("Dl1 Finished {0}", error));
	}
	private void Dl2Ready(string[] requestedURLs, string error)
	{
		Utilities.Log.Debug(string.Format("Dl2 Finished {0}", error));
	}

	/// <summary>
	/// Generates the sample target data that is used for unit testing.
	/// </summary>
	public string GenerateSampleTargetData()
	{
		// First, fill out some test experience
        VideoExperience videoTest = new VideoExperience("/path/to/video.m4v", new Vector4(1, 2.8f, 13, 100), new VideoExperience.ChromaSettings(Color.red, 10, 0), new VideoExperience.BorderSettings(32, Color.green), new MediaExperience.StartOptions(MediaExperience.StartOptions.Option.Paused, "/path/to/keyframe.png", 10), new MediaExperience.TouchOptions(MediaExperience.TouchOptions.Option.PlayPause, null, false), new MediaExperience.EndOptions(MediaExperience.EndOptions.Option.Menu, MediaExperience.EndOptions.MenuOptions.Exit | MediaExperience.EndOptions.MenuOptions.Redirect, "http://www.google.com/", 5));

        ARExperience arTest = new ARExperience("/path/to/bundle.assetbundle", null, Vector3.one, new Vector3(28, 0, 10), Vector3.one, "chapter://2");
        ARExperience arTest2 = new ARExperience("/path/to/bundle.assetbundle", null, Vector3.one, new Vector3(10, 0, 2), new Vector3(10, 0, 2), "http://www.google.com");


        // Create some test chapters
        Targets.Chapters.Data.ChapterData[] chapterTest = new Targets.Chapters.Data.ChapterData[3];
        // The chapters refer to experiences by key ("bar", "foo", "wat"), and each key is defined
        // in experienceDictionary below.
        chapterTest[0] = new Targets.Chapters.Data.ChapterData(new string[] { "bar" }, TrackingLossAction.Persist, false);
        chapterTest[1] = new Targets.Chapters.Data.ChapterData(new string[] { "foo", "wat" }, true);
        chapterTest[2] = new Targets.Chapters.Data.ChapterData(new string[] { "foo", "bar" }, true);
        

        // Create target test
        Dictionary<string, AExperience> experienceDictionary = new Dictionary<string, AExperience>();
        experienceDictionary["foo"] = videoTest;
        experienceDictionary["bar"] = arTest;
        experienceDictionary["wat"] = arTest2;
        
        // Includes non-public instance fields so the reflection lookups below can find fields that
        // are not public.
        BindingFlags masterFlags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

        // Create a target to hold the test data
        Target targetTest = new Target();

		// Assign test data to target
        targetTest.GetType().GetField("experiences", masterFlags).SetValue(targetTest, experienceDictionary);
        // GetField returns null when no field has that name, so a renamed field would make
        // SetValue throw.
        targetTest.GetType().GetField("chapters", masterFlags).SetValue(targetTest, chapterTest);

		// Serializes the filled target, logs the result and returns it.
		string data = this.serializationHandler.Serialize(targetTest, false);
        Utilities.Log.Debug("Configuration Manager: Generate Target Data:\n" + data);

		return data;
	}

	/// <summary>
	/// Generates the sample configuration that is used for unit testing.
	/// </summary>
	public string GenerateSampleConfig()
	{
        // Create scanner data
        ScannerData[] scannerTest = new ScannerData[4];
        // Four scanner entries: a QR entry, a VWS entry, and two QCAR entries, each with a dat/xml
        // pair and a map from target name to JSON URL.
        scannerTest[0] = new QRData(4);
		scannerTest[1] = new VWSData("VWS_ACCESS_KEY", "VWS_SECRET_KEY" ,0);
		scannerTest[2] = new QCARData(true, "https://dev-assets.example/d3testing/datxml/Random2.dat", "https://dev-assets.example/d3testing/datxml/Random2.xml",
									new Dictionary<string, string>
									{
										{"bulbafett","https://dev-assets.example/d3testing/jsons/bulbafett.json"},
										{"bunnysaurus","https://dev-assets.example/d3testing/jsons/bunnysaurus.json"},
										{"fanart_portal590","https://dev-assets.example/d3testing/jsons/fanart_portal590.json"},
										{"neighborjabba","https://dev-assets.example/d3testing/jsons/neighborjabba.json"},
										{"raptorSmall","https://dev-assets.example/d3testing/jsons/raptorSmall.json"}
									});
		scannerTest[3] = new QCARData(false, "https://dev-assets.example/d3testing/xmldat/Random3.dat", "https://dev-assets.example/d3testing/xmldat/Random3.xml",
									new Dictionary<string, string>
									{
										{"skipit","https://dev-assets.example/d3testing/jsons/skipit.json"},
										{"sockerboppers","https://dev-assets.example/d3testing/jsons/sockerboppers.json"},
										{"surge","https://dev-assets.example/d3testing/jsons/surge.json"},
										{"alfpogs","https://dev-assets.example/d3testing/jsons/alfpogs.json"}
									});

		// Create analytics implementation data
		AnalyticInterface debugInterfaces = AnalyticInterface.ApplicationAnalytics | AnalyticInterface.ExperienceAnalytics | AnalyticInterface.ErrorAnalytics;
		// Both analytics implementations get the same three interface flags.
		AnalyticsDebugImplementationData testDebugImplementation = new AnalyticsDebugImplementationData(debugInterfaces);
		MixpanelImplementationData testMixpanelImplementation = new MixpanelImplementationData(debugInterfaces, "MIXPANEL_TOKEN", IOManager.ProcessAnalyticProperties);
		IAnalyticsImplementationData[] testAnalyticsImplementationData = new IAnalyticsImplementationData[]
		{
			testDebugImplementation, testMixpanelImplementation
		};

        // Create ui data
		Dictionary<string, List<string>> testLayers = new Dictionary<string, List<string>>
		{
			{"Splash", new List<string> {"Splash", "Panda"}},
			{"Intro", new List<string> {"Intro 1", "Intro Sequence Controller", "Panda"}},
			{"StandardMenu", new List<string> {"StandardMenu", "Panda"}},
			{"Favorites", new List<string> {"Favorites", "Panda"}},
			{"Stream", new List<string> {"Stream", "Panda"}},
			{"Offers", new List<string> {"Offers", "Panda"}},
			{"AR", new List<string> {"4D"}}
		};


        // Assign test data to datum object, and datum objects to test configuration
		ManagerDataBase[] testManagerData = new ManagerDataBase[]
		{
			new ARData(scannerTest, new TargetManager()),
			new AnalyticsData(testAnalyticsImplementationData, 5),
			new UI.UISystem.Data.UIData(
                testLayers, "Intro", true, "Splash", true, "CarouselMenu", new UI.UISystem.Data.CardData()
				{
					columnTypes = new UI.Cards.CardColumnType[] {
						UI.Cards.CardColumnType.Discover,
						UI.Cards.CardColumnType.Favorites,
						UI.Cards.CardColumnType.Offers,
						UI.Cards.CardColumnType.Experience
					}
				}),
			new IOData(134217728, 5000, 5000)
		};
        
		// Wraps the manager data in a configuration, which is then serialized and logged like the
		// target data.
		Configuration testConfigurationData = new Configuration(testManagerData);

        // Serialize the configuration and log it
		string data = this.serializationHandler.Serialize(testConfigurationData, false);

		Utilities.Log.Debug("Configuration Manager: Generate Local Config:\n" + data);
 
		return data;
	}

	/// <summary>
	/// Tests the add analytic event by adding a single analytic event.
	/// </summary>
    public void TestAddAnalyticEvent(AnalyticsReporter wrapper)
	{
		Utilities.Log.Debug("Analytics Manager: Adding Event");

		// The implicit conversion works because AnalyticsReporter implements IAnalyticsApp.
		IAnalyticsApp appWrapper = wrapper;
		appWrapper.LogMenuButtonPressed("UnityEngine.GUILayout.Button", "Fire Test Analytic Event");
	}
	/// <summary>
	/// Tests the add analytic event by adding all possible analytic events.
	/// </summary>
    public void TestAddAllAnalyticEvents(AnalyticsReporter wrapper)
	{
		Utilities.Log.Debug("Analytics Manager: Adding All Events");

		IAnalyticsApp appWrapper = wrapper;
		// Fires each application, target, experience and error event once, with "-1" and -1 as the
		// values.
		appWrapper.LogAppInstalled();
		appWrapper.LogAppUpgraded("-1", "-1");
		appWrapper.LogSessionStarted();
		appWrapper.LogSessionEnded();
		appWrapper.LogMenuButtonPressed("UnityEngine.GUILayout.Button", "Fire Test Analytic Events");

		IAnalyticsTarget targetWrapper = wrapper;
		AnalyticsDefaultTargetParameters targetParameters = new AnalyticsDefaultTargetParameters("-1", "-1", "-1", "-1");
		targetWrapper.LogTargetAcquired(targetParameters);
		targetWrapper.LogTargetLost(targetParameters);

		IAnalyticsExperience experienceWrapper = wrapper;
		AnalyticsDefaultExperienceParameters experienceParameters = new AnalyticsDefaultExperienceParameters("-1", "-1", "-1", "-1", "-1", "-1", "-1", "-1");
		experienceWrapper.LogExperienceStarted(experienceParameters, -1);
		experienceWrapper.LogExperienceEnded(experienceParameters, -1, "-1");

		IAnalyticsError errorWrapper = wrapper;
		AnalyticsDefaultErrorParameters errorParameters = new AnalyticsDefaultErrorParameters("-1", "-1");
		errorWrapper.LogError(errorParameters);
	}

	/// <summary>
	/// Tests the add analytic events by adding two analytic implementations.
	/// </summary>
	public void CreateAnalyticsImplementation1()
	{
		Utilities.Log.Debug("Analytics Manager: Creating Analytics Implementation 1");

		// Implementation 1 covers experience and error analytics, while implementation 2 covers
		// application and experience analytics, so the two overlap on experience events.
		AnalyticsDebugImplementation debugImplementation = new AnalyticsDebugImplementation(AnalyticInterface.ExperienceAnalytics | AnalyticInterface.ErrorAnalytics);
		ApplicationManager.Instance.AnalyticsManager.AddImplementation(debugImplementation);
	}

	public void CreateAnalyticsImplementation2()
	{
		Utilities.Log.Debug("Analytics Manager: Creating Analytics Implementation 2");

		AnalyticsDebugImplementation debugImplementation = new AnalyticsDebugImplementation(AnalyticInterface.ApplicationAnalytics | AnalyticInterface.ExperienceAnalytics);
		ApplicationManager.Instance.AnalyticsManager.AddImplementation(debugImplementation);
	}
	#endregion

	/// <summary>
	/// MainMenu is the first member and so the default value, which makes it the starting menu.
	/// TextWindow is entered only through ShowDebugText.
	/// </summary>
	private enum MenuState
	{
		MainMenu,
		ConfigurationMenu,
		VideoTestMenu,
		PluginTestMenu,
		TextWindow,
		TestMenu,
		NativeViewMenu,
		DebugIdentify,
	}
}//End class Debug Menu
