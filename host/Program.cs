// The host: does the engine's part. Inits the player, builds the start-up objects, runs frames about 30 times a second
// and turns lines on stdin into the player's input (see README).
using System;
using System.Collections.Concurrent;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using UnityEngine;

static class Program
{
	const float FrameTime = 1f / 30f;

	static int Main(string[] args)
	{
		string dataFolder = args.Length > 0 ? args[0] : Path.Combine(Environment.CurrentDirectory, "data");
		// The server stand-in is the proxy: it answers the outside hosts the app names (the IP check) and refuses https.
		foreach (string proxy in new[] { "HTTP_PROXY", "HTTPS_PROXY" })
			if (string.IsNullOrEmpty(Environment.GetEnvironmentVariable(proxy)))
				Environment.SetEnvironmentVariable(proxy, "http://127.0.0.1:8480");
		// The desktop's commands that the app starts (`open`, to print) are stand-ins next to the binaries.
		Environment.SetEnvironmentVariable("PATH", Path.Combine(AppContext.BaseDirectory, "Device") + Path.PathSeparator + Environment.GetEnvironmentVariable("PATH"));
		Player.Init(AppContext.BaseDirectory, dataFolder);
		StartupScene.Load();

		var lines = new BlockingCollection<string>();
		var reader = new Thread(() =>
		{
			string line;
			while ((line = Console.In.ReadLine()) != null) lines.Add(line);
			lines.CompleteAdding();
		}) { IsBackground = true };
		reader.Start();

		while (!Player.HasQuit)
		{
			while (lines.TryTake(out string line)) Command(line.Trim());
			if (Player.HasQuit) break;
			Player.Frame(FrameTime);
			if (lines.IsCompleted && lines.Count == 0 && !Player.HasQuit) { Player.Quit(); break; }
			Thread.Sleep((int)(FrameTime * 1000));
		}
		return 0;
	}

	static void Command(string line)
	{
		string[] words = line.Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
		if (words.Length == 0) return;
		string arg = words.Length > 1 ? words[1] : "";
		switch (words[0])
		{
			case "quit":
				Player.Quit();
				break;
			case "tap":
				float[] xy = arg.Split(' ', StringSplitOptions.RemoveEmptyEntries).Select(s => float.Parse(s, CultureInfo.InvariantCulture)).ToArray();
				Player.Tap(xy[0], xy[1]);
				break;
			case "drag":
				float[] p = arg.Split(' ', StringSplitOptions.RemoveEmptyEntries).Select(s => float.Parse(s, CultureInfo.InvariantCulture)).ToArray();
				Player.Drag(new Vector2(p[0], p[1]), new Vector2(p[2], p[3]), 6);
				break;
			case "key":
				if (Enum.TryParse(arg, true, out KeyCode key)) Player.Key(key);
				else Console.WriteLine("host: no key " + arg);
				break;
			case "click":
				// An NGUI object of that name is clicked through the UI camera; otherwise a GUI button with that text.
				if (!UICamera.Click(arg)) Player.ClickButton(arg);
				break;
			case "type":
				// The text goes to the GUI's first text field in the coming frame; lines given together go to the next fields.
				Player.Type(arg);
				break;
			case "found":
			case "lost":
				if (!Vuforia.VuforiaHost.SetFound(arg, words[0] == "found")) Console.WriteLine("host: no trackable " + arg);
				break;
			case "cloud":
				// cloud NAME [WIDTH HEIGHT]: the target's size follows its name.
				string[] cloud = arg.Split(' ', StringSplitOptions.RemoveEmptyEntries);
				float[] size = cloud.Skip(1).Select(s => float.Parse(s, CultureInfo.InvariantCulture)).ToArray();
				if (!Vuforia.VuforiaHost.CloudResult(cloud[0], cloud[0], "", size.Length > 1 ? size[0] : 1f, size.Length > 1 ? size[1] : 1f))
					Console.WriteLine("host: cloud recognition is not running");
				break;
			case "camera":
				if (!Vuforia.VuforiaHost.SetCameraImage(arg)) Console.WriteLine("host: no picture at " + arg);
				break;
			case "dump":
				Dump();
				break;
			default:
				Console.WriteLine("host: unknown command " + words[0]);
				break;
		}
	}

	// The screen as text: the active objects under the UI roots with their labels, and the GUI drawn last frame.
	static void Dump()
	{
		foreach (string rootName in new[] { "Element Root", "Experience UI Root" })
		{
			GameObject root = GameObject.Find(rootName);
			if (root != null) Dump(root.transform, 0);
		}
		foreach (string line in GUI.lastFrameContents) Console.WriteLine("GUI " + line);
	}

	static void Dump(Transform t, int depth)
	{
		if (!t.gameObject.activeInHierarchy) return;
		UILabel label = t.GetComponent<UILabel>();
		Console.WriteLine(new string(' ', depth * 2) + t.gameObject.name + (label != null ? ": \"" + label.text + "\"" : ""));
		foreach (Transform child in t) Dump(child, depth + 1);
	}
}
