using System;
using System.IO;
using System.Threading;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// The engine stand-in is one process-wide player: each test starts it afresh on its own data folder.
public abstract class PlayerTest : IDisposable
{
	protected readonly string DataFolder = Path.Combine(Path.GetTempPath(), "arclient-tests", Guid.NewGuid().ToString("N"));

	// As the host's start: the server stand-in is the proxy that answers the outside hosts (the IP check).
	static PlayerTest()
	{
		foreach (string proxy in new[] { "HTTP_PROXY", "HTTPS_PROXY" })
			if (string.IsNullOrEmpty(Environment.GetEnvironmentVariable(proxy)))
				Environment.SetEnvironmentVariable(proxy, "http://127.0.0.1:" + Server.Program.DefaultPort);
	}

	protected PlayerTest()
	{
		Player.Init(AppContext.BaseDirectory, DataFolder);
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
		// Unity starts each run on fresh statics: an earlier run here left its views, its Loom (which a pool thread of
		// that run may have remade off the scene) and, by its quit, view loading off.
		View.activeViews.Clear();
		Loom.ShutDown();
		typeof(ViewElementLoadingStatus).GetProperty("Disabled").SetValue(null, false);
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
