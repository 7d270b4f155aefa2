/*
 * Exercises the debug menu by starting the app with the debug pref set and clicking its GUI
 * buttons by their text. Each result is read from either what OnGUI drew in the last frame (Drawn)
 * or what the app wrote to the console (Log). The constructor sends all console output of a test
 * into one synchronized StringWriter, and Dispose restores the console. Click waits two frames
 * after its buttons, so the following assertion sees the frame drawn after the click took effect.
 * Answers that come over the network are awaited with FramesUntil, using the Slow limit for
 * requests that need a name lookup.
 */
using System;
using System.IO;
using System.Linq;
using System.Collections.Generic;
using System.Reflection;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

// The debug menu, drawn by UIManager.OnGUI and driven by clicks on its GUI buttons, as from the host.
public class DebugMenuTests : PlayerTest
{
	/// <summary>
	/// This is the console writer in place before the test, put back by Dispose.
	/// </summary>
	readonly TextWriter console = Console.Out;
	readonly StringWriter output = new StringWriter();
	readonly TextWriter synced;

	public DebugMenuTests()
	{
		// The synchronized wrapper serializes writes on itself, and Log locks the same wrapper
		// while reading. A read therefore never sees a write half done.
		synced = TextWriter.Synchronized(output);
		Console.SetOut(synced);
		// The main-thread queue of an earlier test's app is gone with its scene: it is made again on this test's thread, as
		// the app's first use on the main thread makes it.
		Loom.ShutDown();
		_ = Loom.Current;
	}

	public override void Dispose()
	{
		// base.Dispose runs first, so anything it logs still goes into the captured output. Only
		// then does the original console come back.
		base.Dispose();
		Console.SetOut(console);
	}

	// What the app logged so far in this test.
	string Log { get { lock (synced) return output.ToString(); } }

	/// <summary>
	/// Regex.Escape makes the text match literally, so characters such as ( or ; are not read as
	/// pattern syntax. Matches do not overlap.
	/// </summary>
	int Count(string text) { return Regex.Matches(Log, Regex.Escape(text)).Count; }

	// Frames to wait for an answer over the network (the test hosts' names fail to resolve, the server stand-in answers).
	const int Slow = 3000;

	/// <summary>
	/// Each entry is a kind tag followed by the text, such as "[Label] Identity:\t\t1" or "[Button]
	/// Debug". The list covers the last drawn frame only.
	/// </summary>
	static List<string> Drawn { get { return GUI.lastFrameContents; } }

	// The click applies to the coming frame's OnGUI; the frame after draws what it changed.
	static void Click(params string[] texts)
	{
		// All the given buttons are clicked before the two frames run, so several texts in one
		// call act on the same coming OnGUI.
		foreach (string text in texts) Player.ClickButton(text);
		Frames(2);
	}

	static ApplicationManager OpenMenu()
	{
		// The pref is set before StartApp, so the Debug button is already drawn when Click looks
		// for it.
		PlayerPrefs.SetInt(GlobalDataKeys.PlayerPrefKeys.DEBUG_KEY, 1);
		ApplicationManager app = StartApp();
		Click("Debug");
		return app;
	}

	[Fact]
	public void MenuOpensWithIdentityAndConfigurationInItsHeaderAndHides()
	{
		OpenMenu();
		Assert.Contains("[Label] Identity:\t\t1", Drawn);
		// The label ends with appconfig.json, the local configuration the app starts with.
		Assert.Contains(Drawn, l => l.StartsWith("[Label] Configuration:\t") && l.EndsWith("appconfig.json"));
		Assert.Contains("[Label] API Level:\t\t1", Drawn);
		Assert.Contains("[Button] Display Configuration Menu", Drawn);

		// Hiding the menu leaves only the Debug button and drops the header labels.
		Click("Hide Debug Menu");
		Assert.Contains("[Button] Debug", Drawn);
		Assert.DoesNotContain("[Label] Identity:\t\t1", Drawn);
	}

