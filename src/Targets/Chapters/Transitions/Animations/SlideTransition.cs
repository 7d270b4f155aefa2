/*
 * Builds a clip that slides an object in from, or out to, a point just outside the object camera's
 * view along the target's left-right axis. GetOffScreenPosition takes the behavior object's world
 * bounds and finds its farthest corner in each horizontal direction. It casts a ray from each
 * corner toward the frustum side that ray faces, and the closer hit becomes the off-screen point.
 * BuildAnimation then keys localPosition between that point and the object's current local
 * position over 0.38196602 seconds. When there are no hits, the object's own position is used;
 * when an input is null, zero is used.
 */
using System.Collections.Generic;
using Debugs;
using UnityEngine;
using Utilities;

namespace Targets.Chapters.Transitions.Animations
{
	public class SlideTransition : ITransitionAnimationBuilder
	{
		public SlideTransition()
		{

		}

		public AnimationClip BuildAnimation(GameObject transitionGameObject, GameObject behaviorGameObject, GameObject targetGameObject, Direction direction)
		{
			// The world point is put into targetGameObject's local space, which matches the
			// localPosition curves when the target is the transition object's parent.
			Vector3 position = targetGameObject.transform.InverseTransformPoint(GetOffScreenPosition(transitionGameObject, behaviorGameObject, targetGameObject));

			AnimationClip clip = new AnimationClip();
			clip.name = "slideTransition " + direction;
			clip.wrapMode = WrapMode.Default;

			for (int i = 0; i < 3; i++)
			{
				float desiredPosition = transitionGameObject.transform.localPosition[i];

				List<Keyframe> keyframes = new List<Keyframe>();

				// In starts off-screen and ends at the current local position; Out runs the other
				// way.
				Keyframe keyFrame = new Keyframe(0, direction == Direction.In ? position[i] : desiredPosition);
				keyFrame.outTangent = keyFrame.inTangent = 0f;
				keyframes.Add(keyFrame);

				const float overTime = 0.38196602f;
				keyFrame = new Keyframe(overTime, direction == Direction.In ? desiredPosition : position[i]);
				keyframes.Add(keyFrame);

				clip.SetCurve(string.Empty, typeof(Transform), string.Format("localPosition.{0}", (char)('x' + i)), new AnimationCurve(keyframes.ToArray()));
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

		private static Vector3 GetOffScreenPosition(GameObject transitionGameObject, GameObject behaviorGameObject, GameObject targetGameObject)
		{
			if (transitionGameObject == null)
			{
				Log.Error("Targets.Chapters.Transitions.Animations.SlideTransition: GetOffScreenPosition: Supplied transitionGameObject was invalid.");
				return Vector3.zero;
			}

			if (behaviorGameObject == null)
			{
				Log.Error("Targets.Chapters.Transitions.Animations.SlideTransition: GetOffScreenPosition: Supplied behaviorGameObject was invalid.");
				return Vector3.zero;
			}

			if (targetGameObject == null)
			{
				Log.Error("Targets.Chapters.Transitions.Animations.SlideTransition: GetOffScreenPosition: Supplied targetGameObject was invalid.");
				return Vector3.zero;
			}

			// Used when neither ray hits: the object's own world position, which leaves the slide
			// standing still.
			Vector3 position = transitionGameObject.transform.position;

			Vector3 directionLeft = -targetGameObject.transform.right;
			Vector3 directionRight = targetGameObject.transform.right;

			Vector3 furthestLeft, furthestRight;
			GetFurthestPointOnObjectInDirections(behaviorGameObject, targetGameObject, directionLeft, directionRight, out furthestLeft, out furthestRight);

			float? directionLeftDist;
			Vector3? directionLeftIntersection;
			// As written, the left-most corner is cast rightward and the right-most corner
			// leftward.
			FindIntersect(furthestLeft, directionRight, out directionLeftDist, out directionLeftIntersection);

			float? directionRightDist;
			Vector3? directionRightIntersection;
			FindIntersect(furthestRight, directionLeft, out directionRightDist, out directionRightIntersection);

			if (directionLeftDist.HasValue && directionRightDist.HasValue)
			{
				// The shorter ray wins; e.g. hits at 3 and 7 units pick the first intersection.
				position = directionLeftDist.Value < directionRightDist.Value ? directionLeftIntersection.Value : directionRightIntersection.Value;
			}
			else if (directionLeftDist.HasValue)
			{
				position = directionLeftIntersection.Value;
			}
			else if (directionRightDist.HasValue)
			{
				position = directionRightIntersection.Value;
			}

			return position;
		}

		/// <summary>
		/// Picks the one frustum plane whose inward normal points most against the direction, which
		/// is the side the ray heads toward, then raycasts to it. On failure both outputs stay
		/// null, and callers read the outputs rather than the return value.
		/// </summary>
		private static bool FindIntersect(Vector3 position, Vector3 direction, out float? distFromPlane, out Vector3? planeIntersection)
		{
			distFromPlane = null;
			planeIntersection = null;

			Camera cam = ApplicationManager.ObjectCamera;
			Plane[] cameraPlanes = GeometryUtility.CalculateFrustumPlanes(cam);

			// Normalize direction vector
			direction = direction.normalized;

			Plane? directionIntersectionPlane = null;
			float? direction_intersectionPlaneDot = null;
			foreach (Plane plane in cameraPlanes)
			{
				// For example, direction (1,0,0) against a plane with inward normal (-1,0,0) gives
				// a dot of 1, the highest possible, so that plane is chosen.
				float dot = Vector3.Dot(-direction, plane.normal);
				if (!direction_intersectionPlaneDot.HasValue || dot > direction_intersectionPlaneDot.Value)
				{
					direction_intersectionPlaneDot = dot;
					directionIntersectionPlane = plane;
				}
			}

			if (!direction_intersectionPlaneDot.HasValue)
			{
				return false;
			}

			Ray ray = new Ray(position, direction);
			float distToPlane;
			// Plane.Raycast returns false when the ray is parallel to the plane or the plane lies
			// behind the ray's origin.
			if (!directionIntersectionPlane.Value.Raycast(ray, out distToPlane))
			{
				Log.Warning("Targets.Chapters.Transitions.Animations.SlideTransition: FindIntersect: Raycast failed, this should not happen, check math!");
				return false;
			}

			distFromPlane = distToPlane;
			// Because the ray direction is normalized, the distance is in world units.
			planeIntersection = ray.GetPoint(distToPlane);

			return true;
		}

		private static void GetFurthestPointOnObjectInDirections(GameObject behaviorGameObject, GameObject targetGameObject, Vector3 directionLeft, Vector3 directionRight, out Vector3 furthestLeft, out Vector3 furthestRight)
		{
			furthestLeft = furthestRight = Vector3.zero;

			if (behaviorGameObject == null)
			{
				Log.Error("Targets.Chapters.Transitions.Animations.SlideTransition: GetFurthestPointOnObjectInDirection: Supplied behaviorGameObject was invalid.");
				return;
			}

			// If no bounds are found, both points stay at the behavior object's position.
			furthestLeft = furthestRight = behaviorGameObject.transform.position;

			Bounds? bounds = null;
			TransitionUtilitiy.GetRenereringBounds(behaviorGameObject, targetGameObject, out bounds, Space.World);
			if (!bounds.HasValue)
			{
				return;
			}

			Vector3 min = bounds.Value.min;
			Vector3 max = bounds.Value.max;

			furthestLeft = CalculateFurthestFromMinMax(directionLeft, min, max);
			furthestRight = CalculateFurthestFromMinMax(directionRight, min, max);
		}

		/// <summary>
		/// Per axis, a negative direction component picks min, and anything else, zero included,
		/// picks max; e.g. direction (-1,0,0) with min (-1,-2,-3) and max (1,2,3) gives (-1,2,3).
		/// </summary>
		private static Vector3 CalculateFurthestFromMinMax(Vector3 direction, Vector3 min, Vector3 max)
		{
			return new Vector3(
				direction.x < 0 ? min.x : max.x,
				direction.y < 0 ? min.y : max.y,
				direction.z < 0 ? min.z : max.z);
		}
	}
}
