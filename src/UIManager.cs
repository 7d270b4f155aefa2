/*
 * Drives the overlay UI by mapping application states to named menu states. For each menu state it
 * sets the background camera's culling mask and then activates the listed elements under the
 * Element Root through a view transition. Most settings are static and outlive a single instance,
 * while the static instance field points at the component set up by Init, which must run before
 * State changes take effect. Application state changes arrive through
 * HandleChangedApplicationState and go through UpdateApplicationView to the State setter. When the
 * transition ends it calls ViewChangeFinished, which raises AppMenuTransitionFinished. A debug
 * menu is drawn in OnGUI when an environment variable or player pref enables it.
 */
using UnityEngine;
using System.Collections.Generic;
using Utilities;
using UI;
using UI.AppMenu;
using UI.AppMenu.StandardMenu;

/// <summary>
/// This manager will handle the changing of the overlay UI for this app.
/// This includes having certain select game objects active and inactive depending on the UI state and specific camera to background settings.
/// </summary>
public class UIManager : ConfigurationBase
{
	public const string MENU_STATE_NONE = "None";
	public const string MENU_STATE_INTRO = "Intro";
	public const string MENU_STATE_STANDARDMENU = "StandardMenu";
	public const string MENU_STATE_CARD = "Card";
	public const string MENU_STATE_SPLASH = "Splash";
	public const string MENU_STATE_AR_MENU_CARD = "ARMenuCard";
	public const string MENU_STATE_FAVORITES = "Favorites";
	public const string MENU_STATE_OFFERS = "Offers";
	public const string MENU_STATE_INTRO2 = "IntroWithoutLocation";
	public const string MENU_STATE_AR = "AR";
	public const string MENU_STATE_TRACKING = "Tracking";
	public const string MENU_STATE_STREAM = "Stream";
	public const string MENU_STATE_REVIEW_PHOTO = "ReviewPhoto";
	public const string MENU_STATE_REVIEW_PRINT = "ReviewPrint";
	public const string MENU_STATE_SHOW_PHOTO = "ShowPhoto";
	public const string MENU_STATE_SHOW_PRINT = "ShowPrint";
	public const string MENU_STATE_CAROUSEL = "CarouselMenu";
	public const string MENU_STATE_CAROUSEL_CARD = "CarouselMenuCard";
	public const string MENU_STATE_WEB_VIEW = "WebView";
	public const string MENU_STATE_OPEN_MENU_BUTTON = "OpenMenuButton";
	public const string MENU_STATE_EMPTY = "Empty";
	public const string MENU_STATE_VISION_4D = "Vision4D";

	public const string MAIN_MENU_KEY = "Menu";
	public const string STREAM_MENU_KEY = "Stream";
	public const string FAVORITES_MENU_KEY = "Favorites";
	public const string OFFERS_MENU_KEY = "Offers";
	public const string BACKGROUND_MENU_KEY = "Panda";
	public const string INTRO_SHOWN_KEY = "showedIntro";
	public const string AR_MENU_KEY = "4D";
	public const string INTRO_MENU_KEY = "Intro 1";
	public const string INTRO_CONTROLLER_MENU_KEY = "Intro Sequence Controller";

	//=============================== Declarations ===================================
	//
	public delegate void ChangeState( ApplicationManager.ApplicationState newState );
	/// <summary>
	/// Maps each menu state name to the names of the elements shown in it; Init supplies it and the
	/// State setter reads it.
	/// </summary>
	private Dictionary<string, List<string>> menuStates;
	private ApplicationManager.ApplicationState currentState;
	/// <summary>
	/// Init sets this field; while it is null, the static helpers do nothing or return empty
	/// results.
	/// </summary>
	private static UIManager instance = null;
	/// <summary>
	/// This is non-null while a root view transition is playing, and ViewChangeFinished clears it.
	/// </summary>
	private static ViewTransition activeUIRootTransition = null;

