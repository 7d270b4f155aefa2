/*
 * When fired, stores 1 under the debug key in PlayerPrefs.
 */
using UnityEngine;

public abstract class ShowDebugMenuReactorImpl : FireReactorBase
{
	public override void Fire ()
	{
		PlayerPrefs.SetInt(GlobalDataKeys.PlayerPrefKeys.DEBUG_KEY, 1);
	}
}
