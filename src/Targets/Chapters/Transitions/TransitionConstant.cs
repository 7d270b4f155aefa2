/*
 * Holds the read-only settings shared by the Transitions of one direction. These are the
 * direction, where to activate entering objects or why leaving ones deactivate, and the callbacks
 * fired when an object is ready and when its animation is done. Whichever of location and reason
 * does not apply is null.
 */
using System;
using TrackingEffects;
using UnityEngine;
using Utilities;

namespace Targets.Chapters.Transitions
{
	public class TransitionConstant
	{
		public readonly Direction direction;
		public readonly ExperienceLocation? activateLocation;
		public readonly AExperience.DeactivationReason? deactivationReason;
		public readonly Action<ITransitionable> transitionIsReadyCallback;
		public readonly Action<ITransitionable> transitionIsFinishedCallback;
		
		public TransitionConstant (Direction direction, ExperienceLocation? activateLocation, AExperience.DeactivationReason? deactivationReason, Action<ITransitionable> transitionIsReadyCallback, Action<ITransitionable> transitionIsFinishedCallback)
		{
			this.direction = direction;
			this.activateLocation = activateLocation;
			this.deactivationReason = deactivationReason;
			this.transitionIsReadyCallback = transitionIsReadyCallback;
			this.transitionIsFinishedCallback = transitionIsFinishedCallback;
		}
	}
}