	[Fact]
	public void MenuIsDrawnOnlyWhenTheEnvironmentOrThePrefAsks()
	{
		string was = Environment.GetEnvironmentVariable("SHOW_DEBUG_MENU");
		try
		{
			// With the variable unset and the pref not written, no Debug button is drawn. Setting
			// the variable shows the button on the very next frame without a restart.
			Environment.SetEnvironmentVariable("SHOW_DEBUG_MENU", null);
			StartApp();
			Frames(1);
			Assert.DoesNotContain("[Button] Debug", Drawn);

			Environment.SetEnvironmentVariable("SHOW_DEBUG_MENU", "YES");
			Frames(1);
			Assert.Contains("[Button] Debug", Drawn);
		}
		finally
		{
			// The earlier value is put back, so later tests see the environment as it was.
			Environment.SetEnvironmentVariable("SHOW_DEBUG_MENU", was);
		}
	}

	[Fact]
	public void ConfigurationMenuViewsAndUsesServerAndLocalConfigurations()
	{
		ContentServer.Ensure();
		ApplicationManager app = OpenMenu();
		// CurrentConfiguration equals this path while the server configuration is in use, and ends
		// with appconfig.json while the local one is.
		string server = IOManager.GetServerConfigurationPath();
		Click("Display Configuration Menu");

		Click("View Local Configuration: appconfig.json");
		// Viewing a configuration draws its JSON as one label starting with {, and that JSON
		// contains a UIData entry. FramesUntil allows for the label to appear some frames after
		// the click.
		Assert.True(FramesUntil(() => Drawn.Any(l => l.StartsWith("[Label] {") && l.Contains("\"#type\": \"UIData\""))));
		Click("Back");

		Click("Use Server Configuration");
		Assert.True(FramesUntil(() => ConfigurationManager.CurrentConfiguration == server));
		Click("View Server Configuration");
		Assert.True(FramesUntil(() => Drawn.Any(l => l.StartsWith("[Label] {") && l.Contains("\"#type\": \"UIData\""))));
		Click("Back");

		Click("Use Local Configuration: appconfig.json");
		Assert.True(FramesUntil(() => ConfigurationManager.CurrentConfiguration.EndsWith("appconfig.json")));
		// Refresh goes back to the server configuration, since CurrentConfiguration equals the
		// server path again afterwards.
		Click("Refresh Server Configuration");
		Assert.True(FramesUntil(() => ConfigurationManager.CurrentConfiguration == server));

		Click("Reload Current Configuration");
		// A reload passes through ReInit and then settles in Menu, and the two states are awaited
		// in that order.
		Assert.True(FramesUntil(() => app.State == ApplicationManager.ApplicationState.ReInit));
		Assert.True(FramesUntil(() => app.State == ApplicationManager.ApplicationState.Menu));
	}

	[Fact]
	public void DebugIdentifyAlertsOnEmptyFieldsAndReportsFilledOnes()
	{
		ApplicationManager app = OpenMenu();
		Click("Display Functional Test Menu");
		Click("Debug Identify");

		// Submitting with empty fields shows the alert and keeps the form on screen, as its Device
		// Name label is still drawn.
		Click("Submit");
		Assert.Contains("Show Alert With Title And Message: Hey! Device name and department are required!", Log);
		Assert.Contains("[Label] Device Name", Drawn);

		// The two typed strings land in the two fields, dev1 then qa. One frame lets the GUI take
		// them before Submit.
		Player.Type("dev1");
		Player.Type("qa");
		Frames(1);
		Click("Submit");
		Assert.Contains("[Button] Display Functional Test Menu", Drawn);
		// ForceEventFlush runs on every waited frame so that the queued debug_identify event
		// reaches the log.
		Assert.True(FramesUntil(() => { app.AnalyticsManager.ForceEventFlush(); return Log.Contains("Firing Event: debug_identify;"); }));
		Assert.Matches("Firing Event: debug_identify;.*device_name, \"dev1\"; device_department, \"qa\"", Log);
	}

