/*
 * Requests the menu state delay seconds after a click; each new click cancels the pending request
 * and restarts the wait.
 */
using System.Collections;
using UnityEngine;

public class MenuStateButtonDelayed : MonoBehaviour {
	
	public string menuState;
	public float delay;
	
	void OnClick() {
		StopAllCoroutines();
		StartCoroutine(DelayClick());
	}
	
	IEnumerator DelayClick() {
		yield return new WaitForSeconds(delay);
    	UIManager.ChangeMenuState(menuState);
	}
	
}
