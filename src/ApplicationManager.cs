/*
 * Bootstraps and coordinates the app as a single scene-level instance exposed through static
 * accessors. Awake sets up utilities and the pause and quit hooks; Start preloads UI and enters
 * StartUp, whose state-change handler runs Init to build services and a ConfigurationManager. That
 * manager is handed InitAnalytics and UpdatedConfiguration as callbacks; the latter waits for old
 * managers to be destroyed, builds new ones, logs install, upgrade and session events, then sets
 * the final state. State changes go through one setter that raises changedApplicationState, and
 * the static pause and quit events relay Unity's callbacks to subscribers.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Net;
using System.Net.Security;

using UnityEngine;

using Utilities;

using UI;
using UI.AppMenu.ArMenu;
using UI.Cards;


public class ApplicationManager : MonoBehaviour
{
	public enum ApplicationState
	{
		None,
		StartUp,
		Ready,
		Menu,
		AR,
		ReInit
	}

	public delegate void ApplicationStateChanged(ApplicationState oldState, ApplicationState currentState);

	public static readonly SessionTracker Session = new SessionTracker(GlobalDataKeys.AnalyticKeys.SESSION_COUNT_KEY);

	public delegate void ChangedApplicationStateRegister(ApplicationStateChanged callback);

	/// <summary>
	/// Each private event starts with an empty handler, so raising it with no subscribers never
	/// hits a null delegate.
	/// </summary>
	private static event Action<bool> doOnApplicationPause = delegate(bool pause) { };

	private static event Action doOnApplicationWillPause = delegate { };

	private static event Action doOnApplicationQuit = delegate { };

	public static event Action DoOnApplicationQuit
	{
		add
		{
			// Removing before adding keeps a handler from being subscribed twice; a handler
			// already present is moved to the end of the invocation order.
			doOnApplicationQuit -= value;
			doOnApplicationQuit += value;
		}
		remove
		{
			doOnApplicationQuit -= value;
		}
	}

	public static event Action<bool> DoOnApplicationPause
	{
		add
		{
			doOnApplicationPause -= value;
			doOnApplicationPause += value;
		}
		remove
		{
			doOnApplicationPause -= value;
		}
	}

	public static event Action DoOnApplicationWillPause
	{
		add
		{
			doOnApplicationWillPause -= value;
			doOnApplicationWillPause += value;
		}
		remove
		{
			doOnApplicationWillPause -= value;
		}
	}

	/// <summary>
	/// Set in Awake and cleared in OnDestroy; the static camera and light getters return null while
	/// it is null.
	/// </summary>
	private static ApplicationManager instance = null;

	[SerializeField]
	private QCARBehaviour arCamera;

	[SerializeField]
	private Camera backgroundCamera;

	[SerializeField]
	private Camera objectCamera;

	[SerializeField]
	private Camera guiCamera;

	[SerializeField]
	private Light defaultLight;

	[SerializeField]
	private string[] preloadUI;

	[SerializeField]
	private bool useLocalConfig;

	private ApplicationState state;

	private ConfigurationManager configurationManager;

	private ErrorSystem errorSystem;

	private List<ConfigurationBase> managers;

	public static ApplicationManager Instance
	{
		get { return instance; }
	}

	public static QCARBehaviour ARCamera
	{
		get
		{
			return instance != null ? instance.arCamera : null;
		}
	}

	public static Camera BackgroundCamera
	{
		get
		{
			return instance != null ? instance.backgroundCamera : null;
		}
	}

	public static Camera ObjectCamera
	{
		get
		{
			return instance != null ? instance.objectCamera : null;
		}
	}

	public static Camera GUICamera
	{
		get
		{
			return instance != null ? instance.guiCamera : null;
		}
	}

	public static Light DefaultLight
	{
		get
		{
			return instance != null ? instance.defaultLight : null;
		}
	}

	public IAnalyticsManager AnalyticsManager { get; private set; }

	public AnalyticsReporter AnalyticsReporter { get; private set; }

	public IOManager IOManager { get; private set; }

	public CardManager CardManager { get; private set; }

	public ApplicationState State
	{
		get { return state; }

		// A value equal to the current state is only logged, and a refused AR switch leaves the
		// state unchanged; in both cases no change event is raised.
		protected set
		{
			if (state != value)
			{
				// Entering AR needs camera permission; without it an alert is shown and the setter
				// returns before the state is touched.
				if (value == ApplicationState.AR && !Utilities.DeviceData.GetCameraVideoPermission(true))
				{
					PluginFactory.CreateAlertView(Localization.Get("noCameraPermissionTitle"), Localization.Get("noCameraPermission"));
					return;
				}

				ApplicationState oldState = state;

				state = value;

				changedApplicationState(oldState, state);
			}
			else
			{
				Log.Error("Application State Already Exists! " + value);
			}
		}
	}

	/// <summary>
	/// Static and null-checked, so it can be called before Init has created the configuration
	/// manager, in which case it only logs.
	/// </summary>
	public static void RefreshServerConfig()
	{
		if (instance != null && instance.configurationManager != null)
			instance.configurationManager.SetConfigurationToServer();
		else
			Log.Error("ApplicationManager: RefreshServerConfig: configurationManager is null.");
	}

	/// <summary>
	/// Public way in for callers, since the State setter is protected; the same checks apply.
	/// </summary>
	public void ChangeState(ApplicationState newState)
	{
		State = newState;
	}

	/// <summary>
	/// configurationManager is only assigned in Init, so this and ApplyConfiguration need StartUp
	/// to have run first.
	/// </summary>
	public void ReloadConfiguration()
	{
		configurationManager.ReloadConfiguration();
	}

	/// <summary>
	/// A null or empty path reloads from the server; otherwise the configuration at the given local
	/// path is applied.
	/// </summary>
	public void ApplyConfiguration(string localConfigurationPath = null)
	{
		if (string.IsNullOrEmpty(localConfigurationPath))
		{
			configurationManager.SetConfigurationToServer();
		}
		else
		{
			configurationManager.ApplyConfiguration(localConfigurationPath);
		}
	}

	/// <summary>
	/// Raised by the State setter; UpdatedConfiguration overwrites it so that only
	/// RespondStateChanged remains.
	/// </summary>
	private event ApplicationStateChanged changedApplicationState;

	/// <summary>
	/// Only saves PlayerPrefs to disk; it does not end the application.
	/// </summary>
	public void Quit()
	{
		PlayerPrefs.Save();
	}

	public void RegisterChangedApplicationState(ApplicationStateChanged callback)
	{
		changedApplicationState += callback;
	}

	public void UnregisterChangedApplicationState(ApplicationStateChanged callback)
	{
		changedApplicationState -= callback;
	}

	private void Awake()
	{
		// Set before anything else in Awake so the static accessors return this object for the
		// rest of startup.
		instance = this;

		DoEarlySystemInitialization();

		// Attach state changing methods to events to cascade state management
		DoOnApplicationQuit                             += Loom.ShutDown;

		// Re-checks connectivity each time the app resumes; the direct call with false runs the
		// same check once at launch.
		DoOnApplicationPause                            += CheckRechabilityOnPause;
		CheckRechabilityOnPause(false);

		TierButtonFlashlight.Init();

		Core core = gameObject.AddComponent<Core>();

		// A call through the event, so presentations reach the will-pause subscribers added after Awake too.
		core.Init(() => doOnApplicationWillPause());
	}

	private void Start()
	{
		// Exceptions no handler caught are logged and reported as a crash by ReportException.
		AppDomain.CurrentDomain.UnhandledException += ReportException;

		// Builds a view from the serialized preloadUI names and shows it without a transition.
		View preview = View.FromElements(preloadUI);

		ViewTransition.Prepare(preview, ViewTransition.Intent.Immediate, "Element Root") // Load the view instantly
						.Play(false);

		// Attach state changing methods to events to cascade state management
		changedApplicationState += RespondStateChanged;

		// RespondStateChanged was subscribed just above, so this runs Init synchronously inside
		// the setter, and certificate initialization has finished before remote trusted
		// certificates are added below.
		State = ApplicationState.StartUp ;

		PluginFactory.CertificateValidator.AddRemoteTrustedCertificates(App.Main.Configuration.CoreIdentity.TRUSTED_CERTS_URL);

		DontDestroyObjects();
	}

	/// <summary>
	/// On pause the will-pause subscribers run before the pause subscribers receive true; on resume
	/// only the pause subscribers run, with false.
	/// </summary>
	private void OnApplicationPause(bool pause)
	{
		if (pause)
			doOnApplicationWillPause();

		doOnApplicationPause(pause);
	}

	private void OnApplicationQuit()
	{
		// Raises the quit handlers, Loom.ShutDown among them, then removes that subscription from
		// the static event.
		doOnApplicationQuit();

		DoOnApplicationQuit -= Loom.ShutDown;
	}

	private void OnDestroy ()
	{
		// Clears the static instance so the getters stop returning this object's cameras and
		// light.
		instance = null;
	}


	// State Management
	private void RespondStateChanged(ApplicationState oldState, ApplicationState currentState)
	{
		Log.Debug("Application Manager: State Changed: To: " + currentState);
		// Only StartUp has a response; every other state is just logged.
		switch (currentState)
		{
			case ApplicationState.StartUp:
			Init();
			break;
		}
	}

	// Prepare utility classes
	private void DoEarlySystemInitialization()
	{
		// Runs at the start of Awake, before the pause and quit hooks and the Core component are
		// set up.
		Core.InitMainThread(); // Initialize utilties main thread classes

		// A count of -1 is only logged; startup carries on.
		if (Session.Count == -1)
			Log.Error("ApplicationManager: DoEarlySystemInitialization: Session Count is invalid.");

		App.Main.Configuration.CoreIdentity.Initialize();

		PluginFactory.InitDecompressor();

		VWSScanner.RegisterForGlobal();
	}

	private void Init()
	{
		// Loads the root and trusted certificates, then makes the validator the process-wide
		// callback for ServicePointManager-based HTTPS requests.
		PluginFactory.CertificateValidator.InitializeCertificates("System Roots.pem", "Trusted.pem");

		ServicePointManager.ServerCertificateValidationCallback = PluginFactory.CertificateValidator.ValidateServerCertificate;

		gameObject.AddComponent<BehaviorController>();

		gameObject.AddComponent<BehaviorTreeController>();

		gameObject.AddComponent<TreeCommunicator>();

		IOManager = gameObject.AddComponent<IOManager>();

		LocalizationConfig.Data.LoadLocalization(false);

		CardManager = gameObject.AddComponent<CardManager>();

		AnalyticsManager = new AnalyticsManager(5);

		Action updatedLocalization = () =>
		{
			LocalizationConfig.Data.LoadLocalization(true);
		};

		// InitAnalytics wraps the AnalyticsManager built just above, the localization action
		// reloads localization with true, and UpdatedConfiguration rebuilds the managers, using
		// IOManager on the first run.
		configurationManager = new ConfigurationManager(InitAnalytics, updatedLocalization, UpdatedConfiguration, useLocalConfig);
	}

	private void InitAnalytics()
	{
		// The reporter writes through AnalyticsManager's enqueue and flush methods; location and
		// IP are passed as lambdas, so each read gets the value current at that moment.
		AnalyticsReporter = new AnalyticsReporter(AnalyticsManager.EnqueueEvent, AnalyticsManager.ForceEventFlush,
										GlobalDataKeys.AnalyticKeys.OUTSIDE_EVENT_COUNT_KEY,
										GlobalDataKeys.AnalyticKeys.SHARE_EVENT_COUNT_KEY,
										GlobalDataKeys.AnalyticKeys.TARGET_ACQUISITION_COUNTER_KEY,
										() => LocationProvider.Coordinates,
										() => Core.ipAddress);

		errorSystem = new ErrorSystem(AnalyticsReporter);

		// Core was added in Awake, so GetComponent finds it here.
		GetComponent<Core>().Init(AnalyticsReporter);
	}

	/// <summary>
	/// Runs once the managers are built, so the event reaches the analytics implementations of the
	/// configuration.
	/// </summary>
	private void LogInstallOrUpgrade()
	{
		string appVersion = PlayerPrefs.GetString(GlobalDataKeys.PlayerPrefKeys.APP_VERSION_KEY, string.Empty);

		// An empty stored version logs an install; a different stored value, say A against current
		// B, logs an upgrade from A to B; an equal value logs nothing. The new version is stored
		// before either log.
		if (ConfigurationManager.CurrentIdentity.AppVersion != appVersion)
		{
			PlayerPrefs.SetString(GlobalDataKeys.PlayerPrefKeys.APP_VERSION_KEY, ConfigurationManager.CurrentIdentity.AppVersion);

			if (appVersion == string.Empty)
			{
				AnalyticsReporter.LogAppInstalled();
			}
			else
			{
				AnalyticsReporter.LogAppUpgraded(appVersion, ConfigurationManager.CurrentIdentity.AppVersion);
			}
		}
	}

	private void UpdatedConfiguration()
	{
		// Ignored while already in ReInit, so a second configuration update does not start a
		// second coroutine.
		if (State != ApplicationState.ReInit)
		{
			ApplicationState lastState = State;

			// During startup the state stays StartUp, so the configured default state is chosen at
			// the end; in any other state ReInit is entered and the earlier state is restored
			// afterwards.
			if (lastState != ApplicationState.StartUp)
				State = ApplicationState.ReInit;

			// Assignment rather than +=, so callbacks added through
			// RegisterChangedApplicationState are dropped here and only RespondStateChanged
			// remains.
			changedApplicationState = RespondStateChanged;

			StartCoroutine(ContinueUpdatedConfiguration(lastState));
		}
	}

	private IEnumerator ContinueUpdatedConfiguration(ApplicationState lastState, string localConfigurationPath = null)
	{
		// On the first pass managers is null and the wait is skipped; later, Unity's overloaded ==
		// makes destroyed managers compare equal to null, so RemoveAll drops them each frame until
		// the list is empty.
		while (managers != null && managers.Count > 0)
		{
			managers.RemoveAll(item => item == null);

			string resultForLog = "Application Manager: Waiting on Managers to Quit: ";
			for (var i = 0; i < managers.Count; i++)
			{
				if (i > 0)
					resultForLog += ", ";

				resultForLog += managers[i].GetType().Name;
			}

			Log.Debug(resultForLog);

			yield return null;
		}

		// New managers are built only after every old one is gone, one per entry of the
		// configuration's manager data.
		managers = configurationManager.GetManagers(this);

		LogInstallOrUpgrade();

		LogInitialSession();

		// A missing key defaults to 1, so a fresh install counts as a first run; the flag is
		// cleared after the initial cache requests, so they are evaluated once.
		bool firstRun = PlayerPrefs.GetInt(GlobalDataKeys.PlayerPrefKeys.FIRST_RUN_KEY, 1) != 0;

		if (firstRun)
		{
			Log.Debug("ApplicationManager::ContinueUpdatedConfiguration First Run");

			IOManager.EvaluateInitialCacheRequests();

			PlayerPrefs.SetInt(GlobalDataKeys.PlayerPrefKeys.FIRST_RUN_KEY, 0);
		}

		// Keeps the screen awake unless the configuration says to use the system sleep setting.
		Screen.sleepTimeout = configurationManager.UserSystemSleepTimeout() ? SleepTimeout.SystemSetting : SleepTimeout.NeverSleep;

		// From StartUp the configuration's default state is entered; otherwise the state saved
		// before ReInit is restored.
		State = lastState == ApplicationState.StartUp ? configurationManager.GetDefaultState() : lastState;
	}

	private void CheckRechabilityOnPause(bool pause)
	{
		// Only resumes and the launch call are checked, and only NotReachable raises the hard
		// error.
		if (!pause && Application.internetReachability == NetworkReachability.NotReachable)
		{
			string message = string.Format("Application Manager: CheckRechabilityOnPause: {0}", Application.internetReachability.ToString());
			ErrorSystem.RaiseHardError(new Exception(message), GlobalDataKeys.ErrorKeys.NO_CONNECTIVITY_ERROR);
		}
	}

	private void DontDestroyObjects()
	{
		// Keeps this object and the named scene objects across scene loads; GameObject.Find
		// returns only active objects, so a missing or inactive one is skipped.
		DontDestroyOnLoad(gameObject);

		string[] objectsToKeep = {"BackgroundCamera",
								  "View Manager",
								  "Directional light"};

		foreach (string name in objectsToKeep)
		{
			GameObject keeper = GameObject.Find(name);

			if (keeper != null)
				DontDestroyOnLoad(keeper);
		}
	}

	private void LogInitialSession()
	{
		// Session start is logged only when the UI is in none of these three states.
		if (UIManager.CurrentState != "Splash" && UIManager.CurrentState != "StandardMenu" && UIManager.CurrentState != "AR")
			AnalyticsReporter.LogSessionStarted();
	}

	private void ReportException(object sender, UnhandledExceptionEventArgs args)
	{
		// Log Unhandled exception
		var e = (Exception)args.ExceptionObject;
		// Logs type, message and stack, then one level of inner exception, before Log.ReportCrash.
		Log.Error(string.Format("Unhandled Exception ({0}): {1}", e.GetType().ToString(), e.Message), e.StackTrace);
		
		if (e.InnerException != null)
			Log.Error(string.Format("(innerException: ({0}): {1})", e.InnerException.GetType().ToString(), e.InnerException.Message), e.InnerException.StackTrace);

		Log.ReportCrash();
	}
}
