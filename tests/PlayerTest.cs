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

	// Requests to outside hosts (the weather lookups) go through the server stand-in as HTTP proxy; local ones go direct.
	static PlayerTest() { Environment.SetEnvironmentVariable("HTTP_PROXY", "http://127.0.0.1:" + Server.Program.DefaultPort); }

	protected PlayerTest()
	{
		Player.Init(AppContext.BaseDirectory, DataFolder);
		// Each test is a new launch: the views of an earlier test's scene are gone with it.
		View.activeViews.Clear();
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
