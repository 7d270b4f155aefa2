/*
 * Shows the splash while the app is paused and hides it again once the UI reports a menu state
 * after resuming. On pause it activates this object and its children, turns off the card list's
 * GUI camera and draws one frame with its own camera. On resume it polls every frame for a
 * non-empty menu state; restarting the wait replaces any earlier poll.
 */
using UnityEngine;
using System.Collections;

namespace UI.AppMenu
{
	public class SplashUI : MonoBehaviour 
	{
		[SerializeField]
        private Camera guiCamera;
		private IEnumerator waitForUI = null;

		private void OnApplicationPause(bool pause)
		{
			if(pause)
			{
				StopWaitForUI();
				Activate();
			}
			else
			{
				StartWaitForUI();
			}
		}
		
		void StartWaitForUI()
		{
			StopWaitForUI();
			waitForUI = WaitForUI();
			StartCoroutine(waitForUI);
		}
		
		void StopWaitForUI()
		{
			if(waitForUI != null)
			{
				StopCoroutine(waitForUI);
				waitForUI = null;
			}
		}

		private IEnumerator WaitForUI()
		{
			while(string.IsNullOrEmpty(UIManager.GetMenuState()))
			{
				yield return new WaitForEndOfFrame();
			}
			// Deactivate hides the children and restores the card list camera, but leaves this
			// object active.
			Deactivate();
			waitForUI = null;
		}

		private void Activate()
		{
			gameObject.SetActive(true);
			for(int i = 0; i < transform.childCount; i++)
			{
				transform.GetChild(i).gameObject.SetActive(true);
			}
			if(Cards.Lists.ListRoot.guiCamera != null)
				Cards.Lists.ListRoot.guiCamera.enabled = false;
            // Render draws the splash immediately rather than waiting for the next frame, and the
            // camera is re-enabled afterwards.
            guiCamera.enabled = false;
			guiCamera.Render();
			guiCamera.enabled = true;
		}

		private void Deactivate()
		{
			for(int i = 0; i < transform.childCount; i++)
			{
				transform.GetChild(i).gameObject.SetActive(false);
			}
			if(Cards.Lists.ListRoot.guiCamera != null)
				Cards.Lists.ListRoot.guiCamera.enabled = true;
        }
    }
}