	/// <summary>
	/// Because the field is static, the splash counts as seen for the rest of the process,
	/// including across manager re-creation.
	/// </summary>
	private static /*persist*/ bool hasShownSplash = false;
    /// <summary>
    /// This is cleared on application quit, so the experience-root helpers stop looking up or
    /// toggling scene objects during shutdown.
    /// </summary>
    private static /*persist*/ bool appRunning = true;
	private static /*persist*/ bool introEnabled = false;
	private static /*persist*/ bool forceIntro = false;
	private static /*persist*/ string introState = UIManager.MENU_STATE_INTRO;
	private static /*persist*/ string splashState = UIManager.MENU_STATE_SPLASH;
	private static /*persist*/ string mainmenuState = UIManager.MENU_STATE_STANDARDMENU;
	private static /*persist*/ string menuState = UIManager.MENU_STATE_NONE;
	/// <summary>
	/// In these menu states the background camera keeps its background layer in the culling mask;
	/// SetCameraFeed reads this set.
	/// </summary>
	private static /*persist*/ readonly HashSet<string> menusWithVuforiaBackgroundCameraFeed = new HashSet<string>()
	{
		MENU_STATE_AR,
		MENU_STATE_AR_MENU_CARD,
		MENU_STATE_REVIEW_PHOTO,
		MENU_STATE_SHOW_PHOTO,
		MENU_STATE_REVIEW_PRINT,
		MENU_STATE_SHOW_PRINT,
		MENU_STATE_EMPTY,
		MENU_STATE_OPEN_MENU_BUTTON
	};

	public delegate void ApplyConfiguration( string localConfigurationPath = null );
	private static event System.Action<string> appMenuTransitionFinished = null;
	public static event System.Action<string> AppMenuTransitionFinished
	{
		add
		{
			// Null handlers are ignored, and removing a handler before adding it keeps it from
			// being subscribed twice.
			if( value != null )
			{
				appMenuTransitionFinished -= value;
				appMenuTransitionFinished += value;
			}
		}
		remove
		{
			appMenuTransitionFinished -= value;
		}
	}
	public static bool splashEnabled { get; private set; }
	public static int introPageFilter { get; private set; }
	public static string privacyPolicy { get; private set; }

	public static bool Transitioning{ get{ return activeUIRootTransition != null; } }

	/// <summary>
	/// Gets the current state the UI is currently set to.
	/// </summary>
	/// <value>The current state.</value>
	public static string CurrentState
	{
		get
		{
			if( instance == null )
			{
				return string.Empty;
			}

			return instance.State;
		}
	}

	//
	//================================================================================

	//=============================== Properties =====================================
	//
	public static GameObject ExperienceRoot{
		get {
            // Returns null once the app is quitting; otherwise the root is found by name on first
            // use and cached.
            if( !appRunning ) { return null; }
            if( experienceRoot == null)
				experienceRoot = GameObject.Find("Experience UI Root"); 
			return experienceRoot;
		}
		set {
			experienceRoot = value;
		}
	}
	public static GameObject ElementRoot {
        get {
            // The root is looked up again when the cached one is missing or inactive;
            // GameObject.Find only returns active objects, so the result can still be null.
            if( elementRoot == null || !elementRoot.activeSelf ) {
                elementRoot = GameObject.Find( "Element Root" );
            }

			return elementRoot;
		}
	}
	static GameObject experienceRoot = null;
	static GameObject elementRoot = null;
	static ChangeState stateChange = null;

