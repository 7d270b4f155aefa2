/*
 * Plays a transition as a legacy Animation clip that an ITransitionAnimationBuilder builds.
 * PrepareTransition must run before Play: it attaches an AnimatedTransitionReceiver, makes sure
 * the object has an Animation component, builds the clip and adds an event at its end. When that
 * event fires, the receiver calls AnimationDone. AnimationDone lets the builder clean up, removes
 * the clip and receiver, and then runs the callback given to Play.
 */
using System;
using UnityEngine;
using Utilities;

namespace Targets.Chapters.Transitions.Animations
{
	public sealed class AnimatedTransition : ITransition
	{
		private readonly ITransitionAnimationBuilder transitionAnimation;
		private GameObject transitionGameObject;
		private Action transitionCompleteCallback;
		private Animation animation;
		private AnimatedTransitionReceiver receiver;
		private AnimationClip clip;
		
		public AnimatedTransition(ITransitionAnimationBuilder transitionAnimation)
		{
			this.transitionAnimation = transitionAnimation;
		}
		
		public bool PrepareTransition(GameObject transitionGameObject, GameObject behaviorGameObject, Direction direction)
		{
			this.transitionGameObject = transitionGameObject;

			receiver = transitionGameObject.AddComponent<AnimatedTransitionReceiver>();
			receiver.finishedAction = AnimationDone;

			animation = transitionGameObject.GetComponent<Animation>();
			if (animation == null)
			{
				animation = transitionGameObject.AddComponent<Animation>();
			}
			if (animation == null)
			{
				Log.Error(string.Format("Targets.Chapters.Transitions: PrepareTransition: Failed to add animation to {0}.", transitionGameObject != null ? transitionGameObject.name : "null"));
				return false;
			}
			animation.playAutomatically = false;
			animation.cullingType = AnimationCullingType.AlwaysAnimate;

			clip = transitionAnimation.BuildAnimation(transitionGameObject, behaviorGameObject, behaviorGameObject.transform.root.gameObject, direction);

			AnimationEvent endAnimationEvent = new AnimationEvent();
			endAnimationEvent.functionName = "FinishedAnimation";
			// Animation events reach every component on the object that has a matching method, so
			// the receiver's hash code lets only this receiver react.
			endAnimationEvent.intParameter = receiver.GetHashCode();
			endAnimationEvent.time = clip.length;
			clip.AddEvent(endAnimationEvent);

			animation.AddClip(clip, clip.name);
			receiver.stateName = clip.name;
			
			animation.clip = clip;
			return true;
		}

		public void Play(Action transitionCompleteCallback)
		{
			this.transitionCompleteCallback = transitionCompleteCallback;

			transitionAnimation.PrePlayEvent();
			
			animation.enabled = true;
			animation[clip.name].enabled = true;

			animation[clip.name].time = 0f;
			animation[clip.name].speed = 1f;

			animation[clip.name].weight = 1f;
			animation[clip.name].layer = 1;
			animation[clip.name].wrapMode = WrapMode.Default;
			// Sample applies the first frame at once, so the object is in its start pose before
			// the clip advances.
			animation.Sample();
			
			animation.Play(clip.name);
		}

		private void AnimationDone()
		{
			transitionAnimation.PostPlayEvent();

			transitionAnimation.Reset(transitionGameObject);

			animation.RemoveClip(clip.name);
			animation.clip = null;

			UnityEngine.Object.Destroy(receiver);
			receiver = null;
			clip = null;

			animation.enabled = false;
			animation = null;
			
			transitionGameObject = null;

			// The callback is cleared before it runs, so a callback that starts a new Play is not
			// undone.
			Action action = transitionCompleteCallback;
			transitionCompleteCallback = null;
			action();
		}
	}
}
