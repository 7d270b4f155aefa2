using UnityEngine;
using UI.AppMenu.StandardMenu;

namespace UI.AppMenu
{
	public class HomeMenuButton : MonoBehaviour 
	{
		[SerializeField]
		private OpenSplashButton alternateButton;
		private UICamera uiCamera;
		
		public void OnClick () 
		{
			//Ignore clicks when disabled to prevent false triggers when the ARCamera is right in front of the screen and interfering with the sensitivity of NGUI.
			if(uiCamera != null && !uiCamera.enabled)
				return;

			// Ignore clicks while transitioning
			if(UIManager.Transitioning)
				return;


			switch(UIManager.CurrentState)
			{
				case "Intro":
					UIManager.ChangeMenuState("Splash");
					break;
				case "AR": 		    
				case "ARMenuCard": 	
				case "OpenMenuButton": 
					UIManager.ChangeApplicationState(ApplicationManager.ApplicationState.Menu);
					break;
				default:
					UIManager.ChangeMenuState("StandardMenu");
					break;				
			}
		}

		void OnEnable()
		{
			Camera cam = NGUITools.FindCameraForLayer(gameObject.layer);
			if(cam != null)
			{
				uiCamera = cam.GetComponent<UICamera>();
			}
			// This button hides itself when the menu should not show, and the alternate splash
			// button takes its place.
			gameObject.SetActive(MenuBehavior.ShouldShow);
			if(alternateButton != null)
			{
				alternateButton.gameObject.SetActive(!MenuBehavior.ShouldShow);
			}
		}
	}
}
