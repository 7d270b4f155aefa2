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
	protected readonly string DataFolder = Path.Combine(Path.GetTempPath(), "arclient-tests", Guid.NewGuid().ToString("N"));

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
		View.activeViews.Clear();
		typeof(UI.Cards.Element.Header.ThumbnailManager).GetField("applicationHasStartedQuitting", S).SetValue(null, false);
	}

	protected static void Frames(int count, float deltaTime = 1f / 30f)
	{
		for (int i = 0; i < count; i++) Player.Frame(deltaTime);
	}

	// Runs frames until the condition holds (real time passes too, for downloads on other threads).
	protected static bool FramesUntil(Func<bool> condition, int maxFrames = 300)
	{
		for (int i = 0; i < maxFrames; i++)
		{
			if (condition()) return true;
			Player.Frame(1f / 30f);
			Thread.Sleep(5);
		}
		return condition();
	}

	// The app's scene as the host builds it, then frames until the start-up reached its default state.
	protected static ApplicationManager StartApp()
	{
		StartupScene.Load();
		FramesUntil(() => ApplicationManager.Instance != null && ApplicationManager.Instance.State != ApplicationManager.ApplicationState.None
			&& ApplicationManager.Instance.State != ApplicationManager.ApplicationState.StartUp);
		return ApplicationManager.Instance;
	}

	public virtual void Dispose()
	{
		Player.Quit();
		try { Directory.Delete(DataFolder, true); } catch (IOException) { }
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
