/*
 * When fired, resets Vuforia extended tracking through the tracker manager, waiting for ARManager
 * to report that Vuforia is initialized.
 */
using UnityEngine;

public abstract class ClearExtendedTrackingMapReactorImpl : FireReactorBase
{
   public override void Fire ()
   {
		ARManager.WaitVuforiaInitialized(ClearExtendedTrackingMap);
   }
	
	private void ClearExtendedTrackingMap()
	{
		PluginFactory.TrackerManager.ResetExtendedTracking();
	}
}
