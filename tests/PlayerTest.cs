using System;
using System.IO;
using System.Reflection;
using System.Threading;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// The engine stand-in is one process-wide player: each test starts it afresh on its own data folder.
public abstract class PlayerTest : IDisposable
{
	static readonly string Root = Path.Combine(Path.GetTempPath(), "arclient-tests");
	protected readonly string DataFolder = Path.Combine(Root, Guid.NewGuid().ToString("N"));

	// As the host's start: the server stand-in is the proxy that answers the outside hosts (the IP check, the weather
	// lookups), local addresses go direct; the desktop's commands are the stand-ins next to the binaries.
	static PlayerTest()
	{
		foreach (string proxy in new[] { "HTTP_PROXY", "HTTPS_PROXY" })
			Environment.SetEnvironmentVariable(proxy, "http://127.0.0.1:" + Server.Program.DefaultPort);
		Environment.SetEnvironmentVariable("NO_PROXY", "127.0.0.1,localhost");
		Environment.SetEnvironmentVariable("PATH", Path.Combine(AppContext.BaseDirectory, "Device") + Path.PathSeparator + Environment.GetEnvironmentVariable("PATH"));
		try { Directory.Delete(Root, true); } catch (IOException) { }
	}

	protected PlayerTest()
	{
		Launch();
	}

	// A new launch of the app on the test's data folder (after Player.Quit for a restart).
	protected void Launch()
	{
		Player.Init(AppContext.BaseDirectory, DataFolder);
		// Each test is a new launch: the app's statics outlive a quit (they last the process in Unity).
		const BindingFlags S = BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public;
		typeof(UIManager).GetField("menuState", S).SetValue(null, UIManager.MENU_STATE_NONE);
		typeof(UIManager).GetField("hasShownSplash", S).SetValue(null, false);
		typeof(UIManager).GetField("appRunning", S).SetValue(null, true);
		typeof(UIManager).GetField("activeUIRootTransition", S).SetValue(null, null);
		typeof(ViewElementLoadingStatus).GetProperty("Disabled", S).SetValue(null, false);
		typeof(InputController).GetField("disallow_count", S).SetValue(null, 0);
		typeof(UIManager).Assembly.GetType("Scheduler").GetField("killed", S).SetValue(null, false);
		typeof(Utilities.LocationProvider).GetField("_allowGPS", S).SetValue(null, null);
		View.activeViews.Clear();
		// Subscribers of earlier tests' apps stay on the static lifecycle events; this test's app subscribes its own.
		foreach (string name in new[] { "doOnApplicationPause", "doOnApplicationWillPause", "doOnApplicationQuit" })
		{
			FieldInfo field = typeof(ApplicationManager).GetField(name, S);
			field.SetValue(null, name == "doOnApplicationPause" ? (Action<bool>)(p => { }) : (object)(Action)(() => { }));
		}
		typeof(UI.Cards.Element.Header.ThumbnailManager).GetField("applicationHasStartedQuitting", S).SetValue(null, false);
		// The AR statics: SDK started, cloud recognition, targets.
		typeof(ARManager).GetField("inited", S).SetValue(null, false);
		((System.Collections.Generic.Queue<Action>)typeof(ARManager).GetField("initActions", S).GetValue(null)).Clear();
		typeof(VWSScanner).GetField("inited", S).SetValue(null, false);
		typeof(VWSScanner).GetField("_cloudReco", S).SetValue(null, null);
		typeof(QCARScanner).GetField("trackerActive", S).SetValue(null, false);
		typeof(PluginFactory).GetField("trackerManager", S).SetValue(null, null);
		typeof(Targets.TargetManager).GetField("targets", S).SetValue(null, new System.Collections.Generic.List<Targets.IARTarget>());
	}

	protected static void Frames(int count, float deltaTime = 1f / 30f)
	{
		for (int i = 0; i < count; i++) Player.Frame(deltaTime);
	}

	// Runs frames until the condition holds (real time passes too, for downloads on other threads).
	protected static bool FramesUntil(Func<bool> condition, int maxFrames = 300)
	{
		// Three times the frames asked for: a loaded machine's downloads and worker threads lag behind the frames.
		for (int i = 0; i < maxFrames * 3; i++)
		{
			if (condition()) return true;
			Player.Frame(1f / 30f);
			Thread.Sleep(5);
		}
		return condition();
	}

	protected static void Click(string name)
	{
		Assert.True(UICamera.Click(name), "no " + name);
		Frames(1);
	}

	// Past the menu transition and the elements' intro clips, with input allowed again.
	protected static void Settle()
	{
		Assert.True(FramesUntil(() => !UIManager.Transitioning));
		Frames(15);
		Assert.True(FramesUntil(() => GameObject.Find("GUI Camera").GetComponent<UICamera>().enabled));
	}

	// The app's scene as the host builds it, then frames until the start-up reached its default state.
	protected static ApplicationManager StartApp()
	{
		// The views of an earlier test's scene are gone with it, and so are its main-thread helper and the actions queued
		// for it (late ones from that test's worker threads may have made a helper outside the new scene).
		View.activeViews.Clear();
		Loom.ShutDown();
		StartupScene.Load();
		FramesUntil(() => ApplicationManager.Instance != null && ApplicationManager.Instance.State != ApplicationManager.ApplicationState.None
			&& ApplicationManager.Instance.State != ApplicationManager.ApplicationState.StartUp);
		return ApplicationManager.Instance;
	}

	// The data folder stays: downloads of this test's app may still land in it after the test (the run's folders are
	// cleared at the start of the next run).
	public virtual void Dispose()
	{
		// Downloads still running (the AR data set, targets) must not finish into the next test's app.
		IOManager.CancelDownloads();
		Player.Quit();
	}
}

// The server stand-in on the port the app's identity names, started once for the test run.
public static class ContentServer
{
	static Server.HttpServer server;

	public static string Content { get { return Path.Combine(AppContext.BaseDirectory, "content"); } }

	public static void Ensure()
	{
		if (server != null) return;
		server = new Server.HttpServer(Server.Program.DefaultPort, new Server.Routes(Content));
		server.Start();
		new Thread(server.Run) { IsBackground = true }.Start();
	}
}

// The console as the user reads it, safe to read while the app's threads write to it.
public sealed class ConsoleLog : StringWriter
{
	public readonly TextWriter Writer;
	public ConsoleLog() { Writer = TextWriter.Synchronized(this); }
	public override string ToString() { lock (Writer) return base.ToString(); }
}
