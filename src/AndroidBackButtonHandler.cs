/*
 * Maps a release of the Escape key to the app menu's active cancel button, and throws in Awake if
 * a second handler instance appears.
 */
using UnityEngine;

internal class AndroidBackButtonHandler : MonoBehaviour
{
	static AndroidBackButtonHandler _instance;
	void Awake()
	{
		if (_instance != null)
			throw new System.NotSupportedException ("Multiple AndroidBackButtonHandler instances detected");
		_instance = this;
	}

	void Update()
	{
        if (Input.GetKeyUp(KeyCode.Escape) && UI.AppMenu.CancelButton.HasActiveButton())
        {
            UI.AppMenu.CancelButton.InvokeActiveButton();
        }
	}
}
