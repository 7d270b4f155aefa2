/*
 * When fired, sets isKinematic to activateKinematic on target's rigidbody, or on this object's
 * when target is unset. It logs an error if the chosen object has no Rigidbody.
 */
using UnityEngine;

public abstract class SetKinematicReactorImpl : FireReactorBase {

	public bool activateKinematic = false;
	public GameObject target;

	public override void Fire() {

		if (target != null) {

			if (target.GetComponent<Rigidbody>()) {
				target.rigidbody.isKinematic = activateKinematic;
			}
			else
				Debug.LogError(GetType().ToString() + " [ " + GetInstanceID().ToString() + " ]- " + target.name + " doesn't have RigidBody Component..");

		}
		else if (this.gameObject.GetComponent<Rigidbody>()) {
			this.gameObject.rigidbody.isKinematic = activateKinematic;

		}
		else
			Debug.LogError(GetType().ToString() + " [ " + GetInstanceID().ToString() + " ]-  This Game Object doesn't have RigidBody Component..");

	}

	

}
