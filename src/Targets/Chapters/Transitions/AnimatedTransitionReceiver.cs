/*
 * Receives the end-of-clip animation event for one AnimatedTransition. It ignores events meant for
 * other receivers by comparing the hash code passed in, and disables the finished state. It then
 * runs finishedAction on a later call through Invoke rather than inside the event.
 */
using System;
using Utilities;

namespace Targets.Chapters.Transitions
{
	public class AnimatedTransitionReceiver : UnityEngine.MonoBehaviour
	{
		public Action finishedAction;
		public string stateName;

		private void FinishedAnimation(int hashCode)
		{
			if (GetHashCode() != hashCode)
			{
				return;
			}

			if (stateName == null)
			{
				Log.Error("Targets.Chapters.Transitions: FinishedAnimation: Invalid animation state.");
				return;
			}

			UnityEngine.Animation animationComponent = GetComponent<UnityEngine.Animation>();
			if (animationComponent[stateName] != null)
			{
				animationComponent[stateName].enabled = false;
			}

			Invoke("SendMessage", 0.0f);
		}

		private void SendMessage()
		{
			if (finishedAction == null)
			{
				Log.Error("Targets.Chapters.Transitions: SendMessage: Finished action was not set.");
				return;
			}

			finishedAction();
		}
	}
}
