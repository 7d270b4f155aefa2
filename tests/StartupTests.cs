/*
 * Each test starts the app's scene with StartApp, sometimes after setting environment variables
 * first (USE_LOCAL_CONFIG, NETWORK_REACHABILITY, LOCATION_LATLON), and checks the outcome largely
 * through the console text the app writes. The console is redirected into a ConsoleLog for the
 * test's life. Count tallies phrases in it, and Flushed forces analytics flushes until the
 * expected event lines appear. Dispose quits the player first, then restores the console and
 * clears those variables, so the next test starts on defaults.
 */
using System;
using System.IO;
using System.Reflection;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using UnityEngine;
using Utilities;
using Xunit;

// Start-up: from the scene to the app's default state, configuration, lifecycle, native facades, connectivity, location.
public class StartupTests : PlayerTest
{
	// What the app logs (the console the user reads), kept from the test's start.
	readonly ConsoleLog log = new ConsoleLog();
	/// <summary>
	/// Field initializers run before the base constructor, so the original writer is kept before
	/// PlayerTest's Launch; the redirect waits for this constructor's body, so output during Launch
	/// is not captured.
	/// </summary>
	readonly TextWriter console = Console.Out;

	public StartupTests()
	{
		Console.SetOut(log.Writer);
	}

	public override void Dispose()
	{
		// The player quits while the log still stands in for the console, so what the app writes
		// while quitting stays countable until the original writer returns.
		base.Dispose();
		Console.SetOut(console);
		// Setting a variable to null removes it, so tests that changed none are unaffected.
		foreach (string setting in new[] { "USE_LOCAL_CONFIG", "NETWORK_REACHABILITY", "LOCATION_LATLON" }) Environment.SetEnvironmentVariable(setting, null);
	}

	int Count(string text)
	{
		string all = log.ToString();
		int count = 0;
		// Matches are counted without overlap because each search resumes after the end of the
		// last match, so "aa" counts twice in "aaaaa".
		for (int i = all.IndexOf(text, StringComparison.Ordinal); i >= 0; i = all.IndexOf(text, i + text.Length, StringComparison.Ordinal)) count++;
		return count;
	}

	// Events wait on a worker thread for the device's address before they reach the implementations.
	static bool Flushed(ApplicationManager app, Func<bool> condition)
	{
		// The flush is forced before every check, for up to 100 frames (300 passes inside
		// FramesUntil), so queued events reach the log without waiting out the configured flush
		// interval.
		return FramesUntil(() => { app.AnalyticsManager.ForceEventFlush(); return condition(); }, 100);
	}

	[Fact]
	public void StartReachesTheConfiguredDefaultState()
	{
		ApplicationManager app = StartApp();
		Assert.Equal(ApplicationManager.ApplicationState.Menu, app.State);
		Assert.Equal("1.0", ConfigurationManager.CurrentIdentity.AppVersion);
		Assert.EndsWith("appconfig.json", ConfigurationManager.CurrentConfiguration);
		Assert.NotNull(app.GetComponent<Core>());
		Assert.NotNull(app.IOManager);
		Assert.NotNull(app.CardManager);
		Assert.NotNull(app.AnalyticsReporter);
		Assert.NotNull(UnityEngine.Object.FindObjectOfType<UIManager>());
		Assert.NotNull(UnityEngine.Object.FindObjectOfType<ARManager>());
		Assert.Equal("Intro", UIManager.CurrentState);
		Assert.Equal(SleepTimeout.NeverSleep, Screen.sleepTimeout);
		Assert.Equal(0, PlayerPrefs.GetInt("firstRun", 1));
		Assert.Equal("English", Localization.language);
		Assert.Equal("Discover", Localization.Get("discover"));
	}

