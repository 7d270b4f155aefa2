using UI.AppMenu.StandardMenu.Elements;

namespace UI.AppMenu.StandardMenu
{
	/// <summary>
	/// Used within the standard menu to determine what to do when the OnAssetsLoaded callback is called.
	/// </summary>
	public class MenuBehavior : ViewElementBranch
	{
		/// <summary>
		/// Returns true if the menu should be displayed (the section contains elements to display).
		/// </summary>
		public static bool ShouldShow
		{
			// Zero until StandardMenuGenerator.Init is given a non-empty group set.
			get
			{
				return StandardMenuGenerator.groupCount > 0;
			}
		}

		public void OpenAR()
		{
			UIManager.ChangeApplicationState(ApplicationManager.ApplicationState.AR);
		}

		/// <summary>
		/// Activates the menu elements based on the configuration data.
		/// </summary>
		private void Activate()
		{
			// Hides the menu object rather than building an empty menu.
			if(!ShouldShow)
			{
				// log an error as we should never be opening this menu without elements to show
				gameObject.SetActive (false);
				Utilities.Log.Error("UI.AppMenu.StandardMenu.MenuBehavior: Activate: There is no reason we should be opening this menu as there is no elements to show.");
				return;
			}

			// instantiate the menu
			StandardMenuGenerator.Instantiate(this);
		}
	}
}
