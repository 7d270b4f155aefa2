/*
 * Passes clicks on a child object up to the nearest ancestor Element, which then reports its
 * index.
 */
using UnityEngine;

namespace UI.AppMenu.Carousel
{
	public class ElementForwardEvents : MonoBehaviour
	{
		GameObject target;

		void Awake()
		{
			target = NGUITools.FindInParents<Element>(transform).gameObject;
		}

		void OnClick()
		{
			if (target != null)
				target.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
		}
	}
}
