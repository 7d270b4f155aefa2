/*
 * Moves the app into its AR state and shows or hides the carousel menu with its "hide" animation.
 * It finds a child ElementSpawner on Awake, and Close uses that spawner.
 */
using UI.Cards.Element.Header;
using UnityEngine;

namespace UI.AppMenu.Carousel
{
	public class CarouselMenu : MonoBehaviour
	{
		ElementSpawner elementSpawner;

		public void OpenAR()
		{
			ThumbnailManager.Stop();
			UIManager.ChangeApplicationState(ApplicationManager.ApplicationState.AR);
		}

		/// <summary>
		/// Passing true plays "hide" forward from its start. Passing false starts at the end with
		/// speed -1, so the clip runs backward and the menu reappears. Turning the state off before
		/// resetting its time restarts the clip.
		/// </summary>
		public void HideMenu(bool value)
		{
			var cachedAnimationState = animation != null ? animation["hide"] : null;

			if (cachedAnimationState == null || cachedAnimationState.clip == null)
			{
				Utilities.Log.Error("CarouselMenu: HideMenu: Could not play the show animation.");
				return;
			}

			cachedAnimationState.enabled = false;
			cachedAnimationState.normalizedTime = value ? 0 : 1;
			cachedAnimationState.speed = value ? 1 : -1;
			cachedAnimationState.weight = 1;
			cachedAnimationState.enabled = true;
		}

		void Awake()
		{
			elementSpawner = GetComponentInChildren<ElementSpawner>();
		}

		void Close()
		{
			elementSpawner.Close();	
		}
	}
}
