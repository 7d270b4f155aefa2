/*
 * On click, and only when no UI transition is running, plays the intro view immediately under
 * "Element Root". It then moves on to the splash if enabled, otherwise the standard menu if it
 * should show, otherwise AR.
 */
using UnityEngine;
using UI.AppMenu.StandardMenu;

class IntroSkipButton : MonoBehaviour
{
	public string[] splashIntroView;

	void OnClick()
	{
		if(UIManager.Transitioning)
		{
			return;
		}
		
		ViewTransition.Prepare(splashIntroView, ViewTransition.Intent.Immediate, "Element Root").Play(false);
		
		if(UIManager.splashEnabled)
		{
			UIManager.ChangeMenuState("Splash");
		}
		else if(MenuBehavior.ShouldShow)
		{
			UIManager.ChangeMenuState("StandardMenu");
		}
		else 
		{
			UIManager.ChangeApplicationState(ApplicationManager.ApplicationState.AR);
		}
	}
}