    public string State
    {
        get { return menuState; }
        protected set 
		{
			// A change applies only when the current state is non-empty, differs from the new
			// value and the new value is a configured state; otherwise the assignment is silently
			// ignored. An empty value, which GetMenuApplicationState can return, is therefore
			// ignored unless it is a configured key.
			if( !string.IsNullOrEmpty( menuState ) && menuState != value && menuStates.ContainsKey( value ) )
			{
				menuState = value;
				// This compares against the Splash constant, not the configured splashState.
				if( !hasShownSplash && menuState == UIManager.MENU_STATE_SPLASH )
				{
					hasShownSplash = true;
				}
				// The camera mask is set before the view transition starts.
				SetCameraFeed(menuState);
				UpdateView( menuStates[menuState].ToArray() );
			}
		}
	}
	//
	//================================================================================

	//=============================== Functions ======================================
	//
	public void SetApplicationChangeDelegate( ChangeState stateChange )
	{
		// The delegate is stored statically, so ChangeApplicationState works from anywhere and the
		// most recently set delegate is the one used.
		UIManager.stateChange = stateChange;
	}

	/// <summary>
	/// This function will call out for a change in the application state. If a delegate has been setup for this, then it will change the state according to the 
	///		newState parameter.
	/// </summary>
	/// <param name="newState">New state.</param>
	public static void ChangeApplicationState( ApplicationManager.ApplicationState newState )
	{
		// Without a delegate, the request is dropped.
		if( stateChange != null )
		{
			stateChange( newState );
		}
	}

	public void HandleChangedApplicationState( ApplicationManager.ApplicationState oldState, ApplicationManager.ApplicationState currentState )
	{
		this.currentState = currentState;

		UpdateApplicationView( oldState, this.currentState );
	}
		
	public static string[] GetMenuStateElements(string key)
	{
		if( instance != null )
		{
			// An unknown key throws, as the dictionary indexer does.
			return instance.menuStates[key].ToArray();
		}
		return new string[]{};
	}

	public static string GetMenuState()
	{
		return menuState;
	}

	public static void ChangeMenuState(string newState)
	{
		// The setter is skipped when the manager is already in that state, and the setter itself
		// also ignores states that are not configured.
		if( instance != null && newState != instance.State )
		{
			instance.State = newState;
		}
	}

	public static void SetExperienceUIEnabled( bool enable )
	{
		if( !appRunning ) { return; }

		if( ExperienceRoot != null )
		{
			ExperienceRoot.SetActive( enable );
		}
	}

	public static void ClearExperienceUI()
	{
		if( !appRunning ) { return; }

		if( ExperienceRoot != null )
		{
			SetExperienceView( new GameObject[] { } );
		}
	}

	public static void SetExperienceView( GameObject[] objects )
	{
		if( instance != null )
		{
			// Experience objects are shown only in AR and Tracking, and elsewhere the call is
			// ignored.
			if( instance.State != UIManager.MENU_STATE_AR && instance.State != UIManager.MENU_STATE_TRACKING )
			{
				return;
			}

			instance.UpdateExperienceView( objects );
		}
	}

	// This function will set the camera feed according to the current menu state that is active.
	private void SetCameraFeed( string menuState )
	{
		if( ApplicationManager.BackgroundCamera != null )
		{
            if( menuState == MENU_STATE_SPLASH ) {
				// In the splash state the mask becomes exactly the background layer bit; for
				// example, layer 8 gives 1 << 8 = 256.
				ApplicationManager.BackgroundCamera.cullingMask = 1 << LayerMask.NameToLayer( GlobalDataKeys.Layers.BACKGROUND_CAMERA_LAYER ); // enable only splash screen
            }
            else if( !menusWithVuforiaBackgroundCameraFeed.Contains( menuState ) ) {
				// States without a camera feed clear the mask, so the background camera renders no
				// layers.
				ApplicationManager.BackgroundCamera.cullingMask = 0;
			}
			else {
				// States with a camera feed OR the background layer bit into the existing mask and
				// keep any other layers; the & 31 keeps the shift count between 0 and 31.
				ApplicationManager.BackgroundCamera.cullingMask |= 1 << ( LayerMask.NameToLayer( GlobalDataKeys.Layers.BACKGROUND_CAMERA_LAYER ) & 31 );
			}
		}
	}

