/*
 * Builds a flip clip that swings an object half a turn about the target's right axis, around a
 * pivot under the experience. BuildAnimation keys the local position and rotation 21 times while
 * the target's rotation is held at identity, and it also creates a depth mask cube at the flipped
 * position. AnimatedTransition then calls PrePlayEvent to show the mask. After playback,
 * PostPlayEvent destroys the mask and Reset is applied to the animated object.
 */
using UnityEngine;
using Utilities;

namespace Targets.Chapters.Transitions.Animations
{
	public class FlipTransition : ITransitionAnimationBuilder
	{
		private const float DEPTH_TRIGGER_SCALE = 1.1f;

		// 20 frames means this is a very smooth animation
		private const int FRAME_COUNT = 20;
		private const float FRAME_STEP = 0.05f;
		private const float ROTATION_ANGLES = 180f;

		private const float THE_INVERSE_GOLDEN_NUMBER = 0.618034f;

		/// <summary>
		/// The clip lasts about 0.618 seconds. Each of the 20 steps is therefore 0.618034 / 20,
		/// about 0.0309 seconds, and turns 180 / 20 = 9 degrees.
		/// </summary>
		private const float ANIMATION_LENGTH = THE_INVERSE_GOLDEN_NUMBER;
		private const float ANIMATION_STEP = ANIMATION_LENGTH / FRAME_COUNT;
		private const float ROTATION_STEP = ROTATION_ANGLES / FRAME_COUNT;
		
		/// <summary>
		/// BuildDepthMask creates this and PostPlayEvent destroys it; it stays null when the
		/// experience had no bounds.
		/// </summary>
		private GameObject depthMask;
		
		public FlipTransition()
		{
		}
		
		/// <summary>
		/// Each value indexes one keyframe array and one animated curve; Total is the count, 7.
		/// </summary>
		enum AnimationCurveProperties
		{
			PositionX,
			PositionY,
			PositionZ,
			RotationX,
			RotationY,
			RotationZ,
			RotationW,

			Total,
		}
		
		public AnimationClip BuildAnimation(GameObject goTransition, GameObject goExperience, GameObject goTarget, Direction direction)
		{
			Transform tTransition = goTransition.transform;

			Transform tExperience = goExperience.transform;

			Transform tTarget = goTarget.transform;
			Quaternion originalTargetRotation = tTarget.rotation;
			// With identity rotation, tTarget.right is the world X axis, so the flip axis and the
			// offsets below are measured in the target's neutral pose.
			tTarget.rotation = Quaternion.identity;
			Vector3 pivotPoint = tExperience.position;
			Vector3 size = CalculateSize(goExperience, goTarget);

			// Lowers the pivot from the experience's position to the bottom of its world bounds;
			// with zero size it stays at the experience position.
			pivotPoint.y -= size.y * 0.5f;

			Vector3 toExperiencePivotPointFromExperience = pivotPoint - tExperience.position;

			Vector3 toExperienceBottomFromTarget = pivotPoint - tTarget.position;
			// Because of this clamp, the flip pivot keeps the target's x and z and takes the lower
			// of the two heights. With the target at y 0 and the bounds bottom at y -0.5 the pivot
			// is at y -0.5; with the bottom at y 0.3 it is at the target's y 0.
			if (toExperienceBottomFromTarget.y < 0f)
			{
				toExperienceBottomFromTarget.y = 0f;
			}

			Vector3 experiencePivotPoint = pivotPoint - toExperienceBottomFromTarget;

			// This is not used in the animation, however its parent is. So mask with it.
			// It sets in motion the suttle depth mask effects.
			BuildDepthMask(experiencePivotPoint, size, tExperience, tTarget, string.Format("{0} depth mask", goExperience.name));

			Vector3 toTargetFromBottom = tTarget.position - pivotPoint;
			
			Keyframe[][] keyFrameArraysArray = GenerateKeyFrameArrays();

			float time = 0f;
			// For In the angle runs 180, 171, and so on down to 0 at the last key; for Out it
			// starts at 1 and rises by 9 to 181.
			float rotation = (direction == Direction.In ? ROTATION_ANGLES : 1f);
			float rotationStep = ROTATION_STEP * (direction == Direction.In ? -1f : 1f);
			Quaternion localRotation = Quaternion.AngleAxis(rotation, tTarget.right);
			// This is the experience position swung around the pivot by the current angle;
			// GetTransitionPosition turns it into a local position of the transition object.
			Vector3 localPosition = Vector3Extensions.RotatePointAroundPivot(tExperience.position, experiencePivotPoint, localRotation);

			for (int i = 0; i < FRAME_COUNT; ++i)
			{
				SetKeyFrames(keyFrameArraysArray, i, time, GetTransitionPosition(tTransition, localRotation, localPosition, toExperiencePivotPointFromExperience, toTargetFromBottom), localRotation);
				
				rotation += rotationStep;
				localRotation = Quaternion.AngleAxis(rotation, tTarget.right);
				localPosition = Vector3Extensions.RotatePointAroundPivot(tExperience.position, experiencePivotPoint, localRotation);
				
				time += ANIMATION_STEP;
			}

			// The extra key at index 20 closes the clip at 20 steps, the full length, with the
			// final angle.
			SetKeyFrames(keyFrameArraysArray, FRAME_COUNT, time, GetTransitionPosition(tTransition, localRotation, localPosition, toExperiencePivotPointFromExperience, toTargetFromBottom), localRotation);

			AnimationClip clip = new AnimationClip();
			SetLocalPosition(clip,
			                 new AnimationCurve(keyFrameArraysArray[(int)AnimationCurveProperties.PositionX]),
			                 new AnimationCurve(keyFrameArraysArray[(int)AnimationCurveProperties.PositionY]),
			                 new AnimationCurve(keyFrameArraysArray[(int)AnimationCurveProperties.PositionZ]));

			SetLocalRotation(clip,
			                 new AnimationCurve(keyFrameArraysArray[(int)AnimationCurveProperties.RotationX]),
			                 new AnimationCurve(keyFrameArraysArray[(int)AnimationCurveProperties.RotationY]),
			                 new AnimationCurve(keyFrameArraysArray[(int)AnimationCurveProperties.RotationZ]),
			                 new AnimationCurve(keyFrameArraysArray[(int)AnimationCurveProperties.RotationW]));
			
			// Since we are using the target for the pivot calculations we must set its rotation back in time, once we are done the animation is fixed in time.
			tTarget.rotation = originalTargetRotation;

			return clip;
		}

