using UnityEngine;
using UI.AppMenu.StandardMenu.Elements;

namespace UI.AppMenu.StandardMenu
{
	public class OpenSplashButton : MonoBehaviour
	{
		#region Private Methods
	
		private void OnEnable()
		{
			// OnEnable can also run in the editor; the setup below is only for play mode.
			if(!Application.isPlaying) return;

			// if the splash screen is not enabled then remove the button as it serves no purpose
			if(!UIManager.splashEnabled)
			{
				gameObject.SetActive(false);
				return;
			}

			// find the UI camera in order to determine later if the card has been clicked on	
			Camera _uiCamera = NGUITools.FindCameraForLayer(gameObject.layer);
			if(_uiCamera)
			{
				uiCamera = _uiCamera.GetComponent<UICamera>();
			}
		}

		#endregion

		#region Private Variables

		private UICamera	uiCamera	= null;

		#endregion

		public void OnClick()
		{
			// Clicks are ignored while the UI camera is disabled; with no camera found they are
			// still accepted.
			if(uiCamera != null && !uiCamera.enabled) return;

			// don't open when transitioning between states
			if(UIManager.Transitioning) return;
		
			// From the standard menu the button goes to the splash menu state; from any other
			// state it returns to the menu application state.
			if(UIManager.CurrentState == "StandardMenu")
				UIManager.ChangeMenuState("Splash");
			else
				UIManager.ChangeApplicationState(ApplicationManager.ApplicationState.Menu);
		}
	}
}