	private void UpdateApplicationView( ApplicationManager.ApplicationState newState )
	{
		UpdateApplicationView( ApplicationManager.ApplicationState.None, newState );
	}

	private void UpdateApplicationView( ApplicationManager.ApplicationState oldState, ApplicationManager.ApplicationState newState )
	{
		// oldState is not consulted here; only the new state decides the menu state.
		switch( newState )
		{
		case ApplicationManager.ApplicationState.Menu:
			State = GetMenuApplicationState();
			break;

		case ApplicationManager.ApplicationState.ReInit:
			// ReInit tears the manager down through Destroy instead of picking a menu state.
			Destroy();
			break;

		case ApplicationManager.ApplicationState.AR:
			State = UIManager.MENU_STATE_AR;
			break;

		default:
			// Every other application state maps to None, which the setter accepts only if None is
			// a configured state.
			State = MENU_STATE_NONE;
			break;
		}

		// Outside AR and Tracking, the experience root is emptied immediately.
		if( State != UIManager.MENU_STATE_AR && State != UIManager.MENU_STATE_TRACKING )
		{
			UpdateExperienceView( new GameObject[] { } );
		}
	}

	private string GetMenuApplicationState()
	{
		// The intro branch runs only while the menu state is still None.
		if ( State == MENU_STATE_NONE )
		{
			if ( introEnabled )
			{
                // Show the intro after app installation
                // Additionally, the intro may be forced to show even if previously viewed
				if ( PlayerPrefs.GetInt( UIManager.INTRO_SHOWN_KEY ) == 0 || forceIntro )
				{
					return introState;
				}
			}
            else
            {
                // Disregard any intro, enable Location GPS immediately
                LocationProvider.AllowGPS = true;
            }
		}

		// The splash screen should be shown on every session start if needed
        if ( splashEnabled && !hasShownSplash && menuStates.ContainsKey( splashState ) )
        {
			// The flag is set here because splashState may differ from the Splash constant that
			// the State setter checks.
			hasShownSplash = true;

            return splashState;
        }
		// When the standard menu is the main menu but is not due to show, the splash is shown,
		// even if it was already seen, or the app moves straight to AR.
		if( mainmenuState == UIManager.MENU_STATE_STANDARDMENU && MenuBehavior.ShouldShow == false )
		{
			// delay showing the standard menu until we reach the AR state
			if (splashEnabled)
			{
				return splashState;
			}
			else
			{
				ChangeApplicationState( ApplicationManager.ApplicationState.AR );
				// The State setter ignores this empty result, leaving the menu state to the AR
				// change requested just before it.
				return string.Empty;
			}
		}

		return mainmenuState;
	}

	private void UpdateView( string[] elements )
	{
        // A new root transition is not blocked while one is playing. Instead, the pending target
        // and source element names are read by reflection from ViewTransition's private fields and
        // logged, and a soft error is raised before the new transition replaces the tracked one.
        if (activeUIRootTransition != null)
        {
            var field = activeUIRootTransition.GetType().GetField("to_intro", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);
            var value = (List<ViewElement>)field.GetValue(activeUIRootTransition);
            var to_intro_elements = string.Empty;
            foreach (var element in value)
            {
                to_intro_elements += string.Format("\"{0}\";", element.name);
            }
            Debug.LogWarning("UIManager: UpdateView: Already transitioning to views " + to_intro_elements);

            var field2 = activeUIRootTransition.GetType().GetField("to_outro", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);
            var value2 = (List<ViewElement>)field2.GetValue(activeUIRootTransition);
            var to_outro_elements = string.Empty;
            foreach (var element in value2)
            {
                to_outro_elements += string.Format("\"{0}\";", element.name);
            }
            Debug.LogWarning("UIManager: UpdateView: Already transitioning from views " + to_outro_elements);
            
            ErrorSystem.RaiseSoftError(new System.Exception("UIManager: UpdateView: Was told to update the root view when an active root was transitioning."));
        }
		View new_view = null;
		// create new_view	
		new_view = View.FromElements(elements);
		
		// transition to new_view
		activeUIRootTransition = ViewTransition.Prepare( new_view, ViewTransition.Intent.Forward, "Element Root");

		// When the transition finishes, the reference is cleared and listeners are notified.
		activeUIRootTransition.on_finished = ViewChangeFinished;
		
		activeUIRootTransition.Play();
	}