		public void Reset(GameObject go)
		{
			// AnimatedTransition calls this after PostPlayEvent and before the clip is removed
			// from the object.
			go.transform.MakeLocalIdentity();
		}

		public void PrePlayEvent()
		{			// Allow them to show
			if (depthMask != null)
			{
				depthMask.SetActive(true);
			}
		}

		public void PostPlayEvent()
		{
			if (depthMask != null)
			{
				// clean up the experience, so that it is no longer dependent on the depth mask.
				UnityEngine.Object.Destroy(depthMask);
				depthMask = null;
			}
		}

		/// <summary>
		/// Returns 7 arrays of 21 keys: one array per curve property, with one key per step plus
		/// the closing key.
		/// </summary>
		private Keyframe[][] GenerateKeyFrameArrays()
		{
			int animationCurvePropertyCount = (int)AnimationCurveProperties.Total;
			Keyframe[][] allKeyFrames = new Keyframe[animationCurvePropertyCount][];
			for (int i = 0; i < animationCurvePropertyCount; ++i)
			{
				allKeyFrames[i] = new Keyframe[FRAME_COUNT + 1]; // + 1 to include step and line to position 0.
			}
			return allKeyFrames;
		}

		private Vector3 CalculateSize(GameObject goExperience, GameObject goTarget)
		{
			Bounds? bounds;
			TransitionUtilitiy.GetRenereringBounds(goExperience, goTarget, out bounds, Space.World);
			if (bounds.HasValue)
			{
				return bounds.Value.size;
			}

			return Vector3.zero;
		}

		/// <summary>
		/// Rotates the offsets to the bounds bottom and on to the target by the frame's rotation,
		/// and adds them to the swung experience position. It then converts the result into the
		/// local space of tTransition as that transform stands when the clip is built.
		/// </summary>
		private Vector3 GetTransitionPosition(Transform tTransition, Quaternion experienceRotation, Vector3 experiencePosition, Vector3 toExperienceBottomFromExperience, Vector3 toTargetFromBottom)
		{
			Vector3 experienceBottomFromExperience = experienceRotation * toExperienceBottomFromExperience;

			Vector3 experienceBottom = experiencePosition + experienceBottomFromExperience;

			return tTransition.InverseTransformPoint(experienceBottom + experienceRotation * toTargetFromBottom);
		}

