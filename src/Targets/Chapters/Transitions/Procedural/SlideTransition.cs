/*
 * Prepares a SlideBehavior that moves an object between its place relative to the target and a
 * point just past a side of the camera's view. Build casts rays along the object's positive and
 * negative right vector from its bounds centre against the left, right, bottom and top frustum
 * planes, and keeps the nearest hit. It then sets the behavior's start and end transforms and
 * offsets. Play uses the behavior that Build stores, so Build has to run first.
 */
using Targets.Chapters.Transitions.Procedural.Behaviors;
using UnityEngine;
using Utilities;

namespace Targets.Chapters.Transitions.Procedural
{
	public class SlideTransition : ITransitionProceduralBuilder
	{
		private SlideBehavior slideBehavior;

		public SlideTransition()
		{

		}

		public bool Build(GameObject transitionGameObject, GameObject behaviorGameObject, GameObject targetGameObject, Direction direction)
		{
			// A new SlideBehavior is added on every Build call.
			slideBehavior = transitionGameObject.AddComponent<SlideBehavior>();

			Camera cam = ApplicationManager.ObjectCamera;
			if (cam == null)
			{
				Log.Warning("Targets.Chapters.Transitions.Procedural.SlideTransition: Build: Could not locate the object camera, reverting to main camera.");
				cam = Camera.main;
			}

			Vector3 diffOffset = Vector3.zero;
			Bounds? bounds = null;
			TransitionUtilitiy.GetRenereringBounds(behaviorGameObject, targetGameObject, out bounds, Space.World);
			float bestAxisSize = 0f;
			if (bounds.HasValue)
			{
				bestAxisSize = Mathf.Max(bounds.Value.size.x, bounds.Value.size.y, bounds.Value.size.z);
				// The offset from the object's pivot to its bounds centre, so that rays start from
				// the visual centre.
				diffOffset = bounds.Value.center - transitionGameObject.transform.position;
			}

			Plane[] cameraPlanes = GeometryUtility.CalculateFrustumPlanes(cam);
			Vector3[] directions =
			{
				transitionGameObject.transform.right,
				-transitionGameObject.transform.right,
			};

			Plane? targetPlane = null;
			Vector3 direction_targetPlane = directions[0];
			float distToPlane = float.PositiveInfinity;
			Vector3 intersection = Vector3.zero;

			Ray ray = new Ray(transitionGameObject.transform.position + diffOffset, direction_targetPlane);
			bool hasAttempted = true;

			const int frustumSides = 4; // Left, Right, Bottom, Top
			for (int i = 0; i < frustumSides; i++)
			{
				Plane plane = cameraPlanes[i];

				foreach (Vector3 rayDirection in directions)
				{
					ray.direction = rayDirection;
					// The first pass accepts only planes the ray heads toward, with a dot above
					// 0.45; the second pass, when hasAttempted is false, accepts every plane.
					if (Vector3.Dot(ray.direction.normalized, -plane.normal.normalized) > 0.45f || !hasAttempted)
					{
						ray.direction *= 1000;

						float distance;
						if (!plane.Raycast(ray, out distance))
						{
							continue;
						}

						// Pushes the target half the bounds' largest size past the plane, so the
						// object clears the edge of the view; e.g. a hit at 5 with a largest size
						// of 2 becomes 6.
						distance += bestAxisSize * 0.5f;
						if (distance < distToPlane)
						{
							targetPlane = plane;
							direction_targetPlane = rayDirection;
							distToPlane = distance;
							// Stored relative to the camera position, to be paired with the camera
							// transform as an offset.
							intersection = ray.GetPoint(distToPlane) - cam.transform.position;
						}
					}
				}

				// If the first pass found nothing, setting i to -1 restarts the loop at plane 0
				// for one unfiltered pass; after that, hasAttempted is false, so no third pass
				// runs.
				if (i == frustumSides - 1 && !targetPlane.HasValue && hasAttempted)
				{
					Log.Warning("Targets.Chapters.Transitions.Procedural.SlideTransition: Build: Could not locate a plane facing the transitionables left or right, check all sides.");
					hasAttempted = false;
					i = -1;
				}
			}

			if (!targetPlane.HasValue)
			{
				Log.Warning("Targets.Chapters.Transitions.Procedural.SlideTransition: Build: Could not locate any spots on camera to slide to.");
			}

			bool isIn = direction == Direction.In;
			// In pairs the camera with the intersection offset at the start, and the target with
			// the object's current offset from it at the end; Out swaps the ends. If no plane was
			// hit, the intersection stays zero.
			slideBehavior.startTransform = isIn ? cam.transform : targetGameObject.transform;
			slideBehavior.endTransform = isIn ? targetGameObject.transform : cam.transform;
			slideBehavior.startOffset = isIn ? intersection : (transitionGameObject.transform.position - targetGameObject.transform.position);
			slideBehavior.endOffset = isIn ? (transitionGameObject.transform.position - targetGameObject.transform.position) : intersection;

			return true;
		}

		public bool Play(System.Action doneCallback)
		{
			return slideBehavior.Play(doneCallback);
		}

		enum FrustumSide
		{
			Left = 0,
			Right,
			Bottom,
			Up,
			Near,
			Far
		};
	}
}