	[Fact]
	public void FunctionalTestsClearUploadFireErrorsAndGenerateSamples()
	{
		ContentServer.Ensure();
		OpenMenu();
		Click("Display Functional Test Menu");
		// Five buttons are clicked in one call. The two errors show as logged lines, and the two
		// samples show as JSON printed after their labels.
		Click("Clear Trackables", "Fire Error: Soft", "Fire Error: Hard", "Generate Sample: Configuration", "Generate Sample: Target Data");
		// The configured cloud scanner's trackables are cleared and its recognition restarted.
		Assert.True(PluginFactory.TrackerManager.IsCloudRecognitionActive());
		Assert.Contains("Soft Error: DivideByZeroException: WHAAAAAAAAAARGARBL", Log);
		Assert.Contains("Hard Error: internalError: DivideByZeroException", Log);

		// The sample configuration reads back into the managers it was built from.
		string json = Regex.Match(Log, "Generate Local Config:\\s*(\\{.*\\})").Groups[1].Value;
		// The JSON captured after Generate Local Config is read back with SerializationHandler. It
		// must hold exactly four manager data objects, in the order ARData, AnalyticsData, UIData,
		// IOData.
		Configuration sample = new SerializationHandler().Deserialize<Configuration>(json);
		Assert.Equal(new[] { "ARData", "AnalyticsData", "UIData", "IOData" }, sample.managersData.Select(m => m.GetType().Name));
		Assert.Matches("Generate Target Data:\\s*\\{.*\"experienceKeys\":\\[\"foo\",\"wat\"\\]", Log);

		Click("Upload and Share Screenshot");
		// The upload goes over the network, so it gets Slow frames. Success shows as a share panel
		// with a screenshots URL.
		Assert.True(FramesUntil(() => Log.Contains("Show Share Panel: http://127.0.0.1:8480/screenshots/"), Slow));

		Click("Clear File Cache");
		Assert.Contains("File Cache Manager: Clearing Cache", Log);
		// After Clear File Cache, the Debug button is what is drawn.
		Assert.Contains("[Button] Debug", Drawn);
	}

	[Fact]
	public void DownloadBatchesFinishOnceEachWhenCancelled()
	{
		OpenMenu();
		Click("Display Functional Test Menu");
		// Both downloads are started and then cancelled within one click call.
		Click("Download: Large", "Download: Average", "Cancel Download: ALL");
		Assert.Contains("Download Manager: Cancelling All Downloads", Log);
		// Cancelled, or failed on the test hosts' names if the lookup was quicker than the cancel: each batch reports once.
		Assert.True(FramesUntil(() => Log.Contains("Dl1 Finished") && Log.Contains("Dl2 Finished"), Slow));
		// Thirty more frames run after both batches have reported. Each count must still be 1
		// afterwards, so no batch reports twice, for example once for the cancel and again for a
		// failed lookup.
		Frames(30);
		Assert.Equal(1, Count("Dl1 Finished"));
		Assert.Equal(1, Count("Dl2 Finished"));
	}

	[Fact]
	public void AnalyticsImplementationsTakeOnlyTheirKindsOfEvents()
	{
		ApplicationManager app = OpenMenu();
		Click("Display Functional Test Menu");
		// Flushing here first gets events already queued by the start and the menu clicks out of
		// the queue, so the counts below come from the clicks that follow.
		app.AnalyticsManager.ForceEventFlush();
		// The configuration's implementation takes every kind; 1 takes experience and error events, 2 app and experience events.
		Click("Create Analytics Implementation: 1", "Create Analytics Implementation: 2");
		Click("Fire Analytic: Single");
		Assert.True(FramesUntil(() => { app.AnalyticsManager.ForceEventFlush(); return Count("Firing Event: menu_button_pressed;") >= 2; }));
		Assert.Equal(2, Count("Firing Event: menu_button_pressed;"));

		// The app's own errors go out too: the menu's error event is counted on top of them.
		int errors = Count("Firing Event: error;");
		Click("Fire Analytic: Multiple");
		Assert.True(FramesUntil(() => { app.AnalyticsManager.ForceEventFlush(); return Count("Firing Event: experience_ended;") >= 3; }));
		// Multiple fires one more of each event. menu_button_pressed goes from 2 to 4 (the
		// configuration's implementation and 2), and experience_started reaches 3 (all three
		// implementations). target_acquired is 1 (the configuration's alone), and error rises by 2
		// (the configuration's and 1).
		Assert.Equal(4, Count("Firing Event: menu_button_pressed;"));
		Assert.Equal(1, Count("Firing Event: target_acquired;"));
		Assert.Equal(3, Count("Firing Event: experience_started;"));
		Assert.Equal(errors + 2, Count("Firing Event: error;"));
	}

