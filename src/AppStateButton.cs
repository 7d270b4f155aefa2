/*
 * On click, switches the application state to the chosen state, ignoring clicks during a UI
 * transition.
 */
using UnityEngine;

public class AppStateButton : MonoBehaviour {

	public ApplicationManager.ApplicationState state;
		
	void OnClick() {
    	if(UIManager.Transitioning)
    		return;

    	UIManager.ChangeApplicationState(state);
	}

}
