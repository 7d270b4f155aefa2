using System;
using System.Collections.Generic;
using System.Threading;
using UnityEngine;

// Runs actions queued from any thread on the main thread, in the order they were queued, in the
// next Update. Current also serves as a MonoBehaviour for starting coroutines from plain classes.
public class Loom : MonoBehaviour
{
	private const string GAME_OBJECT_NAME = "Loom";

	private static readonly List<Action> queuedActions = new List<Action>();
	private static Loom current;
	private static Thread mainThread;

	private readonly List<Action> runningActions = new List<Action>();

	// Made on first use, on a new object "Loom" that survives scene loads; first use should be on
	// the main thread.
	public static Loom Current
	{
		get
		{
			Initialize();
			return current;
		}
	}

	public static void QueueOnMainThread(Action action)
	{
		lock (queuedActions)
		{
			queuedActions.Add(action);
		}

		// Another thread only makes the Loom while none has been made yet.
		if (current == null && (mainThread == null || Thread.CurrentThread == mainThread))
		{
			Initialize();
		}
	}

	// Drops the actions not yet run and removes the Loom; a later use makes a new one.
	public static void ShutDown()
	{
		lock (queuedActions)
		{
			queuedActions.Clear();
		}

		if (current != null)
		{
			Destroy(current.gameObject);
		}
		current = null;
	}

	private static void Initialize()
	{
		if (current == null)
		{
			GameObject loomObject = new GameObject(GAME_OBJECT_NAME);
			DontDestroyOnLoad(loomObject);
			current = loomObject.AddComponent<Loom>();
		}
	}

	private void Awake()
	{
		if (current != null && current != this)
		{
			Destroy(this);
			return;
		}
		current = this;
		mainThread = Thread.CurrentThread;
	}

	private void Update()
	{
		lock (queuedActions)
		{
			runningActions.AddRange(queuedActions);
			queuedActions.Clear();
		}

		// One failing action does not keep the others from running.
		foreach (Action action in runningActions)
		{
			try
			{
				action();
			}
			catch (Exception e)
			{
				Debug.LogException(e);
			}
		}
		runningActions.Clear();
	}

	private void OnDestroy()
	{
		if (current == this)
		{
			current = null;
		}
	}
}
