/*
 * One carousel entry placed on a circle. Awake registers it with the ElementSpawner and localizes
 * its label from the column type, and Init supplies its slot. The Rotate delegate handed back by
 * Init moves and fades the entry as the carousel turns, and a click reports the entry's index
 * through the switch callback.
 */
using System;
using UnityEngine;

namespace UI.AppMenu.Carousel
{
	public class Element : MonoBehaviour, IRotatorElement
	{
		ElementSpawner.SpawnerData spawnerData;
		Transform parentTransform;
		Transform transformCache;
		UIWidget widget;

		int index;
		float radius;
		float localAngle;
		Action<int> switchIndex;

		public string id { get; private set; }

		/// <summary>
		/// Hands Rotate back through rotateMethod, so the caller moves this entry from its own
		/// angle.
		/// </summary>
		public void Init(int index, float radius, float localAngle, Action<int> switchIndex, out Action<float> rotateMethod)
		{
			this.index = index;
			this.radius = radius;
			this.localAngle = localAngle;
			this.switchIndex = switchIndex;
			rotateMethod = Rotate;
		}

		void Awake()
		{
			// Skipped outside play mode, so its components stay in place in the editor.
			if (!Application.isPlaying)
				return;

			transformCache = transform;
			parentTransform = transformCache.parent;

			Destroy(GetComponent<UIPanel>());
			Destroy(GetComponent<Rigidbody>());
			widget = GetComponentInChildren<UIWidget>();
			// The spawner fills spawnerData through the out parameter, and the entry's id comes
			// from that data.
			FindObjectOfType<ElementSpawner>().RegisterElement(out spawnerData);
			id = spawnerData.rootName;
			spawnerData.isAppliedToSpawner = true;

			var localizedLabel = gameObject.GetComponentInChildren<UILocalize>();

			if (localizedLabel != null)
			{
				localizedLabel.key = spawnerData.columnType.ToString().ToLower();
				localizedLabel.value = Localization.Get(localizedLabel.key);

				var label = localizedLabel.GetComponent<UILabel>();

				if(label)
					label.ParentHasChanged();
			}
			else
			{
				Utilities.Log.Error("CarouselElement: Awake: Could not find UILabel.");
			}
		}

		// Used as Event method.
		void FinishedIntro()
		{
			spawnerData.finishedIntro = true;
		}

		/// <summary>
		/// Projects the entry's angle onto x. With radius 300, an angle of 90 gives cos 0, x 0 and
		/// full scale and alpha. An angle of 0 gives x 300 with scale and alpha 0, so entries fade
		/// out toward the sides.
		/// </summary>
		void Rotate(float parentAngle)
		{
			if (parentTransform == null)
				return;

			var angle = parentAngle + localAngle;

			var cosAngle = Mathf.Cos(angle * Mathf.Deg2Rad);

			var localPosition = parentTransform.localPosition;
			localPosition.x = cosAngle * radius;
			parentTransform.localPosition = localPosition;

			var cosAngleAbs = 1 - Mathf.Abs(cosAngle);
			widget.alpha = cosAngleAbs > 0 ? cosAngleAbs : 0;
			transformCache.localScale = Vector3.one * cosAngleAbs;
		}

		// Used for EventDelegate.
		void OnClick()
		{
			switchIndex(index);
		}
	}
}
