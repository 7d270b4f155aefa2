using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// The engine stand-in is one process-wide player: each test starts it afresh on its own data folder.
public abstract class Scene : IDisposable
{
	protected readonly string DataFolder = Path.Combine(Path.GetTempPath(), "arclient-tests", Guid.NewGuid().ToString("N"));

	protected Scene()
	{
		Player.Init(AppContext.BaseDirectory, DataFolder);
	}

	protected static void Frames(int count, float deltaTime = 1f / 30f)
	{
		for (int i = 0; i < count; i++) Player.Frame(deltaTime);
	}

	public void Dispose()
	{
		try { Directory.Delete(DataFolder, true); } catch (IOException) { }
	}
}
