/*
 * When fired, asks the experience handler to redirect, or logs an error if there is none.
 */
using UnityEngine;

public abstract class RedirectReactorImpl : FireReactorBase {
	public override void Fire()
	{
		if (this.handler != null) {
			this.handler.Redirect();
		} else {
			Debug.LogError ("Null experience handler in redirect");
		}
	}
}
