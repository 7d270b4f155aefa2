/*
 * Widget style component that carries a reference to an AppStyleGroup asset.
 */
using UnityEngine;

namespace UI.AppMenu.Styles {
	[RequireComponent(typeof(UIWidget))]
	[ExecuteInEditMode]
	public class AppStyleGroupColor : UXWidget {
	
		[SerializeField]
		private AppStyleGroup group;
		
		public AppStyleGroup styleGroup {
			get { return group; }
		}
		
		private void OnEnable() {
			// Only logs when the inherited style is null; the component stays enabled.
			if (style == null) {
				Debug.LogError(string.Format("Missing group type on {0}", name), this);
			}
		}

	}

}
