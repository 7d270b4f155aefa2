/*
 * Performs no animation: PrepareTransition always reports success, and Play calls the completion
 * callback immediately within the same call.
 */
using System;
using UnityEngine;

namespace Targets.Chapters.Transitions.Generic
{
	public sealed class GenericTransition : ITransition
	{
		public GenericTransition()
		{

		}

		public bool PrepareTransition(GameObject transitionGameObject, GameObject behaviorGameObject, Direction direction)
		{
			return true;
		}

		public void Play(Action transitionCompleteCallback)
		{
			transitionCompleteCallback();
		}
	}
}
