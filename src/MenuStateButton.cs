/*
 * On click, requests the configured menu state unless a UI transition is running.
 */
using UnityEngine;

public class MenuStateButton : MonoBehaviour {

	public string menuState;
		
	void OnClick() {
    	if(UIManager.Transitioning)
    		return;

    	UIManager.ChangeMenuState(menuState);
	}

}
