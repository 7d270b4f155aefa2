/*
 * On click, steps the scene's ARMenu back one state, or opens it at Tier1 when it is at Closed or
 * lower.
 */
using UnityEngine;
using Utilities;

namespace UI.AppMenu.ArMenu
{
	public class ARMenuButton : MonoBehaviour
	{
		private ARMenu menu;

		void OnEnable()
		{
#pragma warning disable 0618
			menu = FindObjectOfType<ARMenu>();
#pragma warning restore 0618
		}

		void OnClick()
		{
			if (menu == null)
			{
				Log.Error("ARMenuButton: OnClick: Could not locate the ARMenu.");
				return;
			}
			menu.state = menu.state > ARMenuState.Closed ? menu.state - 1 : ARMenuState.Tier1;
		}
	}
}
