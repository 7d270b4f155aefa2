/*
 * Switches the panel between soft clipping with culling while dragging, and constraining content
 * without clipping or drag culling.
 */
using UnityEngine;

namespace UI.Cards.Lists
{
	[RequireComponent(typeof(UIPanel), typeof(UIScrollView))]
	public class PanelController : MonoBehaviour
	{
		[SerializeField]
		UIPanel panel = null;

		public void EnableAlphaClip(bool value)
		{
			panel.cullWhileDragging = value;
			panel.clipping = value ? UIDrawCall.Clipping.SoftClip : UIDrawCall.Clipping.ConstrainButDontClip;
		}
	}
}
