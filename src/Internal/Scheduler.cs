/*
 * Runs coroutines for static code on one hidden, unsaved GameObject created on first use; once the
 * application-quit callback has fired, StartCoroutine returns null and no host is created.
 */
using UnityEngine;
using System.Collections;

namespace Internal
{
	internal class SchedulerBehavior : MonoBehaviour
	{
		
	}
}

internal static class Scheduler
{
	private static bool killed = false;
	private static Internal.SchedulerBehavior instance = null;

	public static Coroutine StartCoroutine(IEnumerator coroutine)
	{
		if (killed)
		{
			return null;
		}
		
		Initialize();
		return instance.StartCoroutine(coroutine);
	}
	
	private static void Initialize()
	{
		if (instance != null)
			return;

		ApplicationManager.DoOnApplicationQuit += Kill;
		
		GameObject schedulerObject = new GameObject("Coroutine Scheduler");
		schedulerObject.hideFlags = HideFlags.HideAndDontSave;
		instance = schedulerObject.AddComponent<Internal.SchedulerBehavior>();
	}

	private static void Kill()
	{
		ApplicationManager.DoOnApplicationQuit -= Kill;
		killed = true;
	}
}
