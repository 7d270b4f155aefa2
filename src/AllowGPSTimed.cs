/*
 * Turns on the GPS permission flag once, after time seconds of frame time have passed; done stops
 * further checks.
 */
using UnityEngine;

public class AllowGPSTimed : MonoBehaviour {

	public float time = 1.0f;

	private float elapsedTime = 0.0f;
	private bool done = false;

	void Update() {
		if(done) return;

		elapsedTime += Time.deltaTime;
		if(elapsedTime >= time) {
			Utilities.LocationProvider.AllowGPS = true;
			done = true;
		}
	}
}
