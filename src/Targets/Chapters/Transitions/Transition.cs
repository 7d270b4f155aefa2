/*
 * Runs one object's transition in one direction. Load checks its three inputs and returns null if
 * any is missing. PrepareTransition asks the transitionable to get ready; its callback prepares
 * the ITransition and then reports readiness through the constant. Activate plays the transition,
 * switching the experience on first when entering. TransitionFinished switches it off after play
 * when leaving, then reports completion.
 */
using UnityEngine;
using Utilities;

namespace Targets.Chapters.Transitions
{
	public sealed class Transition
	{
		private readonly TransitionConstant constant;
		private readonly ITransitionable transitionable;
		private readonly ITransition transition;
		
		private Transition(TransitionConstant constant, ITransitionable transitionable, ITransition transition)
		{
			this.constant = constant;
			this.transitionable = transitionable;
			this.transition = transition;
		}
		
		public static Transition Load(TransitionConstant constant, ITransitionable transitionable, ITransition transition)
		{
			if (constant == null)
			{
				Log.Error("Targets.Chapters.Transitions: Load: TransitionConstant was null.");
				return null;
			}
			
			if (transitionable == null)
			{
				Log.Error("Targets.Chapters.Transitions: Load: ITransitionable was null.");
				return null;
			}
			
			if (transition == null)
			{
				Log.Error("Targets.Chapters.Transitions: Load: ITransition was null.");
				return null;
			}
			
			return new Transition(constant, transitionable, transition);
		}

		public void PrepareTransition()
		{
			transitionable.PrepareToActivate(ExperienceReady);
		}

		public void Activate()
		{
			// Turn on what will be transitioned in.
			if (constant.direction == Direction.In)
			{
				// Entering objects are switched on before play starts.
				ToggleExperience(true);
			}

			transition.Play(TransitionFinished);
		}

		private void ExperienceReady(ITransitionable experience, GameObject experienceGameObject)
		{
			GameObject goTransition = experience.transitionGameObject;
			if (goTransition == null)
			{
				Log.Error(string.Format(
					"Targets.Chapters.Transitions.Transition: ExperienceReady: Failed to locate the transioning gameobject for the transition for the experience \"{0}\".",
					experience != null ? experience.name : "null"));
			}
			
			// A failed preparation is only logged; readiness is still reported below, so the
			// controller's count of waiting objects still drops.
			if (!transition.PrepareTransition(goTransition, experienceGameObject, constant.direction))
			{
				Log.Error(string.Format(
					"Targets.Chapters.Transitions.Transition: ExperienceReady: Failed to prepare the transition for the experience \"{0}\".",
					experience != null ? experience.name : "null"));
			}

			constant.transitionIsReadyCallback(experience);
		}

		private void TransitionFinished()
		{
			// Turn off what will be transitioned out.
			if (constant.direction == Direction.Out)
			{
				// Leaving objects are switched off only once their animation has finished.
				ToggleExperience(false);
			}

			// Tell the user that the animation has finished.
			constant.transitionIsFinishedCallback(transitionable);
		}

		private void ToggleExperience(bool activate)
		{
			if (activate)
			{
				// Without an activateLocation the game object is left as it is and only an error
				// is logged.
				if (constant.activateLocation.HasValue)
				{
					transitionable.transitionGameObject.SetActive(true);
					transitionable.Activate(constant.activateLocation.Value);
				}
				else
				{
					Log.Error("Targets.Chapters.Transitions: ToggleExperience: Was not told where to activate.");
				}
			}
			else
			{
				if (constant.deactivationReason.HasValue)
				{
					// Deactivate is told the reason before the game object itself is switched off.
					transitionable.Deactivate(constant.deactivationReason.Value);
					transitionable.transitionGameObject.SetActive(false);
				}
				else
				{
					Log.Error("Targets.Chapters.Transitions: ToggleExperience: Was not told why its deactivating.");
				}				
			}
		}
	}
}
