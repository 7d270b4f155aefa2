// Stand-in for the Vuforia SDK: the host's side of the device, what is in front of the camera.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;

namespace Vuforia
{
	public static class VuforiaHost
	{
		static readonly HashSet<string> inView = new HashSet<string>();
		static readonly Dictionary<string, TargetFinder.TargetSearchResult> cloudTargets = new Dictionary<string, TargetFinder.TargetSearchResult>();

		// The picture of a target comes into view (found) or leaves it (lost); trackables of that name change their
		// status in the next frame while a tracker runs. Answers whether a trackable of that name exists.
		public static bool SetFound(string targetName, bool found)
		{
			if (found) inView.Add(targetName); else inView.Remove(targetName);
			return TrackerManager.Instance.GetStateManager().GetTrackableBehaviours().Any(b => b.TrackableName == targetName);
		}

		// A picture the cloud database knows, of that width and height, comes into view: cloud recognition reports it
		// while it recognizes. Answers whether cloud recognition is running.
		public static bool CloudResult(string targetName, string uniqueId, string metaData, float width = 1f, float height = 1f)
		{
			cloudTargets[targetName] = new TargetFinder.TargetSearchResult { TargetName = targetName, UniqueTargetId = uniqueId, MetaData = metaData, TargetSize = width, TargetHeight = height };
			inView.Add(targetName);
			ImageTracker tracker = TrackerManager.Instance.GetTracker<ImageTracker>();
			return tracker != null && tracker.TargetFinder.IsRequesting();
		}

		// The camera sees this picture file (PNG or JPG) from now on; null or empty: no picture. Answers whether it loaded.
		public static bool SetCameraImage(string imagePath)
		{
			if (string.IsNullOrEmpty(imagePath))
			{
				CameraDevice.Instance.SetPicture(null);
				return true;
			}
			var texture = new Texture2D(2, 2);
			if (!File.Exists(imagePath) || !texture.LoadImage(File.ReadAllBytes(imagePath)))
			{
				Debug.LogError("Camera: cannot load the picture " + imagePath);
				return false;
			}
			CameraDevice.Instance.SetPicture(texture);
			return true;
		}

		internal static bool InView(string targetName)
		{
			return inView.Contains(targetName);
		}

		internal static IEnumerable<TargetFinder.TargetSearchResult> CloudTargetsInView()
		{
			return cloudTargets.Values.Where(r => inView.Contains(r.TargetName)).ToArray();
		}
	}
}
