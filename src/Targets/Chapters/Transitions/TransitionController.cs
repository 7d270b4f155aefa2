/*
 * Coordinates a chapter change: leaving objects transition out, then entering objects transition
 * in, then finishedTransitionAction runs. Activate builds a Transition for each object and starts
 * all their preparations; each reports through TransitionIsReadyToPresent, and playback starts
 * only once all are ready. Each finished object is removed from its list, and an emptied list
 * starts the next stage. A background DelayedCall starts the effects' decompressing indicator if
 * preparation outlasts a delay, and is cancelled once everything is ready.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Targets.Chapters.Data;
using TrackingEffects;
using UnityEngine;
using Utilities;

namespace Targets.Chapters.Transitions
{
	public class TransitionController
	{
		private readonly List<ITransitionable> transitionablesLeaving;
		private readonly List<ITransitionable> transitionablesEntering;
		/// <summary>
		/// Every object from both lists, without duplicates, that has not yet reported ready.
		/// </summary>
		private readonly List<ITransitionable> transitionablesNotReady;
		
		private readonly TransitionType transitionOut;
		private readonly TransitionType transitionIn;
		
		private readonly Action finishedTransitionAction;
		private readonly ExperienceLocation? activateLocation;
		private readonly AExperience.DeactivationReason? deactivationReason;
		private readonly ITrackingEffectsCallbacks effectsCallbacks;
		private DelayedCall currentDelayedCall;
		
		public TransitionController (IEnumerable<ITransitionable> transitionablesLeaving, TransitionType transitionOut, IEnumerable<ITransitionable> transitionablesEntering, TransitionType transitionIn, ExperienceLocation? activateLocation, AExperience.DeactivationReason? deactivationReason, ITrackingEffectsCallbacks effectsCallbacks, Action finishedTransitionAction)
		{
			this.transitionablesLeaving = new List<ITransitionable>(transitionablesLeaving);
			this.transitionablesEntering = new List<ITransitionable>(transitionablesEntering);
			transitionablesNotReady = new List<ITransitionable>(transitionablesLeaving.Union(transitionablesEntering));
			
			this.transitionOut = transitionOut;
			this.transitionIn = transitionIn;
			
			this.activateLocation = activateLocation;
			this.deactivationReason = deactivationReason;
			this.effectsCallbacks = effectsCallbacks;
			// A null finished action becomes a no-op, so it can always be called.
			this.finishedTransitionAction = finishedTransitionAction ?? (() => { });
		}

		/// <summary>
		/// Multicast delegates filled in Activate, holding one Activate call per leaving or
		/// entering Transition.
		/// </summary>
		private event Action playLeaving = DefaultAction;
		private event Action playEntering = DefaultAction;
		private static readonly Action DefaultAction = () => { };
		
		public void Activate()
		{
			// With nothing to move, the finished action runs at once and no Transition is built.
			if (transitionablesLeaving.Count == 0 && transitionablesEntering.Count == 0)
			{
				finishedTransitionAction();
				return;
			}
				
			TransitionConstant constant = new TransitionConstant(Direction.Out, null, deactivationReason, TransitionIsReadyToPresent, LeavingTransitionFinished);
			// StartDelayedCall is added first, so the indicator timer starts before any
			// preparation; with no effects callbacks the chain starts with a no-op.
			Action asyncWorkRoutine = (effectsCallbacks != null) ? StartDelayedCall : DefaultAction;
			
			foreach (ITransitionable transitionable in transitionablesLeaving)
			{
				Transition transitionLoader = Transition.Load(constant, transitionable, GetTransitionFromType(transitionOut));
				if (transitionLoader != null)
				{
					// An object whose Transition fails to load is neither prepared nor played.
					asyncWorkRoutine += transitionLoader.PrepareTransition;
					playLeaving += transitionLoader.Activate;
				}
			}
				
			if (transitionablesEntering.Count != 0)
			{
				constant = new TransitionConstant(Direction.In, activateLocation, null, TransitionIsReadyToPresent, EnteringTransitionFinished);
				foreach (ITransitionable transitionable in transitionablesEntering)
				{
					Transition transitionLoader = Transition.Load(constant, transitionable, GetTransitionFromType(transitionIn));
					if (transitionLoader != null)
					{
						asyncWorkRoutine += transitionLoader.PrepareTransition;
						playEntering += transitionLoader.Activate;
					}
				}
			}
			else
			{
				// just play the finished action if nothing is entering
				playEntering = finishedTransitionAction;
			}
			asyncWorkRoutine();
		}

		
		/// <summary>
		/// Clearing both events makes later readiness or leaving completion play nothing.
		/// finishedTransitionAction itself stays set, so the last entering completion still calls
		/// it.
		/// </summary>
		public void DeActivate()
		{
			playLeaving = DefaultAction;
			playEntering = DefaultAction;
		}
		
		/// <summary>
		/// Runs a callback on a new thread after a delay unless Cancel comes first. The thread
		/// waits on resetThreadEvent for up to the delay. Cancel swaps the callback for a no-op
		/// under callbackLock and sets the event to end the wait early.
		/// </summary>
		private class DelayedCall
		{
			private readonly int millisecondDelay;
			
			private object callbackLock = false;
			private readonly ManualResetEvent resetThreadEvent = new ManualResetEvent(false);
			
			private Action callback;
			private Thread thread;
			
			public DelayedCall(int millisecondDelay, Action callback)
			{
				this.millisecondDelay = millisecondDelay;
				this.callback = callback;

				this.thread = new Thread(ThreadedDelayCall);
				this.thread.Name = "Transition Controller Thread";
				this.thread.Start(this);
			}
			
			private static readonly Action DefaultAction = () => { };
			
			public void Cancel()
			{
				// In order to cancel the call the Thread must be done.
				lock (callbackLock)
				{
					Clear();
				}
				
				// We are really trying to tell the thread to leave, not trying to see if we actually do it reset the event to true, signal immediate end
				resetThreadEvent.Set();
			}
			
			private void Clear()
			{
				callback = DefaultAction;
			}
			
			private static void ThreadedDelayCall(object arguments)
			{
				DelayedCall caller = arguments as DelayedCall;
				
				// Will return when the event is resetted, and not by timer.
				caller.resetThreadEvent.WaitOne(caller.millisecondDelay);
				
				// we no longer care for processing this set of calls, keeps the resetting from causing more calls to be made.
				caller.resetThreadEvent.Reset();

				lock (caller.callbackLock)
				{
					// set the callback to something else on the chance cancel is called while we are in the middle of function.
					Action action = caller.callback;
					// Clearing before invoking makes the callback run at most once, even if Cancel
					// runs later.
					caller.Clear();

					action();
				}
			}
		}
		
		private void StartDelayedCall()
		{
			// Only one delayed call may be pending; a second start is logged and dropped.
			if (currentDelayedCall != null)
			{
				Log.Error("TransitionController: StartDelayedCall: has a call that has not finilized.");
				return;
			}
			
			currentDelayedCall = new DelayedCall(ChapterChangingIndicator.MilliSecondDelay, StartChapterChangeIndicator);
		}
		
		private void StartChapterChangeIndicator()
		{
			// The delayed call fires on its worker thread, so the effects callback is queued to
			// run on the main thread through Loom.
			Loom.QueueOnMainThread(() =>
           	{
				if (effectsCallbacks != null)
				{
					effectsCallbacks.ChapterStartedDecompressing();
				}
				else
				{
					Log.Warning("TransitionController: StartChapterChangeIndicator: Lost access to the effects callback.");
				}
           	});
		}
		
		/// <summary>
		/// Empties all three lists, stops any pending delayed call and tells the effects that
		/// decompressing is over.
		/// </summary>
		public void CleanupForEarlyExit()
		{
			transitionablesLeaving.Clear();
			transitionablesEntering.Clear();
			transitionablesNotReady.Clear();
			
			if (currentDelayedCall != null)
			{
				currentDelayedCall.Cancel();
				currentDelayedCall = null;
			}
			
			if (effectsCallbacks != null)
			{
				effectsCallbacks.ChapterDoneDecompressing();
			}
		}

		/// <summary>
		/// Each call makes a new ITransition and a new builder, so no builder state is shared
		/// between objects. An unknown type gives null, which makes Transition.Load fail.
		/// </summary>
		private ITransition GetTransitionFromType(TransitionType type)
		{
			switch (type)
			{
			case TransitionType.None:
				return new Generic.GenericTransition();
			
			case TransitionType.Slide:
				return new Procedural.ProceduralTransition(new Procedural.SlideTransition());

			case TransitionType.Scale:
				return new Animations.AnimatedTransition(new Animations.ScaleTransition());

			case TransitionType.Flip:
				return new Animations.AnimatedTransition(new Animations.FlipTransition());

			default:
				Log.Warning(string.Format(
					"Targets.Chapters.Transitions.TransitionController: GetTransitionFromType: Cannot generate a transition for unhandled case of type \"{0}\".",
					type));
				return null;
			}
		}

		private void TransitionIsReadyToPresent(ITransitionable transitionable)
		{
			// Reports from objects that are not waiting, including repeats, are logged and
			// ignored.
			if (!transitionablesNotReady.Remove(transitionable))
			{
				Log.Warning(string.Format(
					"Targets.Chapters.Transitions.TransitionController: TransitionIsReadyToPresent: Was not waiting for this experience named {0}.",
					transitionable.name));
				return;
			}
			
			if (transitionablesNotReady.Count == 0)
			{
				// Cancel the delayed back, we have finished.
				if (currentDelayedCall != null)
				{
					currentDelayedCall.Cancel();
					currentDelayedCall = null;
				}

				if (effectsCallbacks != null)
				{
					effectsCallbacks.ChapterDoneDecompressing();
				}
				
				// Leaving objects play first; entering ones start only once every leaving one has
				// finished.
				if (transitionablesLeaving.Count > 0)
				{
					playLeaving();
				}
				else
				{
					playEntering();
				}
			}
		}

		private void LeavingTransitionFinished(ITransitionable transitionable)
		{
			if (transitionable == null)
			{
				Log.Error("Targets.Chapters.Transitions.TransitionController: OutroFinished: Finished experience was null");
				return;
			}

			RemoveTranstion(transitionable, transitionablesLeaving, playEntering);
		}

		private void EnteringTransitionFinished(ITransitionable transitionable)
		{
			if (transitionable == null)
			{
				Log.Error("Targets.Chapters.Transitions.TransitionController: IntroFinished: Finished experience was null");
				return;
			}

			RemoveTranstion(transitionable, transitionablesEntering, finishedTransitionAction);
		}

		/// <summary>
		/// Removes the object and runs finishedAction when the list is empty. With two leaving
		/// objects, the first completion leaves one in the list and does nothing; the second
		/// empties the list and starts the next stage.
		/// </summary>
		private static void RemoveTranstion(ITransitionable transitionable, List<ITransitionable> experienceList, Action finishedAction)
		{
			experienceList.Remove(transitionable);
			if (experienceList.Count == 0 && finishedAction != null)
			{
				finishedAction();
			}
		}
	}
}
