/*
 * Takes a screenshot when clicked, unless the UI is transitioning, and plays the shutter clip if
 * one is set. The button stays disabled until PhotoFinished receives the saved path, which then
 * opens the photo review.
 */
using VELRIRA.Logic.Utility;
using UnityEngine;

namespace UI.AppMenu.ArMenu {
	/// <summary>
	/// Handles the click event for the photo button in ARMenu Tier 1
	/// </summary>
	public class TierButtonPhoto : MonoBehaviour {
		public AudioClip cameraShutter;
		private UIButton button;

		private void Awake() {
			button = GetComponentInChildren<UIButton>();
		}
		/// <summary>
		/// Triggers the screenshot
		/// </summary>
		private void OnClick() {
			if (UIManager.Transitioning) return;

			if (cameraShutter != null) AudioSource.PlayClipAtPoint(cameraShutter, Vector3.zero);
			else Utilities.Log.Warning("TierButtonPhoto: OnClick: Could not find the audio clip to play for click sound.");
			// Disabling blocks a second capture while this one is still in progress.
			button.isEnabled = false;

			ScreenShotTool.TakeScreenShot(true, PhotoFinished);
		}

		private void PhotoFinished(string screenShotPath)
		{
			// The callback's path is joined onto the persistent data folder.
			string absoulutePath = Application.persistentDataPath;
			ReviewManager.ShowReview(string.Format("{0}/{1}", absoulutePath, screenShotPath), "AR", UI.AppMenu.ImageReview.ReviewType.Photo, null);
			button.isEnabled = true;
		}
	}
}
