/*
 * Sets the widget to the inspector size, rounding each value up: 10.2 by 5 becomes 11 by 5.
 */
using UnityEngine;

namespace UI.AppMenu {
	
	public class FormatToSize : FormatTexture {
		
		[SerializeField]
		private Vector2 size = Vector2.one;
		
		protected override void Format() {
			uiTexture.width = (int)Mathf.Ceil(size.x);
			uiTexture.height = (int)Mathf.Ceil(size.y);
		}
		
	}

}
