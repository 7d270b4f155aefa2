/*
 * When fired, moves toReparent under the AR camera when toCamera is set, or otherwise under
 * newParent. It can then overwrite its local position, rotation and scale.
 */
using UnityEngine;

public abstract class ReparentReactorImpl : FireReactorBase {
	
	public Transform toReparent;
	
	public bool toCamera = false;
	public Transform newParent;
	
	// this will let affect any local TLR of the reparented model.	
	[HideInInspector]
	public bool effectLocalPosition = false;
	[HideInInspector]
	public Vector3 localPosition;
	
	[HideInInspector]
	public bool effectLocalRotation = false;
	[HideInInspector]
	public Vector3 localRotation;
	
	[HideInInspector]
	public bool effectLocalScale = false;
	[HideInInspector]
	public Vector3 localScale;
	
	public override void Fire()
	{
		if (toReparent)
		{
			if(toCamera)
			{
				// If no camera is found the object keeps its parent, but the local overrides below
				// still apply.
				if (ARCamera())
				{
					toReparent.parent = ARCamera().transform;
				}
			}
			else if (newParent)
			{
				toReparent.parent = newParent;
			}
			
			// Adjust the reparented model's local TLR
			if(effectLocalPosition)
			{
				toReparent.localPosition = this.localPosition;
			}
			if(effectLocalRotation)
			{
				toReparent.localRotation = Quaternion.Euler(this.localRotation);
			}
			if(effectLocalScale)
			{
				toReparent.localScale = this.localScale;
			}
		}
	}
	
	/// <summary>
	/// Returns the camera on the first QCARBehaviour found in the scene, or null. It searches on
	/// every call, so Fire searches twice.
	/// </summary>
	Camera ARCamera()
	{
		Camera cam = null;
		
		QCARBehaviour qcar = FindObjectOfType(typeof(QCARBehaviour)) as QCARBehaviour;
		if (qcar)
		{
			cam = qcar.gameObject.camera;
		}
		
		return cam;
	}
}
