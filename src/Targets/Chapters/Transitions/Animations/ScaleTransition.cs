/*
 * Builds a clip that scales an object from zero up to its current local scale for In, or from that
 * scale down to zero for Out, over 0.38196602 seconds, using one two-key curve per axis.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Targets.Chapters.Transitions.Animations
{
	public class ScaleTransition : ITransitionAnimationBuilder
	{
		public ScaleTransition()
		{

		}

		public AnimationClip BuildAnimation(GameObject transitionGameObject, GameObject behaviorGameObject, GameObject targetGameObject, Direction direction)
		{
			AnimationClip clip = new AnimationClip();
			clip.name = "scaleTransition " + direction;
			clip.wrapMode = WrapMode.Default;

			for (int i = 0; i < 3; i++)
			{
				// Read once when the clip is built, so the clip targets whatever scale the object
				// has at that moment.
				float desiredScale = transitionGameObject.transform.localScale[i];

				List<Keyframe> keyframes = new List<Keyframe>();

				Keyframe keyFrame = new Keyframe(0, direction == Direction.In ? 0 : desiredScale);
				// Flat tangents on the first key make the change ease out of its start.
				keyFrame.outTangent = keyFrame.inTangent = 0f;
				keyframes.Add(keyFrame);

				const float overTime = 0.38196602f;
				keyFrame = new Keyframe(overTime, direction == Direction.In ? desiredScale : 0);
				keyframes.Add(keyFrame);

				clip.SetCurve(string.Empty, typeof(Transform), string.Format("localScale.{0}", (char)('x' + i)), new AnimationCurve(keyframes.ToArray()));
			}

			return clip;
		}

		public void Reset(GameObject go)
		{
			go.transform.MakeLocalIdentity();
		}

		public void PrePlayEvent()
		{
		}

		public void PostPlayEvent()
		{
		}
	}
}
