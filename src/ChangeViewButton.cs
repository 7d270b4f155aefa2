/*
 * Button that requests a menu-state change and stays disabled until a menu transition finishes. It
 * re-enables only if the transition ends on a state other than its own target.
 */
using UnityEngine;

[RequireComponent(typeof(UIButton))]
public class ChangeViewButton : MonoBehaviour {

	public string changeTo;

	private UIButton button;
		
	void Awake() {
		button = GetComponent<UIButton>();
		// Subscribed in Awake and removed in OnDestroy, so the static event stops calling a
		// destroyed button.
		UIManager.AppMenuTransitionFinished += CheckState;
	}
	
	void OnDestroy() {
		UIManager.AppMenuTransitionFinished -= CheckState;
	}
	
	void OnClick() {
    	if(UIManager.Transitioning)
    		return;

		button.isEnabled = false; // until the tween is complete
    	UIManager.ChangeMenuState(changeTo);
	}
	
	void CheckState(object appMenuStateVar) { 
		string appMenuState = (string)appMenuStateVar;
		if(enabled && !button.isEnabled) {
			if(appMenuState != changeTo)
				button.isEnabled = true;
		}
	}
}
