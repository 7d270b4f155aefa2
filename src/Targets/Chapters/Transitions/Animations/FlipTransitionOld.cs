/*
 * Builds a two-second AnimationClip that swings an object a quarter turn about a pivot below its
 * rendering bounds, keyframing localPosition and localRotation. BuildAnimation records the parent
 * and the starting local rotation in fields. When bounds are found, it derives a pivot and a
 * rotation axis from the parent's forward and the object's down vector, and draws debug spheres at
 * the bounds corners. Both values are then handed to BuildPrositionCurve and BuildRotationCurve.
 * Without bounds, the pivot and axis stay zero. Reset restores startPosition and startRotation, so
 * it reflects the most recent BuildAnimation call.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Targets.Chapters.Transitions.Animations
{
	public class FlipTransitionOld : ITransitionAnimationBuilder
	{
		/// <summary>
		/// Overwritten on each BuildAnimation call and used as the parent of the debug spheres.
		/// </summary>
		private Transform goParent;
		private Bounds? bounds;
		/// <summary>
		/// Only its initial zero value is used, both as the start of the position curve and by
		/// Reset.
		/// </summary>
		private Vector3 startPosition = Vector3.zero;
		private Quaternion startRotation = Quaternion.identity;

		public FlipTransitionOld()
		{

		}

		public AnimationClip BuildAnimation(GameObject transitionGameObject, GameObject behaviorGameObject, GameObject targetGameObject, Direction direction)
		{
			Transform transform = transitionGameObject.transform;
			goParent = transform.parent;

			Vector3 pivot = Vector3.zero;
			Vector3 angles = Vector3.zero;

			// Both start at the object's current local rotation; endRot changes only when bounds
			// are found, otherwise the rotation curve holds still.
			Quaternion endRot = startRotation = transform.localRotation;

			TransitionUtilitiy.GetRenereringBounds(transitionGameObject, targetGameObject, out bounds, Space.Self);
			if (bounds.HasValue)
			{
				pivot = GetPivot(bounds.Value);
				Vector3 v1 = goParent.forward;
				Vector3 v2 = -transform.up;
				// The axis is perpendicular to both the parent's forward and the object's down
				// vector; e.g. forward (0,0,1) and down (0,-1,0) give (1,0,0).
				angles = Vector3.Cross(v1, v2).normalized;
				// A quarter turn about the axis, applied on top of the start rotation.
				endRot = Quaternion.AngleAxis(90f, angles) * startRotation;

				DrawPoints(bounds.Value, goParent, transitionGameObject.name);
				// The second set shows the corners after RotatePointAroundPivot with Euler angles
				// axis*90, drawn magenta next to the blue unrotated set.
				DrawPoints(bounds.Value, goParent, transitionGameObject.name + " ROTATED", true, pivot, angles * 90);

				BuildDepthMaskBox();
			}

			AnimationClip clip = new AnimationClip();
			clip.name = "scaleTransition " + direction;
			clip.wrapMode = WrapMode.Default;

			const float curvelength = 2.0f;
			const int steps = 20;
			// Debug logging of every position key is switched on only for the object named
			// "Chapter 1(Clone)".
			BuildPrositionCurve(ref clip, startPosition, pivot, curvelength, steps, angles, 0, 90, direction, goParent, transitionGameObject.name == "Chapter 1(Clone)");
			BuildRotationCurve(ref clip, startRotation, endRot, curvelength, steps, direction, false);

			return clip;
		}

		public void Reset(GameObject go)
		{
			go.transform.localPosition = startPosition;
			go.transform.localRotation = startRotation;
		}

		public void PrePlayEvent()
		{
		}

		public void PostPlayEvent()
		{
		}

		/// <summary>
		/// For each key, pct is traveled/curveLength, reversed for In. The start point is first
		/// rotated back by the part of the quarter turn still remaining, then rotated about the
		/// pivot by angles*Lerp(start,end,pct) in Euler degrees. At pct 1 the first rotation is
		/// identity and the point is fully swung; at pct 0 the pivot rotation is zero.
		/// </summary>
		private static void BuildPrositionCurve(ref AnimationClip clip, Vector3 startValue, Vector3 pivotPoint, float curveLength, int steps, Vector3 angles, float start, float end, Direction direction, Transform goParent, bool debug)
		{
			List<Keyframe>[] keyframes = {
				new List<Keyframe>(),
				new List<Keyframe>(),
				new List<Keyframe>()
			};
			// Time advances by curveLength/steps per key, so the keys run up to curveLength and pct
			// reaches 1.0.
			float stepLength = curveLength / steps;
			float traveled = 0;
			for (float i = 0; i < steps; i++)
			{
				// The first key falls at stepLength (0.1 s for 2 s and 20 steps), so the curve has
				// no key at time 0 and its first pct is 0.05.
				traveled = Mathf.Min(traveled + stepLength, curveLength);
				float pct = (traveled / curveLength);
				if (direction == Direction.In)
				{
					pct = 1.0f - pct;
				}
				Quaternion quate2 = Quaternion.Slerp(Quaternion.identity, Quaternion.AngleAxis(90f, angles), 1.0f - pct);
				Vector3 p2 = (Quaternion.Inverse(quate2) * startValue);
				Vector3 current = RotatePointAroundPivot(p2, pivotPoint, angles * Mathf.Lerp(start, end, pct));

				if (debug)
				{
					Utilities.Log.Warning(string.Format("CUR: current={0}, startPosition={1}, pivotPoint={2}, angles={3}", current, startValue, pivotPoint, angles * Mathf.Lerp(start, end, pct)));
				}

				// Each key is split into its three components at the same time, and the three
				// lists become the x, y and z curves.
				for (int j = 0; j < 3; j++)
				{
					Keyframe curveKeyframe = new Keyframe(traveled, current[j]);
					keyframes[j].Add(curveKeyframe);
				}
			}

			for (int i = 0; i < 3; i++)
			{
				// (char)('x'+i) yields 'x', 'y' and 'z', and the empty path targets the Transform
				// on the animated object itself.
				clip.SetCurve(string.Empty, typeof(Transform), string.Format("{0}.{1}", "localPosition", (char)('x' + i)), new AnimationCurve(keyframes[i].ToArray()));
			}
		}

		/// <summary>
		/// Keys start at time 0 and advance by 1/steps seconds rather than curveLength/steps. With
		/// 2 s and 20 steps, that is about 40 keys spaced 0.05 s apart. The clamp to curveLength
		/// ends the loop before a key is written at exactly 2 s, so the last key's pct is near
		/// 0.975.
		/// </summary>
		private static void BuildRotationCurve(ref AnimationClip clip, Quaternion startRot, Quaternion endRot, float curveLength, int steps, Direction direction, bool debug)
		{
			List<Keyframe>[] keyframes = {
				new List<Keyframe>(),
				new List<Keyframe>(),
				new List<Keyframe>(),
				new List<Keyframe>()
			};
			float stepLength = 1f / steps;
			float traveled = 0;
			while (traveled < curveLength)
			{
				float pct = (traveled / curveLength);
				if (direction == Direction.In)
				{
					pct = 1.0f - pct;
				}
				// For In, pct starts at 1, so the clip opens at endRot and turns back toward
				// startRot.
				Quaternion current = Quaternion.Slerp(startRot, endRot, pct);

				if (debug)
				{
					Utilities.Log.Warning("CUR ROT: " + current.eulerAngles);
				}

				for (int i = 0; i < 4; i++)
				{
					// The localRotation curves take the quaternion components x, y, z and w.
					Keyframe curveKeyframe = new Keyframe(traveled, current[i]);
					keyframes[i].Add(curveKeyframe);
				}

				traveled = Mathf.Min(traveled + stepLength, curveLength);
			}


			for (int i = 0; i < 4; i++)
			{
				clip.SetCurve(string.Empty, typeof(Transform), string.Format("{0}.{1}", "localRotation", "xyzw"[i]), new AnimationCurve(keyframes[i].ToArray()));
			}
		}

		private void BuildDepthMaskBox()
		{
		}

		private static void DrawSphere(Vector3 point, Transform parent, string goName, string name)
		{
			DrawSphere(point, parent, goName, name, false, Vector3.zero, Vector3.zero);
		}

		/// <summary>
		/// The 0.05-unit sphere is parented before its local position is set, so the point is read
		/// in the parent's local space; mr.material gives each sphere its own material instance for
		/// the colour.
		/// </summary>
		private static void DrawSphere(Vector3 point, Transform parent, string goName, string name, bool rotated, Vector3 pivot, Vector3 angles)
		{
			GameObject sphere = GameObject.CreatePrimitive(PrimitiveType.Sphere);
			sphere.name = string.Format("{0} - {1}", goName, name);
			sphere.transform.parent = parent;
			sphere.transform.localRotation = Quaternion.identity;
			sphere.transform.localScale = Vector3.one * 0.05f;

			MeshRenderer mr = sphere.GetComponent<MeshRenderer>();
			if (rotated)
			{
				point = RotatePointAroundPivot(point, pivot, angles);
				mr.material.SetColor("_Color", Color.magenta);
			}
			else
			{
				mr.material.SetColor("_Color", Color.blue);
			}

			sphere.transform.localPosition = point;

		}

		private static void DrawPoints(Bounds bounds, Transform parent, string name)
		{
			DrawPoints(bounds, parent, name, false, Vector3.zero, Vector3.zero);
		}

		/// <summary>
		/// Places a marker at each of the eight min/max corner combinations of the bounds, labelled
		/// with the corner names as given.
		/// </summary>
		private static void DrawPoints(Bounds bounds, Transform parent, string name, bool rotated, Vector3 pivot, Vector3 angles)
		{
			Vector3 min = bounds.min;
			Vector3 max = bounds.max;

			Vector3 left_back_bot = new Vector3(min.x, min.y, min.z);
			Vector3 left_front_bot = new Vector3(min.x, max.y, min.z);
			Vector3 left_back_top = new Vector3(min.x, min.y, max.z);
			Vector3 left_front_top = new Vector3(min.x, max.y, max.z);
			Vector3 right_back_bot = new Vector3(max.x, min.y, min.z);
			Vector3 right_front_bot = new Vector3(max.x, max.y, min.z);
			Vector3 right_back_top = new Vector3(max.x, min.y, max.z);
			Vector3 right_front_top = new Vector3(max.x, max.y, max.z);

			DrawSphere(left_back_bot, parent, name, "left_back_bot", rotated, pivot, angles);
			DrawSphere(left_front_bot, parent, name, "left_front_bot", rotated, pivot, angles);
			DrawSphere(left_back_top, parent, name, "left_back_top", rotated, pivot, angles);
			DrawSphere(left_front_top, parent, name, "left_front_top", rotated, pivot, angles);
			DrawSphere(right_back_bot, parent, name, "right_back_bot", rotated, pivot, angles);
			DrawSphere(right_front_bot, parent, name, "right_front_bot", rotated, pivot, angles);
			DrawSphere(right_back_top, parent, name, "right_back_top", rotated, pivot, angles);
			DrawSphere(right_front_top, parent, name, "right_front_top", rotated, pivot, angles);
		}

		/// <summary>
		/// Returns the point below the bounds' bottom-centre by half the z size, because pivotDir
		/// always works out to (0,-1,0). For example, centre (0,0,0) and size (2,1,4) give leftMid
		/// (0,-0.5,0) and a result of (0,-2.5,0).
		/// </summary>
		private static Vector3 GetPivot(Bounds bounds)
		{
			Vector3 size = bounds.size;
			Vector3 leftMid = new Vector3(bounds.center.x, bounds.min.y, bounds.center.z);
			Vector3 pivot = leftMid + Vector3.up;
			Vector3 pivotDir = leftMid - pivot;
			pivotDir = Vector3.Normalize(pivotDir);
			float magnitude = size.z * 0.5f;
			return leftMid + pivotDir * magnitude;
		}

		/// <summary>
		/// The angles are Euler degrees applied about the pivot; e.g. point (1,0,0), pivot zero and
		/// angles (0,0,90) give (0,1,0).
		/// </summary>
		private static Vector3 RotatePointAroundPivot(Vector3 point, Vector3 pivot, Vector3 angles)
		{
			// translate point to origin
			Vector3 tmp = point - pivot;

			Quaternion quate = Quaternion.Euler(angles);

			// rotate point
			tmp = (quate) * tmp;

			// translate point back
			point = tmp + pivot;

			return point;
		}
	}
}