	[Fact]
	public void PluginTestsReachTheNativeFacades()
	{
		OpenMenu();
		Click("Display Plugin Test Menu");
		Click("Show Alert With Title And Message", "Show Alert With Title Message And Buttons", "Show Prompt With One Field", "Show Prompt With Two Fields");
		Assert.Contains("Show Alert With Title Message And Buttons: some title some message [\"some button\"]", Log);
		// Both prompts end cancelled, so the cancel callback is logged twice.
		Assert.Equal(2, Count("Plugins Callback: Alert Prompt Cancelled"));

		Click("Present Web Page", "Present Youtube (URL)", "Present Vimeo");
		Assert.Contains("Application.OpenURL: http://icanhas.cheezburger.com/lolcats", Log);
		Assert.Contains("Application.OpenURL: http://www.youtube.com/watch?v=gppbrYIcR80", Log);
		Assert.Contains("Application.OpenURL: http://vimeo.com/82531615", Log);

		Click("Is Email Available", "Is SMS Available", "Is Print Available", "User Langugage", "Get Headers (Async)");
		// Three of the checks answer True, and the language label reads stub. The wait below ends
		// once fewer than three labels read --, after the asynchronous header answer is drawn.
		Assert.Equal(3, Drawn.Count(l => l == "[Label] True"));
		Assert.Contains("[Label] stub", Drawn);
		Assert.True(FramesUntil(() => Drawn.Count(l => l == "[Label] --") < 3, Slow));

		Click("(Message) Show Share Panel", "(URL) Show Share Panel", "(Image) Share Panel", "(Screenshot) Share Panel");
		Assert.Contains("Show Share Panel: I have something to say. test subject", Log);
		// \S* matches whatever folder path comes before StreamingAssets on the machine running the
		// test.
		Assert.Matches("Show Share Panel For Image: \\S*/StreamingAssets/test_image.jpg I <3 kitties! test subject ALL", Log);
		Assert.True(FramesUntil(() => Log.Contains("Cache/screenshot.png How many kittens can you find in this image? test subject")));

		Click("Save Image");
		string saved = Path.Combine(Utilities.DeviceData.ApplicationCachePath, "test_image.jpg");
		Assert.True(FramesUntil(() => File.Exists(saved)));
		// The saved copy in the cache must equal the streaming asset byte for byte.
		Assert.Equal(File.ReadAllBytes(Path.Combine(Application.streamingAssetsPath, "test_image.jpg")), File.ReadAllBytes(saved));
	}

	[Fact]
	public void PromptColourFieldsTakeHexAndKeepTheirValueOnBadText()
	{
		OpenMenu();
		Click("Display Plugin Test Menu");
		// The text 11223344 is read as hex, 0x11223344, which is logged as 287454020. The second
		// field gets text that is not hex, which logs a FormatException as a soft error and leaves
		// that field's value as it was.
		Player.Type("11223344");
		Frames(1);
		Player.Type("not hex");
		Frames(1);
		Click("Set Prompt Colors");
		Assert.Contains("Set Prompt Colors: 287454020 4278190080 4278190335", Log);
		Assert.Contains("Soft Error: FormatException", Log);
	}

	[Fact]
	public void NativeViewsAreCreatedMovedDestroyedAndCaptured()
	{
		// The private static capture field is cleared through reflection, so the width check below
		// can only see a texture made by this test's capture.
		FieldInfo captured = typeof(DebugMenu).GetField("_captureTexture", BindingFlags.NonPublic | BindingFlags.Static);
		captured.SetValue(null, null);
		OpenMenu();
		Click("Display Native View Test Menu");
		Click("Capture Kitten");
		Assert.True(FramesUntil(() => ((Texture2D)captured.GetValue(null)).width == 64));

		Click("Create Kitten");
		Click("Create Kitten");
		Click("Move Kittens");
		// The path of the kitten page is logged twice, once for each of the two kittens created
		// and moved.
		Assert.Equal(2, Count("StreamingAssets/kitten_1.html"));
		Click("Murder Kitten");
		Assert.Contains("(1 kittens remaining)", Log);

		Click("Return to Debug Menu");
		Click("Behaviors: Disable");
		Assert.False(BehaviorController.Alive);
		Click("Behaviors: Enable");
		Assert.True(BehaviorController.Alive);

		// The UI manager rebuilt by a reload takes the menu's remaining views with the old one.
		Click("Display Configuration Menu");
		Click("Reload Current Configuration");
		// One of the two kittens was destroyed earlier, so the reload has exactly two views left
		// to destroy.
		Assert.True(FramesUntil(() => Count("NativeWebViewEditor: destroy web view") == 2));
	}
}