	private void ViewChangeFinished()
	{
		activeUIRootTransition = null;

		if( appMenuTransitionFinished != null )
		{
			// Listeners receive the menu state at finish time, which can differ from the state
			// that started the transition if State changed in the meantime.
			appMenuTransitionFinished( menuState );
		}
	}

	private void UpdateExperienceView( GameObject[] objects )
	{
		View newView = View.FromObjects( objects );

		// This immediate transition is not stored and has no finish callback, so experience
		// changes never make Transitioning true.
		ViewTransition immediateTransition = ViewTransition.Prepare( newView, ViewTransition.Intent.Immediate, "Experience UI Root" );
		immediateTransition.Play();
	}
	//
	//================================================================================
    public void Init( Dictionary<string, List<string>> states, string introState, bool introEnabled, string splashState, bool splashEnabled, string mainmenuState, bool forceIntro, int introPageFilter, string privacyPolicy )
    {
		// Init must run before use, because it publishes the instance for the static helpers and
		// stores the states map that the State setter needs.
		instance = this;
		// Status passes through Init to Active, and OnGUI draws the debug menu only while the
		// status is Active.
		Status = ObjectStatus.Init;
		menuStates = states;
		Status = ObjectStatus.Active;

		UIManager.introState = introState;
		UIManager.introEnabled = introEnabled;
		UIManager.splashState = splashState;
		UIManager.splashEnabled = splashEnabled;
		UIManager.mainmenuState = mainmenuState;
		UIManager.forceIntro = forceIntro;
		UIManager.introPageFilter = introPageFilter;
		UIManager.privacyPolicy = privacyPolicy;
		// DeInit removes this subscription, which happens on application quit or on destroy.
		ApplicationManager.DoOnApplicationQuit += DoOnApplicationQuit;
    }

	private void DeInit()
	{
		ApplicationManager.DoOnApplicationQuit -= DoOnApplicationQuit;
	}

	private void DoOnApplicationQuit()
	{
		// appRunning is set before DeInit, so the experience-root helpers become no-ops for the
		// rest of shutdown.
		appRunning = false;
		DeInit();
	}

	protected override bool DoDestroy()
	{
		DeInit();

		debugMenu.Destroy();

		return true;
	}

	public void SetReloadConfigurationDelegate( System.Action configurationReload )
	{
		debugMenu.SetReloadConfigurationDelegate( configurationReload );
	}

	public void SetApplyConfigurationDelegate( ApplyConfiguration configurationApply )
	{
		debugMenu.SetApplyConfigurationDelegate( configurationApply );
	}

	/// <summary>
	/// The manager owns this menu: the reload and apply setters forward to it, and DoDestroy
	/// destroys it.
	/// </summary>
	private DebugMenu debugMenu = new DebugMenu();

	private void OnGUI()
	{
		bool debugKey = false;

		// The menu is enabled by SHOW_DEBUG_MENU=YES or by the debug player pref being 1, and this
		// is checked on every OnGUI call.
		debugKey = System.Environment.GetEnvironmentVariable( "SHOW_DEBUG_MENU" ) == "YES" || PlayerPrefs.GetInt( GlobalDataKeys.PlayerPrefKeys.DEBUG_KEY ) == 1;

		if( debugKey && this.Status == ObjectStatus.Active )
		{
			debugMenu.DrawGUI();
		}
	}
}
