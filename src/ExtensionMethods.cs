using System.Collections.Generic;
using System.Linq;
using UnityEngine;

// Transform helpers, visible everywhere without a using.
public static class TransformExtensions
{
	// Puts the transform on its parent's origin: local position zero, no local rotation, local scale one.
	public static void MakeLocalIdentity(this Transform transform)
	{
		transform.localPosition = Vector3.zero;
		transform.localRotation = Quaternion.identity;
		transform.localScale = Vector3.one;
	}

	// The first T on this transform or on the nearest parent that has one; null when none has.
	public static T FindInParents<T>(this Transform transform) where T : Component
	{
		for (Transform current = transform; current != null; current = current.parent)
		{
			T component = current.GetComponent<T>();
			if (component != null)
			{
				return component;
			}
		}
		return null;
	}
}

// Finds components by an interface they implement. Inactive children are searched too, so objects
// can be gathered before they are shown.
public static class GameObjectExtensions
{
	public static T GetInterface<T>(this GameObject gameObject) where T : class
	{
		return gameObject.GetComponents<Component>().OfType<T>().FirstOrDefault();
	}

	public static T GetInterfaceInChildren<T>(this GameObject gameObject) where T : class
	{
		return gameObject.GetComponentsInChildren<Component>(true).OfType<T>().FirstOrDefault();
	}

	public static T[] GetInterfacesInChildren<T>(this GameObject gameObject) where T : class
	{
		return gameObject.GetComponentsInChildren<Component>(true).OfType<T>().ToArray();
	}
}

// Size of the camera's view at a distance along its forward axis.
public static class CameraExtensions
{
	public static float HeightOfFrustumAtCameraDistance(this Camera camera, float distance)
	{
		if (camera.orthographic)
		{
			return camera.orthographicSize * 2.0f;
		}
		return 2.0f * distance * Mathf.Tan(camera.fieldOfView * 0.5f * Mathf.Deg2Rad);
	}

	public static float WidthOfFrustumAtCameraDistance(this Camera camera, float distance)
	{
		return camera.HeightOfFrustumAtCameraDistance(distance) * camera.aspect;
	}
}

public static class Vector3Extensions
{
	public static Vector3 RotatePointAroundPivot(this Vector3 point, Vector3 pivot, Quaternion rotation)
	{
		return rotation * (point - pivot) + pivot;
	}
}

public static class DictionaryExtensions
{
	// The same keys, each with a value the comparer finds equal.
	public static bool Equivalent<TKey, TValue>(this IDictionary<TKey, TValue> dictionary, IDictionary<TKey, TValue> other, IEqualityComparer<TValue> comparer)
	{
		if (dictionary == other) return true;
		if (dictionary == null || other == null || dictionary.Count != other.Count) return false;
		foreach (KeyValuePair<TKey, TValue> pair in dictionary)
		{
			TValue value;
			if (!other.TryGetValue(pair.Key, out value) || !comparer.Equals(pair.Value, value)) return false;
		}
		return true;
	}
}

namespace ExtensionMethods
{
	public static class VectorExtensionMethods
	{
		// Cheaper than Vector3.Distance where distances are only compared.
		public static float DistanceSquared(this Vector3 from, Vector3 to)
		{
			return (to - from).sqrMagnitude;
		}
	}
}

// Imported by the experience files; the helpers they use are the global ones above, which stay
// global for the files that import nothing.
namespace Utilities.Extensions
{
}
