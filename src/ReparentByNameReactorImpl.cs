/*
 * When fired, finds a scene object by name and moves it under newParent. It can then overwrite its
 * local position, rotation and scale.
 */
using UnityEngine;

public abstract class ReparentByNameReactorImpl : FireReactorBase {

	public string objectName;
	public Transform newParent;

	// this will let affect any local TLR of the reparented model.	
	[HideInInspector]
	public bool affectLocalPosition = false;
	[HideInInspector]
	public Vector3 localPosition;
	[HideInInspector]
	public bool affectLocalRotation = false;
	[HideInInspector]
	public Vector3 localRotation;
	[HideInInspector]
	public bool affectLocalScale = false;
	[HideInInspector]
	public Vector3 localScale;

	public override void Fire()
	{
		// GameObject.Find returns only active objects, so an inactive one is reported as not
		// found.
		GameObject toReparent = GameObject.Find(objectName);
		if(toReparent == null)
		{
			Debug.LogError("Object " + objectName + " not found in ReparentByNameReactor " + GetInstanceID().ToString());
			return;
		}
		
		Transform parentTransform = toReparent.transform;
		
		// Setting parent keeps the world pose, and a null newParent moves the object to the scene
		// root. The optional overrides below then apply in the new parent's space.
		parentTransform.parent = newParent;
		
		if(affectLocalPosition)
		{
			parentTransform.localPosition = localPosition;
		}
		if(affectLocalRotation)
		{
			parentTransform.localRotation = Quaternion.Euler(localRotation);
		}
		if(affectLocalScale)
		{
			parentTransform.localScale = localScale;
		}
	}
}
