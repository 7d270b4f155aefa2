/*
 * Points the ScreenRaycaster on the same object at the right camera whenever the object starts or
 * is enabled. Objects under either named UI root get the camera on the object named "GUI Camera",
 * and every other object gets Camera.main. If there is no ScreenRaycaster on the object, nothing
 * changes.
 */
using UnityEngine;

public class FixScreenRaycasterCamera : MonoBehaviour 
{
	public const string default_element_root_name = "Element Root";
	public const string experience_element_root_name = "Experience UI Root";

	void Start()
	{
		SetRaycasterCamera();
	}

	void OnEnable()
	{
		SetRaycasterCamera();
	}

	/// <summary>
	/// Sets the NGUI raycaster's camera
	/// </summary>
	public void SetRaycasterCamera()
	{
		ScreenRaycaster screenRaycaster = GetComponent<ScreenRaycaster>();
		if (screenRaycaster != null)
		{
			GameObject elementRoot = GameObject.Find(default_element_root_name);
			GameObject experienceUIRoot = GameObject.Find(experience_element_root_name);
			// IsChildOf is also true when this transform is the root itself, so a raycaster placed
			// directly on a root counts as UI.
			if((elementRoot != null && transform.IsChildOf(elementRoot.transform)) || (experienceUIRoot != null && transform.IsChildOf(experienceUIRoot.transform)))
			{
				GameObject guiCamera = GameObject.Find("GUI Camera");
				if(guiCamera != null)
				{
					screenRaycaster.Cameras = new Camera[] { guiCamera.GetComponent<Camera>() };
				}
				else
				{
					// When the GUI camera is missing, the raycaster keeps whatever cameras it
					// already had.
					Debug.LogError("GUI Camera not found for UI behavior");
				}
			}
			else
			{
				screenRaycaster.Cameras = new Camera[] { Camera.main };
			}
		}
	}
}