	[Fact]
	public void CertificatesOfTheShippedRootAreAcceptedStrangersRejected()
	{
		StartApp();
		ICertificateValidation validator = PluginFactory.CertificateValidator;
		// The shipped root certificate is checked as if it were the server's own, with no policy
		// errors reported, and must pass.
		var root = X509Certificate2.CreateFromPem(File.ReadAllText(Path.Combine(Application.streamingAssetsPath, "System Roots.pem")));
		using (RSA key = RSA.Create(2048))
		{
			var request = new CertificateRequest("CN=127.0.0.1", key, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
			X509Certificate2 stranger = request.CreateSelfSigned(DateTimeOffset.Now.AddDays(-1), DateTimeOffset.Now.AddDays(1));
			Assert.True(validator.ValidateServerCertificate(null, root, null, System.Net.Security.SslPolicyErrors.None));
			Assert.False(validator.ValidateServerCertificate(null, stranger, null, System.Net.Security.SslPolicyErrors.RemoteCertificateChainErrors));
		}
	}

	[Fact]
	public void ServerConfigurationLocalFileReloadAndRefreshRebuildTheManagers()
	{
		ContentServer.Ensure();
		// NO makes the app take its configuration from the content server that Ensure started once
		// for the run, as the configuration URL below shows.
		Environment.SetEnvironmentVariable("USE_LOCAL_CONFIG", "NO");
		ApplicationManager app = StartApp();
		Assert.Equal(ApplicationManager.ApplicationState.Menu, app.State);
		Assert.Equal("http://127.0.0.1:8480/configuration/1", ConfigurationManager.CurrentConfiguration);
		// The shipped texts first, then the server's at the identity's LocalizationURL.
		Assert.True(FramesUntil(() => Count("LocalizationConfig: Apply") == 2));
		Assert.Equal(0, Count("Got Server Localization"));

		string local = Path.Combine(DataFolder, "flush6.json");
		// A copy of the shipped configuration with flushInterval changed from 5.0 to 6.0, so the
		// rebuilt analytics manager's interval shows which configuration it read.
		File.WriteAllText(local, File.ReadAllText(Path.Combine(Application.streamingAssetsPath, "appconfig.json")).Replace("\"flushInterval\": 5.0", "\"flushInterval\": 6.0"));
		foreach (Action change in new Action[] { () => app.ApplyConfiguration(local), app.ReloadConfiguration, ApplicationManager.RefreshServerConfig })
		{
			UIManager ui = UnityEngine.Object.FindObjectOfType<UIManager>();
			change();
			// A destroyed UIManager compares equal to null, so this waits for the managers'
			// rebuild; the state alone is already Menu before the change.
			Assert.True(FramesUntil(() => ui == null && app.State == ApplicationManager.ApplicationState.Menu));
			Assert.NotNull(UnityEngine.Object.FindObjectOfType<UIManager>());
			// The expected interval follows the configuration in use after each change: 6.0 only
			// for the local file, 5.0 for any other.
			Assert.Equal(ConfigurationManager.CurrentConfiguration == local ? 6.0 : 5.0, app.AnalyticsManager.flushInterval);
		}
		Assert.Equal("http://127.0.0.1:8480/configuration/1", ConfigurationManager.CurrentConfiguration);
	}

	[Fact]
	public void AnEqualConfigurationKeepsTheManagersAndAMissingOneChangesNothing()
	{
		ApplicationManager app = StartApp();
		UIManager ui = UnityEngine.Object.FindObjectOfType<UIManager>();
		string config = ConfigurationManager.CurrentConfiguration;
		// Two paths that must leave the current configuration as it is, followed by a
		// file-for-file copy of the current one.
		app.ApplyConfiguration(Path.Combine(DataFolder, "appconfig.json"));
		app.ApplyConfiguration(Path.Combine(Application.streamingAssetsPath, "manifest.json"));
		File.Copy(config, Path.Combine(DataFolder, "same.json"));
		app.ApplyConfiguration(Path.Combine(DataFolder, "same.json"));
		Assert.True(FramesUntil(() => ConfigurationManager.CurrentConfiguration.EndsWith("same.json")));
		Frames(10);
		// The captured UIManager still compares non-null, so switching to the equal copy changed
		// the configuration path without rebuilding the managers.
		Assert.True(ui != null);
		Assert.Equal(ApplicationManager.ApplicationState.Menu, app.State);
		Assert.Equal(2, Count("Configuration Manager: Got Configuration"));
	}

	[Fact]
	public void PauseResumeAndQuitReachTheSubscribersAndCountSessions()
	{
		ApplicationManager app = StartApp();
		string events = "";
		ApplicationManager.DoOnApplicationWillPause += () => events += "will-pause ";
		ApplicationManager.DoOnApplicationPause += pause => events += (pause ? "pause " : "resume ");
		ApplicationManager.DoOnApplicationQuit += () => events += "quit";
		int sessions = PlayerPrefs.GetInt(GlobalDataKeys.AnalyticKeys.SESSION_COUNT_KEY);
		Assert.Equal(ApplicationManager.Session.Count, sessions);

		Player.Pause(true);
		Player.Pause(false);
		// A pause followed by a resume counts one new session: a stored count of 3 becomes 4.
		Assert.Equal(sessions + 1, PlayerPrefs.GetInt(GlobalDataKeys.AnalyticKeys.SESSION_COUNT_KEY));
		Player.Quit();
		Assert.Equal("will-pause pause resume quit", events);
		Assert.True(Flushed(app, () => Count("Firing Event: session_ended") == 2));
		// The prefs saved in the data folder's PlayerPrefs.json carry the raised count as
		// sessionCount, e.g. 4 after 3.
		Assert.Contains("\"sessionCount\": " + (sessions + 1), File.ReadAllText(Path.Combine(DataFolder, "PlayerPrefs.json")));
	}

	[Theory]
	[InlineData(null, "app_installed")]
	[InlineData("0.9", "app_upgraded")]
	[InlineData("1.0", null)]
	public void InstallAndUpgradeAreLoggedFromTheStoredVersion(string stored, string logged)
	{
		// The fresh data folder has no stored version unless one is set here; with the app at 1.0,
		// null logs an install, 0.9 an upgrade and 1.0 neither.
		if (stored != null) PlayerPrefs.SetString("appVersion", stored);
		ApplicationManager app = StartApp();
		Assert.True(Flushed(app, () => Count("Firing Event: session_started") == 1));
		Assert.Equal(logged == "app_installed" ? 1 : 0, Count("Firing Event: app_installed"));
		Assert.Equal(logged == "app_upgraded" ? 1 : 0, Count("Firing Event: app_upgraded"));
		if (logged == "app_upgraded") Assert.Contains("oldVersion, \"0.9\"; newVersion, \"1.0\"", log.ToString());
		// Each case leaves the current version stored for the next start.
		Assert.Equal("1.0", PlayerPrefs.GetString("appVersion"));
	}

	[Fact]
	public void NativeFacadesRunThroughTheEditorBindingsAndTheirCallbacksReachCore()
	{
		ApplicationManager app = StartApp();
		int willPause = 0;
		// Subscribed only after the start, so only the calls below add to the count.
		ApplicationManager.DoOnApplicationWillPause += () => willPause++;

		AlertViews.ShowAlertWithTitleAndMessage("Title", "Message");
		AlertViews.ShowPromptWithOneField("Name", "Your name", "name", false);
		MailAndSMS.ShowMailComposer("a@b.example", "Subject", "Body", false);
		MailAndSMS.ShowSMSComposer("Body");
		SharePanels.ShowSharePanelForMessage("Look", "Subject", GlobalDataKeys.ShareType.ALL, null);
		SharePanels.ShowSharePanelForImage("/tmp/photo.png", "Look", "Subject", GlobalDataKeys.ShareType.ALL, null, -1, "http://127.0.0.1:8480/photo.png");
		Presentations.PresentWebPage("http://127.0.0.1:8480/ping.txt");
		Presentations.PresentYoutubeWithURL("https://youtu.be/abc123", "", "", "", "");
		Presentations.PresentVimeoWithURL("https://vimeo.com/channels/staff/76979871", "", "", "", "");
		Core.SaveImage("/tmp/photo.png");
		// The log is read only once both video events have been flushed, since events reach the
		// log from a worker thread.
		Assert.True(Flushed(app, () => Count("Firing Event: video_played") == 2));

		string text = log.ToString();
		// An alert in the editor bindings opens a local SimulatedAlert.html page whose message
		// query joins title and message with encoded spaces.
		Assert.Contains("Application.OpenURL: file://" + Application.dataPath + "/__Tools/Editor/SimulatedAlert.html?message=Title%20Message", text);
		// The prompt and both composers report cancellation back through the plugin callback.
		Assert.Contains("Plugins Callback: Alert Prompt Cancelled", text);
		Assert.Contains("Plugins Callback: Mail Composer Finished: Cancelled", text);
		Assert.Contains("Plugins Callback: SMS Composer Finished: Cancelled", text);
		Assert.Contains("SimulatedAlert.html?message=Share%20Look%20Subject%20Subject%20imagePath%20/tmp/photo.png", text);
		// The message share ended with the service the panel reported; the image share, with none, was dropped.
		Assert.Equal(1, Count("Firing Event: share;"));
		Assert.Contains("Plugins Callback: Web View Closed: -1", text);
		Assert.Contains("Application.OpenURL: http://www.youtube.com/watch?v=abc123", text);
		Assert.Contains("Application.OpenURL: http://vimeo.com/76979871", text);
		Assert.Equal(1, Count("Firing Event: url_visited"));
		Assert.Equal(2, Count("Firing Event: video_played"));
		// Each presentation announces the pause to the subscribers of the moment (YouTube and Vimeo by URL twice).
		Assert.Equal(5, willPause);
		Assert.Contains("SaveImage not implemented in Editor", text);
	}

	[Fact]
	public void ConnectivityChangesReachTheResponders()
	{
		ApplicationManager app = StartApp();
		Assert.True(IOManager.IsConnected());

		// Polled every checkConnectivityInterval (1000 ms in the configuration): the download manager cancels its downloads.
		Environment.SetEnvironmentVariable("NETWORK_REACHABILITY", "NotReachable");
		// IsConnected follows the variable at once, while the cancelling waits for the next
		// connectivity poll.
		Assert.False(IOManager.IsConnected());
		Assert.True(FramesUntil(() => Count("Download Manager: Cancelling All Downloads") == 1, 60));

		// Back online nothing is cancelled; a resume while offline raises the connectivity error.
		Environment.SetEnvironmentVariable("NETWORK_REACHABILITY", "ReachableViaCarrierDataNetwork");
		// Sixty frames at 1/30 s are two seconds, two poll intervals, and still only one
		// cancellation may be logged.
		Frames(60);
		Assert.True(IOManager.IsConnected());
		Assert.Equal(1, Count("Download Manager: Cancelling All Downloads"));
		Environment.SetEnvironmentVariable("NETWORK_REACHABILITY", "NotReachable");
		// The resume comes with the variable back at NotReachable and with no frame in between, so
		// the hard error is raised by the resume itself.
		Player.Pause(false);
		Assert.Equal(1, Count("Hard Error: noConnectivityError"));
	}

	[Fact]
	public void LocationFollowsTheUsersChoiceTheDeviceAndTheSpoofedCoordinates()
	{
		Environment.SetEnvironmentVariable("LOCATION_LATLON", "47.5,-122.25");
		// The provider is reset before the start, so the provider the app starts with sees the
		// LOCATION_LATLON set just above.
		LocationProvider.ResetLocationProvider();
		StartApp();
		LocationProvider.AllowGPS = true;
		LocationProvider.AllowGPS = false;
		// Allowing and then refusing leaves the refusal stored as 0 and no coordinates acquired.
		Assert.Equal(0, PlayerPrefs.GetInt("ARClientallowGPS", -1));
		Assert.False(LocationProvider.Coordinates.acquired);

		LocationProvider.AllowGPS = true;
		Assert.Equal(1, PlayerPrefs.GetInt("ARClientallowGPS", -1));
		Assert.True(FramesUntil(() => LocationProvider.Coordinates.acquired));
		// The acquired coordinates are the LOCATION_LATLON pair, latitude first.
		Assert.Equal(new Vector2(47.5f, -122.25f), LocationProvider.Coordinates.coordinates);

		SpoofGPSReactor spoof = new GameObject("Spoof").AddComponent<SpoofGPSReactor>();
		spoof.lat = 1.5f;
		spoof.lng = 2.5f;
		// Fire applies the reactor's lat and lng as spoofed coordinates, which replace the
		// device's within the two frames that follow.
		spoof.Fire();
		Frames(2);
		Assert.Equal(new Vector2(1.5f, 2.5f), LocationProvider.Coordinates.coordinates);
		spoof.clear = true;
		// With clear set, the same Fire drops the spoof at once, before any frame runs.
		spoof.Fire();
		Assert.Null(LocationProvider.spoofedCoords);
	}
}
