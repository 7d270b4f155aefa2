/*
 * Passes itself to StandardMenuGenerator.SetupHeader each time it is enabled.
 */
using UnityEngine;

namespace UI.AppMenu.StandardMenu.Elements {
	
	public class StandardMenuHeader : MonoBehaviour {
	
		private void OnEnable() {
			StandardMenuGenerator.SetupHeader(this);
		}
		
	}

}
