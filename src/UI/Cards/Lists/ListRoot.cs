/*
 * Creates one card list per column type under offsetRoot, keeps the lists sorted by type and
 * LIST_OFFSET apart on x, and slides the GUI camera across them as the rotator turns. The camera
 * is the first child camera found on enable and is shared statically.
 */
using System.Collections.Generic;
using UI.AppMenu.Carousel;
using UI.Cards.Element.Header;
using UnityEngine;

namespace UI.Cards.Lists
{
	public class ListRoot : MonoBehaviour
	{
		public const float LIST_OFFSET = 1000f;

		readonly List<CardList> cardListInstances = new List<CardList>();

		[SerializeField]
		GameObject cardListPrefab = null;
		public static Camera guiCamera { get; private set; }

		[SerializeField]
		Transform offsetRoot = null;

		Transform cameraTransform;
		float degreeStep;

		public int GetIndexOfListType(CardColumnType listType)
		{
			// Returns -1 when no list of that type exists.
			return cardListInstances.FindIndex(cl => cl.listType == listType);
		}

		/// <summary>
		/// Returns the existing list for a type, or spawns, initializes and activates a new one.
		/// After an insert, every list is re-sorted and repositioned because the indices shift. The
		/// first call also hooks into the rotator.
		/// </summary>
		public CardList AddList(CardColumnType listType)
		{
			var foundInstance = cardListInstances.Find(cl => cl.listType == listType);
			var rotator = FindObjectOfType<Rotator>();

			if (!cameraTransform)
			{
				cameraTransform = guiCamera.transform;

				if (rotator)
				{
					degreeStep = rotator.degreeStep;
					rotator.rotateEvent += RotateCamera;
				}
			}

			if (!foundInstance)
			{
				var spawnedObject = (GameObject)Instantiate(cardListPrefab);
				spawnedObject.transform.parent = offsetRoot;
				foundInstance = spawnedObject.GetComponentInChildren<CardList>(true);
				foundInstance.Initialize(listType, rotator);
				cardListInstances.Add(foundInstance);
				cardListInstances.Sort((a, b) => a.listType.CompareTo(b.listType));

				foreach (var list in cardListInstances)
					list.ReInit(this);

				spawnedObject.SetActive(true);
			}

			return foundInstance;
		}

		void OnEnable()
		{
			guiCamera = gameObject.GetComponentsInChildren<Camera>()[0];
		}

		void OnDestroy()
		{
			guiCamera = null;
			ThumbnailManager.Stop();
		}

		void RotateCamera(float angle)
		{
			// Converts the angle into a count of lists. With degreeStep 90, an angle of 180 gives
			// offset 2 and camera x -2000. A step of zero keeps the offset at 0.
			var offset = degreeStep != 0 ? angle / degreeStep : 0;
			cameraTransform.localPosition = Vector3.right * -LIST_OFFSET * offset;
		}

		// Used for EventDelegate.
		void Deactivate()
		{
			foreach (var instance in cardListInstances)
				instance.Close();
		}
	}
}
