/*
 * Wraps a procedural builder as a transition. PrepareTransition builds the builder with the
 * transition object's scene root as the target, and Play routes completion through FinishedPlay.
 * If the builder reports that nothing was played, completion fires at once instead of waiting.
 */
using System;
using UnityEngine;

namespace Targets.Chapters.Transitions.Procedural
{
	public sealed class ProceduralTransition : ITransition
	{
		private readonly ITransitionProceduralBuilder transitionProcedural;
		private Action transitionCompleteCallback;
			
		public ProceduralTransition(ITransitionProceduralBuilder transitionProcedural)
		{
			this.transitionProcedural = transitionProcedural;
		}

		public bool PrepareTransition(GameObject transitionGameObject, GameObject behaviorGameObject, Direction direction)
		{
			return transitionProcedural.Build(transitionGameObject, behaviorGameObject, transitionGameObject.transform.root.gameObject, direction);
		}

		public void Play(Action transitionCompleteCallback)
		{
			// Stored before playback starts, because FinishedPlay reads this field and the builder
			// may call it back.
			this.transitionCompleteCallback = transitionCompleteCallback;

			bool wasPlayed = transitionProcedural.Play(FinishedPlay);
			if (!wasPlayed)
			{
				FinishedPlay();
			}
		}

		private void FinishedPlay()
		{
			transitionCompleteCallback();
		}
	}
}
