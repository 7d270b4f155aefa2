/*
 * Analytics tests start the app through the PlayerTest helpers and raise events from Core, the
 * reporters, UI clicks, pause and quit. They then read the results back from the file writer's
 * analytics.json in the cache folder and from Console output captured in a buffer. The constructor
 * redirects Console before the app starts, and Dispose restores it and clears the location
 * variable so later tests begin without a fix. Tests that swap a static of Utilities.Analytics
 * restore it in a finally block.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Utilities;
using Xunit;

// Analytics: events from the app's producers through the manager to the implementations of the local configuration
// (debug log, file writer, Flurry, Mixpanel), the IP from the check page the server stand-in answers as proxy.
public class AnalyticsTests : PlayerTest
{
	/// <summary>
	/// Buffer behind the redirected Console, read only through Log(), DebugLines and the assertions
	/// built on them.
	/// </summary>
	readonly StringWriter log = new StringWriter();
	readonly TextWriter logWriter;
	readonly TextWriter console = Console.Out;

	public AnalyticsTests()
	{
		// The synchronized wrapper locks on itself for every write, so Log() locks the same object
		// to read the buffer between writes made from other threads.
		logWriter = TextWriter.Synchronized(log);
		Console.SetOut(logWriter);
		ContentServer.Ensure();
	}

	public override void Dispose()
	{
		base.Dispose();
		// Put back the writer saved at construction, so Console output from later tests is not
		// captured here.
		Console.SetOut(console);
		Environment.SetEnvironmentVariable("LOCATION_LATLON", null);
	}

	[Fact]
	public void AppEventsReachTheImplementationsWithDefaultParametersIpAndLocation()
	{
		// Set before the provider is reset so that its fix comes out as latitude 52.5, which the
		// loop below expects as the string "52.5".
		Environment.SetEnvironmentVariable("LOCATION_LATLON", "52.5,13.4");
		LocationProvider.ResetLocationProvider();
		ApplicationManager app = StartApp();
		OnlyForcedFlushes(app);
		LocationProvider.AllowGPS = true;
		Assert.True(FramesUntil(() => LocationProvider.Coordinates.acquired));

		Core.UrlVisitedEvent("http://example.test/", "", "", "", "");
		Core.VideoPlayedEvent("http://example.test/v.mp4", "e1", "t1", "p1", "c1", true, 12, "vimeo");
		Core.AudioPlayedEvent("http://example.test/a.mp3", "e1", "t1", "p1", "c1", false, 5);
		// The id handed back here is what ends the share on the next line, and "mail" becomes the
		// share event's share_service.
		Core.StartTrackingShareEvent(ShareCardType.app, null, out int shareId, 7);
		Core.LogShareEventEnded(shareId, "mail");
		// The element is instantiated as "Play(Clone)", and that clone name reaches the event as
		// button_name.
		ViewElement element = ViewElement.Load(new GameObject("Play", typeof(UIButton)), "Element Root");
		element.gameObject.SetActive(true);
		Assert.True(UICamera.Click("Play(Clone)"));
		// Pausing ends the session, so session_ended is written as well.
		Player.Pause(true);

		string[] names = { "app_installed", "session_started", "url_visited", "video_played", "audio_played", "share", "menu_button_pressed", "session_ended" };
		// Waits until every name has been written at least once; Single() below then also demands
		// no more than one of each.
		Assert.True(FramesUntil(() => names.All(name => Written(name).Any())));
		foreach (string name in names)
		{
			JToken properties = Written(name).Single()["properties"];
			Assert.Equal(1, (int)properties["galdarix_app_id"]);
			Assert.NotNull((string)properties["session_id"]);
			Assert.Equal("127.0.0.1", (string)properties["ip_address"]);
			// The location is there from its first fix on.
			if (name != "app_installed" && name != "session_started") Assert.Equal("52.5", (string)properties["latitude"]);
		}
		Assert.Equal("Play(Clone)", (string)Written("menu_button_pressed").Single()["properties"]["button_name"]);
		Assert.Equal("mail", (string)Written("share").Single()["properties"]["share_service"]);

		Player.Pause(false);
		Player.Quit();
		// Resuming starts a second session and quitting ends it, so each of the two session events
		// is expected twice.
		Assert.True(FramesUntil(() => Written("session_started").Count() == 2 && Written("session_ended").Count() == 2));
	}

	[Fact]
	public void AnOlderStoredVersionIsLoggedAsUpgradeNotInstall()
	{
		// A stored version below the app's "1.0" is what selects app_upgraded instead of
		// app_installed.
		PlayerPrefs.SetString("appVersion", "0.9");
		StartApp();
		Player.Quit();
		Assert.True(FramesUntil(() => Written("session_ended").Any()));
		JToken upgrade = Written("app_upgraded").Single()["properties"];
		Assert.Equal("0.9", (string)upgrade["oldVersion"]);
		Assert.Equal("1.0", (string)upgrade["newVersion"]);
		Assert.Empty(Written("app_installed"));
	}

	[Fact]
	public void DebugLogsEachEventAndTheWriterFileIsReplayedOnceOnTheNextStart()
	{
		StartApp();
		Player.Quit();
		Assert.True(FramesUntil(() => Written("session_ended").Any()));
		List<JToken> firstRun = Written(null).ToList();
		Assert.Equal(new[] { "app_installed", "session_started", "session_ended" }, firstRun.Select(e => (string)e["event"]));
		Assert.All(firstRun, e => Assert.Equal(1, DebugLines(e)));

		// Re-initialising with the same DataFolder keeps the writer's file, so the second start
		// replays the first run's events through the debug implementation. That brings each
		// event's debug line from one to two.
		Player.Init(AppContext.BaseDirectory, DataFolder);
		StartApp().AnalyticsManager.ForceEventFlush();
		Assert.All(firstRun, e => Assert.Equal(2, DebugLines(e)));
	}

	[Fact]
	public void FlurryHandsOnlyItsAcceptableKeysOfAtMostTenParametersToTheNativeBindings()
	{
		ApplicationManager app = StartApp();
		// Only Flurry is configured here. menu_button_pressed lists one key the event lacks,
		// url_visited lists 11 keys, and the favorite event has no entry at all.
		app.ApplyConfiguration(ConfigurationWith(@"{""#type"": ""AnalyticsData"", ""flushInterval"": 0, ""implementationsData"": [
			{""#type"": ""FlurryImplementationData"", ""interfaces"": ""ApplicationAnalytics"", ""acceptableKeys"": {
				""menu_button_pressed"": [""button_name"", ""ip_address"", ""not_in_the_event""],
				""url_visited"": [""url"", ""type"", ""experience_id"", ""target_id"", ""content_id"", ""project_id"", ""session_id"", ""distinct_id"", ""device_type"", ""environment"", ""ip_address""]}}]}"));
		Assert.True(FramesUntil(() => app.AnalyticsManager.flushInterval == 0 && app.State == ApplicationManager.ApplicationState.Menu));

		// Private static field read by reflection, replaced by the recorder, and put back in the
		// finally block.
		FieldInfo pluginsField = typeof(Utilities.Analytics).GetField("plugins", BindingFlags.NonPublic | BindingFlags.Static);
		var plugins = (IAnalytics)pluginsField.GetValue(null);
		// The proxy routes every IAnalytics call through FlurryBindingsRecorder.Invoke, which
		// records it and then forwards it to the real plugins.
		IAnalytics recorder = DispatchProxy.Create<IAnalytics, FlurryBindingsRecorder>();
		((FlurryBindingsRecorder)(object)recorder).Inner = plugins;
		pluginsField.SetValue(null, recorder);
		try
		{
			app.AnalyticsReporter.LogUrlVisited("http://example.test/", "", "", "1", "", "");
			app.AnalyticsReporter.LogFavorite("7", "http://example.test/card", "", "", "", "");
			app.AnalyticsReporter.LogMenuButtonPressed("Button", "Play");
			List<KeyValuePair<string, Dictionary<string, string>>> logged = ((FlurryBindingsRecorder)(object)recorder).Logged;
			// Forces a flush on each frame and reads the list under the same lock that Invoke
			// takes when it adds to it.
			Assert.True(FramesUntil(() => { app.AnalyticsManager.ForceEventFlush(); lock (logged) return logged.Count > 0; }));

			Assert.Equal("menu_button_pressed", logged.Single().Key);
			// Only the keys that are both acceptable and present survive, so not_in_the_event is
			// dropped. The favorite, having no key list, never reaches the bindings.
			Assert.Equal(new Dictionary<string, string> { { "button_name", "Play" }, { "ip_address", "127.0.0.1" } }, logged.Single().Value);
			// Eleven acceptable keys exceed the limit of ten, so url_visited is refused with a log
			// line instead of being sent.
			Assert.Contains("Cannot send the event url_visited with the 11 parameters", Log());
		}
		finally
		{
			pluginsField.SetValue(null, plugins);
		}
	}

	[Fact]
	public void MixpanelAddsItsTokenAndSendsTheEventsInBatchesOfFifty()
	{
		ApplicationManager app = StartApp();
		var payloads = new List<string>();
		// Wraps the normal serializer so each payload Mixpanel sends is also kept for inspection.
		SerializationDelegate recordingSerializer = data =>
		{
			string json = IOManager.ProcessAnalyticProperties(data);
			lock (payloads) payloads.Add(json);
			return json;
		};
		new AnalyticsData(new IAnalyticsImplementationData[] { new MixpanelImplementationData(AnalyticInterface.ApplicationAnalytics, "TEST_TOKEN", recordingSerializer) }, 0).Create(app);

		// 51 button events plus session_ended make 52 events, which at fifty per batch gives one
		// payload of 50 and one of 2.
		for (int i = 0; i < 51; i++) app.AnalyticsReporter.LogMenuButtonPressed("Button", "B" + i);
		// Ending the session forces the flush, after the events before it are in.
		app.AnalyticsReporter.LogSessionEnded();
		Assert.True(FramesUntil(() => { lock (payloads) return payloads.Count == 2; }));

		// Sorted by size so that the full batch comes first, whatever order the payloads arrived
		// in.
		List<JArray> batches = payloads.Select(p => (JArray)Parse(p)).OrderByDescending(b => b.Count).ToList();
		Assert.Equal(50, batches[0].Count);
		List<JToken> sent = batches.SelectMany(b => b).ToList();
		Assert.Equal(51, sent.Count(e => (string)e["event"] == "menu_button_pressed"));
		Assert.Single(sent, e => (string)e["event"] == "session_ended");
		Assert.All(sent, e => Assert.Equal("TEST_TOKEN", (string)e["properties"]["token"]));
		Assert.All(sent, e => Assert.Equal("127.0.0.1", (string)e["properties"]["ip_address"]));
	}

	[Fact]
	public void TargetExperienceVideoAudioAndHardErrorEventsComeFromTheirReporters()
	{
		ApplicationManager app = StartApp();
		OnlyForcedFlushes(app);
		AnalyticsReporter analytics = app.AnalyticsReporter;
		var target = new AnalyticsDefaultTargetParameters("t1", "1", "p1", "c1");
		var experience = new AnalyticsDefaultExperienceParameters("e1", "video", "Clip", "http://example.test/e1", "Share", "t1", "p1", "c1");
		// The device is still fixing its location: the events wait for it on the enrichment thread.
		LocationProvider.ResetLocationProvider();
		// The location is enabled but not yet acquired, so enrichment holds the events back.
		CoordinateResult location = LocationProvider.Coordinates;
		location.enabled = true;

		analytics.LogTargetAcquired(target);
		analytics.LogExperienceStarted(experience, 0);
		analytics.LogVideoPlayed(new AnalyticsDefaultVideoParameters("e1", true), "ended", 1, 0, 100f, 12.4f);
		analytics.LogAudioPlayed(new AnalyticsDefaultAudioParameters("e1", false), "stopped", 0, 1, 50f, 3f);
		analytics.LogExperienceEnded(experience, 1, "chapter");
		// A soft error only writes a Console line; the hard error below is what produces the
		// "error" event with the code downloadError.
		ErrorSystem.RaiseSoftError(new Exception("soft one"));
		ErrorSystem.RaiseHardError(new Exception("hard one"), GlobalDataKeys.ErrorKeys.DOWNLOAD_ERROR);
		// Losing the target forces the flush, which comes once the events have their location.
		analytics.LogTargetLost(target);
		// The fix arrives only after target_lost is logged, so the flush can complete only once
		// the coordinates are set.
		location.coordinates = new Vector2(52.5f, 13.4f);
		location.acquired = true;

		Assert.True(FramesUntil(() => Written("target_lost").Any()));
		Assert.Equal("t1", (string)Written("target_acquired").Single()["properties"]["target_id"]);
		Assert.Equal("52.5", (string)Written("target_lost").Single()["properties"]["latitude"]);
		Assert.Equal("1", (string)Written("experience_started").Single()["properties"]["initiating_chapter"]);
		Assert.Equal("chapter", (string)Written("experience_ended").Single()["properties"]["reason_ended"]);
		JToken video = Written("video_played").Single();
		Assert.Equal("VideoAnalytics", (string)video["membership"]);
		Assert.Equal(12, (int)video["properties"]["duration"]);
		Assert.Equal("AudioAnalytics", (string)Written("audio_played").Single()["membership"]);
		JToken error = Written("error").Single()["properties"];
		Assert.Equal("downloadError", (string)error["error_code"]);
		Assert.Equal("hard one", (string)error["error_name"]);
		Assert.Contains("Soft Error: Exception: soft one", Log());
	}

	static void OnlyForcedFlushes(ApplicationManager app)
	{
		// Sets a zero interval and restarts the timer with it. The tests that call this see events
		// written through forced flushes such as a session end, target_lost or ForceEventFlush.
		app.AnalyticsManager.flushInterval = 0;
		app.AnalyticsManager.StartFlushTimer();
	}

	string Log()
	{
		lock (logWriter) return log.ToString();
	}

	// The debug implementation's lines for the event.
	int DebugLines(JToken analyticEvent)
	{
		// The exact text the debug implementation prints for one event, keyed by its name and its
		// event_time as written in the file.
		string line = "Firing Event: " + analyticEvent["event"] + "; event_time, \"" + analyticEvent["properties"]["event_time"] + "\"";
		string text = Log();
		int count = 0;
		// Searching again from at + 1 counts every occurrence, so an event replayed once counts 2.
		for (int at = text.IndexOf(line, StringComparison.Ordinal); at >= 0; at = text.IndexOf(line, at + 1, StringComparison.Ordinal)) count++;
		return count;
	}

	// The events of that name in the file writer's file (all with null).
	IEnumerable<JToken> Written(string name)
	{
		try
		{
			// A missing or half-written file throws, and the empty result lets the callers'
			// FramesUntil polls simply try again.
			JToken events = Parse(File.ReadAllText(Path.Combine(Utilities.DeviceData.ApplicationCachePath, "analytics.json")));
			// ToList runs the filter inside the try, so parse errors are caught here and not at
			// enumeration.
			return events.Where(e => name == null || (string)e["event"] == name).ToList();
		}
		catch (Exception e) when (e is IOException || e is JsonException)
		{
			return new JToken[0];
		}
	}

	static JToken Parse(string json)
	{
		// DateParseHandling.None keeps date-like strings such as event_time exactly as written, so
		// they match the debug lines.
		return JToken.ReadFrom(new JsonTextReader(new StringReader(json)) { DateParseHandling = DateParseHandling.None });
	}

	// The local configuration with another AnalyticsData, as a second local file.
	string ConfigurationWith(string analyticsData)
	{
		JObject configuration = JObject.Parse(File.ReadAllText(Path.Combine(Application.streamingAssetsPath, "appconfig.json")));
		// Replaces the first managersData entry whose #type is AnalyticsData; First throws if the
		// local configuration has none.
		configuration["managersData"].First(m => (string)m["#type"] == "AnalyticsData").Replace(JObject.Parse(analyticsData));
		string path = Path.Combine(DataFolder, "analytics-config.json");
		File.WriteAllText(path, configuration.ToString());
		return path;
	}
}

// Stands where the native Flurry plugin is: records what the app hands it, then passes it on.
public class FlurryBindingsRecorder : DispatchProxy
{
	public IAnalytics Inner;
	public readonly List<KeyValuePair<string, Dictionary<string, string>>> Logged = new List<KeyValuePair<string, Dictionary<string, string>>>();

	/// <summary>
	/// Each intercepted call is taken to carry the event name first and a string dictionary second;
	/// the casts throw for any other shape.
	/// </summary>
	protected override object Invoke(MethodInfo method, object[] args)
	{
		lock (Logged) Logged.Add(new KeyValuePair<string, Dictionary<string, string>>((string)args[0], (Dictionary<string, string>)args[1]));
		return method.Invoke(Inner, args);
	}
}
