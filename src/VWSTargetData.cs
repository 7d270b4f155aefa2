/*
 * Create first enables tracking of the stored search result, then downloads the target by its
 * unique id and finishes the setup in the download callback. The trackable field links the two
 * stages, because the callback runs later and reads it from the instance. Either stage can fail,
 * and each failure calls targetCreationFailed before raising a hard error with its own error key.
 */
using System;
using UnityEngine;

/// <summary>
/// A cloud recognition result turned into a target: the result is tracked from now on, the
/// target's JSON is downloaded by the result's cloud ID, and the target is initialized on the
/// tracked object, as QCARTargetData does for a trackable of a data set.
/// </summary>
public class VWSTargetData : ScannerTargetData
{
	TargetFinder.TargetSearchResult searchResult;
	ImageTargetBehaviour trackable;

	public VWSTargetData (TargetFinder.TargetSearchResult searchResult)
	{
		this.searchResult = searchResult;
	}

	public override void Create (Targets.TargetManager.TrackingUpdate<Targets.IInitializableTarget> trackingFound, Targets.TargetManager.TrackingUpdate<Targets.IInitializableTarget> trackingLost, Targets.TargetManager.TrackingUpdate<Targets.IInitializableTarget> trackingExtended, Targets.TargetManager.TrackingUpdate<Targets.IInitializableTarget> trackingDestroyed, Action<Targets.IInitializableTarget, ScannerTargetData> addTarget, Action<ScannerTargetData> targetCreationFailed)
	{
		// The cast gives null for any other manager type, and then EnableTracking is skipped.
		TrackerManager_Vuforia trackerManager = PluginFactory.TrackerManager as TrackerManager_Vuforia;
		if (trackerManager != null)
		{
			trackable = trackerManager.EnableTracking(searchResult);
		}
		if (trackable == null)
		{
			// The caller hears of the failure before the error is raised.
			targetCreationFailed(this);
			ErrorSystem.RaiseHardError (new Exception ("VWS Target Data: Create: Failed to enable tracking of " + searchResult.TargetName + "."), GlobalDataKeys.ErrorKeys.CLOUD_CONTENT_ERROR);
			return;
		}

		Utilities.Log.Debug("VWS Target Data: Create: Downloading target " + searchResult.UniqueTargetId + " for " + searchResult.TargetName);
		IOManager.DownloadTarget(searchResult.UniqueTargetId, (Target target, string url, string error) =>
		{
			// The download can fail even when a target comes back, so the error must also be
			// empty.
			if (target != null && string.IsNullOrEmpty(error) && trackable != null)
			{
				// Destroy takes effect at the end of the frame, so the old and new handlers
				// coexist until then.
				CoreTrackableEventHandler handler = trackable.gameObject.GetComponent<CoreTrackableEventHandler>();
				if (handler != null)
				{
					UnityEngine.Object.Destroy(handler);
					handler = null;
				}
				handler = trackable.gameObject.AddComponent<CoreTrackableEventHandler>();
				handler.RegisterTracking(target, trackingFound, trackingLost, trackingExtended, trackingDestroyed);
				if (target.ExtendedTracking)
				{
					PluginFactory.TrackerManager.StartExtendedTracking((ExtendedTrackable) trackable.Trackable);
				}
				// Init receives the handler registered above, and only then is the target handed
				// to addTarget.
				target.Init(trackable.gameObject, this.GetType(), trackable.GetSize(), handler);
				addTarget(target, this);
			}
			else
			{
				targetCreationFailed(this);
				ErrorSystem.RaiseHardError (new Exception ("VWS Target Data: Create: Failed to create target " + searchResult.UniqueTargetId + " from " + url + ": " + error), GlobalDataKeys.ErrorKeys.DOWNLOAD_ERROR);
			}
		});
	}
}
