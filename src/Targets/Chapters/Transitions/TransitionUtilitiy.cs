/*
 * Computes the combined rendering bounds of an object and its active descendants, either in world
 * space or in the local space of a target object. The result is null when either object is missing
 * or when no renderer is found.
 */
using System.Collections.Generic;
using UnityEngine;
using Utilities;

namespace Targets.Chapters.Transitions
{
	public static class TransitionUtilitiy
	{
		public static void GetRenereringBounds(GameObject behaviorGameObject, GameObject targetGameObject, out Bounds? bounds, Space space)
		{
			bounds = null;

			if (behaviorGameObject == null)
			{
				Log.Error("Targets.Chapters.Transitions.Animations.AnimatedTransition: GetRenereringBounds: Supplied behaviorGameObject was invalid.");
				return;
			}

			if (targetGameObject == null)
			{
				Log.Error("Targets.Chapters.Transitions.Animations.AnimatedTransition: GetRenereringBounds: Supplied targetGameObject was invalid.");
				return;
			}

			// This is only used for Space.Self. Each axis is 1 over the target's lossy scale, or 0
			// when that scale is 0, so a lossy scale of (2, 0, 4) gives (0.5, 0, 0.25).
			Vector3 inverseLossyScale = space == Space.World ? Vector3.zero : new Vector3(targetGameObject.transform.lossyScale.x != 0f ? 1f / targetGameObject.transform.lossyScale.x : 0f,
			                                                                              targetGameObject.transform.lossyScale.y != 0f ? 1f / targetGameObject.transform.lossyScale.y : 0f,
			                                                                              targetGameObject.transform.lossyScale.z != 0f ? 1f / targetGameObject.transform.lossyScale.z : 0f);

			List<Renderer> renderers = new List<Renderer>();

			// The root's own renderer is taken whatever its active state; only children are
			// filtered by GetActiveRenderers.
			Renderer renderer = behaviorGameObject.GetComponent<Renderer>();
			if (renderer != null)
			{
				renderers.Add(renderer);
			}

			for (int i = 0, iEnd = behaviorGameObject.transform.childCount; i < iEnd; ++i)
			{
				GetActiveRenderers(behaviorGameObject.transform.GetChild(i), ref renderers);
			}
			
			foreach (Renderer rendererFromChild in renderers)
			{
				Vector3 center = rendererFromChild.bounds.center;
				Vector3 size = rendererFromChild.bounds.size;
				
				if (space == Space.Self)
				{
					center = targetGameObject.transform.InverseTransformPoint(center);
					// The size is turned by the target's rotation, made positive and multiplied by
					// the inverse scale, giving an extent along the target's own axes.
					size = targetGameObject.transform.InverseTransformDirection(size);
					size = Vector3.Scale(new Vector3(Mathf.Abs(size.x), Mathf.Abs(size.y), Mathf.Abs(size.z)), inverseLossyScale);
				}

				Bounds innerBounds = new Bounds(center, size);
				// The first renderer's bounds start the result, and later ones are merged in with
				// Encapsulate.
				if (!bounds.HasValue)
				{
					bounds = innerBounds;
				}
				else
				{
					Bounds combinedBounds = bounds.Value;
					combinedBounds.Encapsulate(innerBounds);
					bounds = combinedBounds;
				}
			}
		}
		
		private static void GetActiveRenderers(Transform transform, ref List<Renderer> renderers)
		{
			// An object with activeSelf false is skipped along with everything under it.
			if (transform == null || transform.gameObject == null || !transform.gameObject.activeSelf)
			{
				return;
			}

			Renderer renderer = transform.GetComponent<Renderer>();
			if (renderer != null)
			{
				renderers.Add(renderer);
			}

			for (int i = 0, iEnd = transform.childCount; i < iEnd; ++i)
			{
				GetActiveRenderers(transform.GetChild(i), ref renderers);
			}
		}
	}
}