		/// <summary>
		/// Writes one key per curve at the same time, so the seven curves stay in step.
		/// </summary>
		private void SetKeyFrames(Keyframe[][] keyFrames, int index, float time, Vector3 localPosition, Quaternion localRotation)
		{
			keyFrames[(int)AnimationCurveProperties.PositionX][index] = new Keyframe(time, localPosition.x);
			keyFrames[(int)AnimationCurveProperties.PositionY][index] = new Keyframe(time, localPosition.y);
			keyFrames[(int)AnimationCurveProperties.PositionZ][index] = new Keyframe(time, localPosition.z);
			
			keyFrames[(int)AnimationCurveProperties.RotationX][index] = new Keyframe(time, localRotation.x);
			keyFrames[(int)AnimationCurveProperties.RotationY][index] = new Keyframe(time, localRotation.y);
			keyFrames[(int)AnimationCurveProperties.RotationZ][index] = new Keyframe(time, localRotation.z);
			keyFrames[(int)AnimationCurveProperties.RotationW][index] = new Keyframe(time, localRotation.w);
		}
		
		private void SetLocalPosition(AnimationClip clip, AnimationCurve localPositionCurveX, AnimationCurve localPositionCurveY, AnimationCurve localPositionCurveZ)
		{
			// I hate this type of indirect dependancy, but it seems to be the only way
			string xName = "localPosition.x", yName = "localPosition.y", zName = "localPosition.z";

			// An empty path animates the Transform of the object that plays the clip.
			clip.SetCurve(string.Empty, typeof(Transform), xName, localPositionCurveX);
			clip.SetCurve(string.Empty, typeof(Transform), yName, localPositionCurveY);
			clip.SetCurve(string.Empty, typeof(Transform), zName, localPositionCurveZ);
		}

		private void SetLocalRotation(AnimationClip clip, AnimationCurve localRotationCurveX, AnimationCurve localRotationCurveY, AnimationCurve localRotationCurveZ, AnimationCurve localRotationCurveW)
		{
			// I hate this type of indirect dependancy, but it seems to be the only way
			string xName = "localRotation.x", yName = "localRotation.y", zName = "localRotation.z", wName = "localRotation.w";

			clip.SetCurve(string.Empty, typeof(Transform), xName, localRotationCurveX);
			clip.SetCurve(string.Empty, typeof(Transform), yName, localRotationCurveY);
			clip.SetCurve(string.Empty, typeof(Transform), zName, localRotationCurveZ);
			clip.SetCurve(string.Empty, typeof(Transform), wName, localRotationCurveW);
		}
		
		private void BuildDepthMask(Vector3 experiencePivotPoint, Vector3 size, Transform tExperience, Transform tTarget, string name)
		{
			// Zero size means no renderer bounds were found, so no mask is made.
			if (size == Vector3.zero)
			{
				return;
			}

			depthMask = GameObject.CreatePrimitive(PrimitiveType.Cube);
			// The collider is removed at once so the mask takes no part in physics.
			if (depthMask.collider != null)
			{
				depthMask.collider.isTrigger = true;
				UnityEngine.Object.DestroyImmediate(depthMask.collider);
			}

			Transform tDepthMask = depthMask.transform;
			depthMask.name = name;

			// The mask is ten percent larger than the experience bounds on each axis. The parent
			// set next keeps this world scale, since setting Transform.parent preserves the world
			// transform.
			tDepthMask.localScale = (size * DEPTH_TRIGGER_SCALE);

			tDepthMask.parent = tTarget;
			tDepthMask.localRotation = Quaternion.identity;
			
			Quaternion localRotation = Quaternion.AngleAxis(ROTATION_ANGLES, tTarget.right);
			// The mask is placed where the experience ends up after a half turn about the pivot.
			depthMask.transform.position = Vector3Extensions.RotatePointAroundPivot(tExperience.position, experiencePivotPoint, localRotation);
			
			MeshRenderer r = depthMask.GetComponent<MeshRenderer>();
			Shader depthMaskShader = Shader.Find("GaldarixDepthMask");
			// The mask gets one new material made from the shader found by name.
			r.materials = new Material[] { new Material(depthMaskShader) };
		}
	}
}
