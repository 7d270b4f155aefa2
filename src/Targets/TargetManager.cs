using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Targets
{
	// Manages the lifetime and tracking state of AR targets
	public class TargetManager
	{
		private TrackingEffects.TrackingEffectsManager trackingEffectsManager;
		private IAnalyticsTarget analyticsTarget;
		private IAnalyticsExperience analyticsExperience;
		private IAnalyticsVideo analyticsVideo;
		private IAnalyticsAudio analyticsAudio;

		// There should be some sort of cap to the number of targets allowed at a single time.
		// If set to -1, the number of active targets will not be capped
		private int maximumTargets = -1;

		// There should be some sort of cap to the number or tracking scanners.
		// If set to -1, the number of active tracking scanners will not be capped
		private int maximumTrackingScanners = -1;

		// There should be some sort of cap to the number of found targets.
		// If set to -1, the number of cached targets will not be capped
		private int targetCache = -1;

		// Impact events : Defines the direction of influence from the Target manager to outside constructs and creators
		// targetFound, targetLost exist from their respective observer blocks hence the Targets of these events should NOT be disposed externally 
		private static event Action<IARTarget> _trackingFoundEvent = r => { };
		public static event Action<IARTarget> TrackingFoundEvent
		{
			add
			{
				// Removing before adding stops the same handler from being subscribed twice.
				_trackingFoundEvent -= value;
				_trackingFoundEvent += value;
			}
			remove
			{
				_trackingFoundEvent -= value;
			}
		}
		private static event Action<IARTarget> _trackingLostEvent = r => { };
		public static event Action<IARTarget> TrackingLostEvent
		{
			add
			{
				_trackingLostEvent -= value;
				_trackingLostEvent += value;
			}
			remove
			{
				_trackingLostEvent -= value;
			}
		}
		private static event Action<IARTarget> _trackingExtendedEvent = r => { };
		public static event Action<IARTarget> TrackingExtendedEvent
		{
			add
			{
				_trackingExtendedEvent -= value;
				_trackingExtendedEvent += value;
			}
			remove
			{
				_trackingExtendedEvent -= value;
			}
		}

		public delegate void TrackingUpdate<TargetInterface>(TargetInterface target) where TargetInterface : IARTarget;

		public TargetManager ()
		{}

		public TargetManager (int maximumTargets, int maximumTrackingScanners, int targetCache)
		{
			this.maximumTargets = maximumTargets;
			this.maximumTrackingScanners = maximumTrackingScanners;
			this.targetCache = targetCache;
		}
		// Target factories
		private static Queue<ScannerTargetData> foundTargetData = new Queue<ScannerTargetData>();
		private static HashSet<ScannerTargetData> pendingTargetData = new HashSet<ScannerTargetData>();
		private static List<IARTarget> targets = new List<IARTarget>();

		public void Init(ApplicationManager.ChangedApplicationStateRegister appStateRegister
			, IAnalyticsTarget analyticsTarget
			, IAnalyticsExperience analyticsExperience
			, IAnalyticsVideo analyticsVideo
			, IAnalyticsAudio analyticsAudio
		)
		{
			this.analyticsTarget = analyticsTarget;
			this.analyticsExperience = analyticsExperience;
			this.analyticsVideo = analyticsVideo;
			this.analyticsAudio = analyticsAudio;
			ApplicationManager.ApplicationStateChanged appStateChanged;
			Action<IARTarget> trackingFoundEvent;
			// The effects manager is never assigned in the code shown, so this block runs only if
			// it is set elsewhere.
			if (trackingEffectsManager != null && trackingEffectsManager.Init(AreAnyTargetsTracked
			    , out appStateChanged
			    , out trackingFoundEvent
			    ))
            {
                TrackingFoundEvent += trackingFoundEvent;
				appStateRegister(appStateChanged);
			}
			// On leaving AR every tracked target is deactivated; extended and untracked targets
			// are left alone.
			appStateRegister((oldState, newState) => 
			   {
			   	if (newState != ApplicationManager.ApplicationState.AR)
				{
					foreach(IARTarget target in targets)
					{
						if (target != null && target.CurrentTrackingStatus == TrackingStatus.Tracking)
						{
							target.Deactivate();
						}
					}
				}
			});
		}

		public void EnqueueTargetData(ScannerTargetData target)
		{
	        foundTargetData.Enqueue(target);
		}

		public void UpdateTargets()
		{
			while (foundTargetData.Count > 0)
			{
				ScannerTargetData target = foundTargetData.Dequeue();
				// Data rejected here is dropped for good, not requeued for a later frame.
				if (RoomForTarget() && TypeAcceptable(target.GetType()))
				{
					Utilities.Log.Debug("Target Manager: IARTarget Found: Creating");
					target.Create(TrackingFound
						, TrackingLost
						, TrackingExtended
						, TrackingDestroyed
						, AddTarget
						, TargetCreationFailed
						);
					// Held as pending until the creation callback reports success or failure,
					// which removes it.
					pendingTargetData.Add(target);
				}
				else
				{
					Utilities.Log.Debug("Target Manager: IARTarget Found: Ignoring");
					// Burn data
				}
			}

		}
		private void AddTarget(IARTarget target, ScannerTargetData targetData)
		{
			if (target != null)
			{
				target.RegisterWithAnalytics(analyticsTarget, analyticsExperience, analyticsVideo, analyticsAudio);
				targets.Add(target);
			}
			// A null target still clears its pending entry, so failed creations are not left
			// behind.
			pendingTargetData.Remove(targetData);
		}

		private void TargetCreationFailed(ScannerTargetData targetData)
		{
			pendingTargetData.Remove(targetData);
		}

		public override bool Equals(object obj)
		{
			TargetManager manager = obj as TargetManager;
			if (manager == null)
			{
				return false;
			}
			return (
				maximumTargets == manager.maximumTargets
				&& maximumTrackingScanners == manager.maximumTrackingScanners
				&& targetCache == manager.targetCache);
		}

		// Pass back all current target transforms
		public static Transform[] AllTargetTransforms ()
		{
			return targets.Where(target => target is ITargetTransform).Select(target => ((ITargetTransform)target).Transform).ToArray();
		}

		public static Dictionary<string, Transform> AllActiveTargetTransforms ()
		{
			// ToDictionary throws if two tracked targets share a TargetID.
			return targets.Where(target => (target.CurrentTrackingStatus == TrackingStatus.Tracking) && (target is Target)).Select(target => (Target)target).ToDictionary(x => x.TargetID, x => x.Transform);
		}

		private bool AreAnyTargetsTracked()
		{
			return targets.Find(t => t.CurrentTrackingStatus == TrackingStatus.Tracking) != null;
		}

		private void TrackingFound(IARTarget target)
		{
            // Found events outside the AR state are ignored entirely, including the events and
            // effects.
            if (ApplicationManager.Instance.State != ApplicationManager.ApplicationState.AR)
            {
                return;
            }
			if (RoomForTarget(target))
            {
				ClearInactiveTargetsToLimit(target);
				// Status is read before Activate, so Untracked means this target was not yet
				// active.
				if (target.CurrentTrackingStatus == TrackingStatus.Untracked)
				{
					// Clear ui when first target found
					ExperienceUI.ClearExperienceUI();
				}
				ProfileReport.Report(ProfileReport.ProfileType.TargetToInstatiate, ProfileReport.ProfileFlag.Begin, target.ToString());
                target.Activate(trackingEffectsManager);
                _trackingFoundEvent(target);
				// Cloud recognition stops after a cloud target is found or once tracked targets
				// reach the cap; with a cap of -1 the count check is skipped.
				if (target.OriginType.Equals(typeof(VWSTargetData)) || (maximumTargets != -1 && GetTargetsByStatus(TrackingStatus.Tracking).Count >= maximumTargets)) // If the max number of targets are on, stop looking for cloud targets
				{
					PluginFactory.TrackerManager.StopCloudRecognition();
				}
			}
		}

		private void TrackingLost(IARTarget target)
		{
			if (target.CurrentTrackingStatus == TrackingStatus.Tracking)
			{
                _trackingLostEvent(target);
				target.Deactivate();
				// Losing a cloud target, or dropping below the cap, restarts cloud recognition,
				// but only while in AR.
				if (target.OriginType.Equals(typeof(VWSTargetData)) || GetTargetsByStatus(TrackingStatus.Tracking).Count < maximumTargets)
				{
					if (ApplicationManager.Instance.State == ApplicationManager.ApplicationState.AR)
					{
						PluginFactory.TrackerManager.StartCloudRecognition();
					}
				}
			}
		}

		private void TrackingExtended(IARTarget target)
		{
            _trackingExtendedEvent(target);
			target.ExtendedTracked();
			if (target.OriginType.Equals(typeof(VWSTargetData)) || GetTargetsByStatus(TrackingStatus.Tracking).Count < maximumTargets)
			{
				if (ApplicationManager.Instance.State == ApplicationManager.ApplicationState.AR)
				{
					PluginFactory.TrackerManager.StartCloudRecognition();
				}
			}
		}
		
		private void TrackingDestroyed(IARTarget target)
		{
            targets.Remove(target);
			if (target.OriginType.Equals(typeof(VWSTargetData)) || GetTargetsByStatus(TrackingStatus.Tracking).Count < maximumTargets)
			{
				if (ApplicationManager.Instance.State == ApplicationManager.ApplicationState.AR)
				{
					PluginFactory.TrackerManager.StartCloudRecognition();
				}
			}
		}

		private bool RoomForTarget(IARTarget incomingTarget = null)
		{
			List<IARTarget> activeTargets = GetTargetsByStatus(TrackingStatus.Tracking);
			List<IARTarget> extendedTargets = GetTargetsByStatus(TrackingStatus.ExtendedTracking);
			// An extended tracked target found again keeps its own place, so it is not counted and
			// never evicted to make room for itself.
			extendedTargets.Remove(incomingTarget);
			// Example with a cap of 3, one tracked and three extended targets: remove = 4 - 3 + 1 = 2,
			// so the two oldest extended targets are disposed, leaving 2, which is below 3, so
			// this returns true. Tracked targets are never evicted.
			if (activeTargets.Count + extendedTargets.Count < maximumTargets || maximumTargets == -1)
			{
				return true;
			}
            int removeTargets = (extendedTargets.Count + activeTargets.Count) - maximumTargets + 1;
			while (removeTargets > 0 && extendedTargets.Count() > 0)
			{
				IARTarget removeTarget = extendedTargets[0];
				extendedTargets.RemoveAt(0);
				removeTarget.Dispose();
				removeTargets = (extendedTargets.Count + activeTargets.Count) - maximumTargets + 1;
			}
			return (activeTargets.Count + extendedTargets.Count < maximumTargets || maximumTargets == -1);
		}

		private List<IARTarget> GetTargetsByStatus(TrackingStatus status)
		{
			// Sorted by LastTrackingLost first, so index 0 is the target lost longest ago and is
			// the first evicted.
			return targets.OrderBy(target => target.LastTrackingLost) // Oldest First
					.Where(target => target.CurrentTrackingStatus == status) // Grab matching status only
					.ToList();
		}
		private void ClearInactiveTargetsToLimit(IARTarget incomingTarget = null)
		{
            if (targetCache == -1)
			{
				return;
			}
			List<IARTarget> untrackedTargets = GetTargetsByStatus(TrackingStatus.Untracked);
			List<IARTarget> trackedTargets = GetTargetsByStatus(TrackingStatus.Tracking);
			if (incomingTarget != null)
			{
				// The incoming target is counted as tracked, so it is never evicted while making
				// room for itself.
				if (untrackedTargets.Contains(incomingTarget))
				{
                    untrackedTargets.Remove(incomingTarget);
				}
				if (!trackedTargets.Contains(incomingTarget))
				{
					trackedTargets.Add(incomingTarget);
				}
			}
			// Example with a cache of 4, three untracked and two tracked: 3 + 2 - 4 = 1 oldest
			// untracked target is disposed.
			int removeTargets = untrackedTargets.Count() + trackedTargets.Count - targetCache;
			while (removeTargets > 0 && untrackedTargets.Count > 0)
			{
				IARTarget removeTarget = untrackedTargets[0];
				untrackedTargets.RemoveAt(0);


				removeTarget.Dispose();
				removeTargets = untrackedTargets.Count() + trackedTargets.Count - targetCache;
			}
		}

		private bool TypeAcceptable(Type type)
		{
			List<Type> activeTypes = targets.Where(target => target.CurrentTrackingStatus == TrackingStatus.Tracking).Select(target => target.OriginType).Distinct().ToList();
			// A new type is accepted only while fewer distinct types are tracked than the cap; a
			// type already tracked is always accepted.
			return maximumTrackingScanners < 0 || activeTypes.Count < maximumTrackingScanners || activeTypes.Contains(type);
		}
	}
}
