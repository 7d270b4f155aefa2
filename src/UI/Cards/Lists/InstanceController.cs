/*
 * On its Activate event, asks the ListRoot to add a list for its column type. It disables itself
 * instead when that column does not exist.
 */
using UnityEngine;

namespace UI.Cards.Lists
{
	public class InstanceController : MonoBehaviour
	{
		[SerializeField]
		CardColumnType type = CardColumnType.Invalid;

		// Used as an event method
		void Activate()
		{
			if (!CardManager.HasCardColumn(type))
			{
				enabled = false;
				return;
			}

			var listRoot = FindObjectOfType<ListRoot>();

			if (!listRoot)
			{
				Utilities.Log.Error("InstanceController: Activate: Could not find the ListRoot.");
				return;
			}

			listRoot.AddList(type);
		}

		// Used as an event method
		void Deactivate()
		{
		}
	}
}
