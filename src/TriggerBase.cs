/*
 * Shared trigger base that wraps the controller-wide exclusive-trigger slot in BehaviorController.
 * On activation, it aims any ScreenRaycaster on the same object at cameras chosen by where the
 * object sits in the hierarchy. Deactivation gives up the slot if this trigger still holds it, so
 * a disabled trigger does not keep it.
 */
using UnityEngine;

public abstract class TriggerBase : BehaviorBase {
	
	/// <summary>
	/// Scene object names that GameObject.Find looks up; objects under either root count as UI.
	/// </summary>
	public const string default_element_root_name = "Element Root";
	public const string experience_element_root_name = "Experience UI Root";
	
	public bool exclusive = false;
	protected bool AmExclusiveTrigger() {
		return BehaviorController.GetExclusiveTrigger() == this;
	}
	
	protected bool SetExclusiveTrigger() {
		return BehaviorController.SetExclusiveTrigger(this);
	}
	
	protected void ReleaseExclusiveTrigger() {
		BehaviorController.ReleaseExclusiveTrigger(this);
	}
	
	protected override void DeactivateBehavior() {
		base.DeactivateBehavior();
		if(AmExclusiveTrigger()) {
			ReleaseExclusiveTrigger();
		}
	}
	
	protected virtual void BeginPersist(){}
	protected virtual void EndPersist(){}
	protected override void ActivateBehavior() {
		base.ActivateBehavior();
		SetRaycasterCamera();
	}
	
	/// <summary>
	/// Called on every activation, and public so other code can reapply the camera choice; it does
	/// nothing without a ScreenRaycaster.
	/// </summary>
	public void SetRaycasterCamera() {
		ScreenRaycaster rayCaster = GetComponent<ScreenRaycaster>();
		if(rayCaster != null) {
			GameObject go = GameObject.Find(default_element_root_name);
			GameObject experienceUI = GameObject.Find(experience_element_root_name);
			GameObject guiCam = GameObject.Find("GUI Camera");
			
			// UI objects raycast through the GUI camera alone; if no object named GUI Camera
			// exists, the raycaster's cameras are left as they were.
			if((go != null && transform.IsChildOf(go.transform)) || (experienceUI != null && transform.IsChildOf(experienceUI.transform))) {					
				if (guiCam != null) {
					rayCaster.Cameras = new Camera[]
						{
							guiCam.GetComponent<Camera> ()
						};
				} else {
					Debug.LogError ("GUI Camera not found for UI behavior");
				}
			} else {
				// Other objects raycast through the GUI camera first and then the main camera, or
				// through the main camera alone when no GUI camera is found.
				rayCaster.Cameras = (guiCam != null) ? 
					new Camera[]
						{
							guiCam.GetComponent<Camera> (),
							Camera.main
						} :
					new Camera[]
						{
							Camera.main
						};
			}
		}
	}
}
