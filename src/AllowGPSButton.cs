/*
 * On click, sets the shared GPS permission flag to the inspector's allow value.
 */
using UnityEngine;

public class AllowGPSButton : MonoBehaviour {
	
	public bool allow = true;
	
	void OnClick() {
    	Utilities.LocationProvider.AllowGPS = allow;
	}
		
}
