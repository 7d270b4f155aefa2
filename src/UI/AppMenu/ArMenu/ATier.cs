/*
 * Base class for one ring of tier buttons in the AR menu. Buttons register themselves, are kept
 * sorted by the subclass's ButtonSort, and get evenly spaced target rotations from
 * SetupRotationSetting. That layout pass is deferred with a zero-delay Invoke, so several adds or
 * removes in a row produce one pass. Activate subscribes the subclass to experience cards being
 * added and removed. SetToClose springs every rotation toward zero until the component is
 * disabled.
 */
using UnityEngine;
using UI.Cards;
using Utilities;
using System.Collections.Generic;
using System.Collections;

namespace UI.AppMenu.ArMenu
{
	public abstract class ATier : ViewElementBranch
	{
		private const int MAX_BUTTONS = 4;
		private const float CLOSING_STRENGTH = 10f;

		private const string BUTTON_NOT_FOUND_ERROR = "ATier::RemoveButton - Could not find button with name \"{0}\".";
		private const string BUTTON_ALREADY_EXISTS_ERROR = "ATier::{0} - Button already exists for name \"{1}\". Destroying/aborting.";

		public abstract TierLevel Level { get; }

		private float offset = 0.0f;

		private float finalLocalRotation;

		private float closingLerp = 0.0f;

		/// <summary>
		/// Handle to the running close coroutine, so a second SetToClose can stop it before
		/// starting another.
		/// </summary>
		private IEnumerator hideElements = null;
		protected abstract void CardAdded(CardBase newCard);
		protected abstract void CardRemoved(CardBase oldCard);
		protected abstract void DoActivate();

		private List<TierButton> tierButtons = new List<TierButton>();


		protected abstract int ButtonSort(TierButton a, TierButton b);

		public float LocalRotation
		{
			get { return finalLocalRotation; }
			// The ring may scroll half a step past either end. For example, with step 0.125 the
			// allowed range is -0.0625 to RotationMax + 0.0625.
			set { finalLocalRotation = Mathf.Clamp(value, -halfStep, RotationMax + halfStep); }
		}

		public float Rotation { get { return offset - finalLocalRotation; } }
		public float RotationMax { get; private set; }
		public int ButtonCount { get { return tierButtons.Count; } }

		protected float step { get; private set; }

		private float halfStep { get; set; }

		public void Activate()
		{
			if (experienceCardsAvailible)
			{
				CardManager.experiences.cardAddedEvent += CardAdded;
				CardManager.experiences.cardRemovedEvent += CardRemoved;
			}
			DoActivate();
		}

		public void SetToClose()
		{
			if (hideElements != null)
				StopCoroutine(hideElements);
			hideElements = HideElements();
			StartCoroutine(hideElements);
		}

		protected bool experienceCardsAvailible
		{
			get
			{
				return !CardManager.DontAllowSharing && CardManager.HasCardColumn(CardColumnType.Experience);
			}
		}

		public virtual void RegisterNewButton(TierButton newButton)
		{
			// A button already in the list is treated as a duplicate, and its object is destroyed
			// instead of being registered.
			if (!tierButtons.Contains(newButton))
			{
				tierButtons.Add(newButton);
				tierButtons.Sort(ButtonSort);
				InvokeSetupRotationSetting();
			}
			else
			{
				Log.Warning(string.Format(BUTTON_ALREADY_EXISTS_ERROR, "RegisterNewButton", newButton.ButtonName));
				Destroy(newButton.gameObject);
			}
		}

		protected bool HasButton(string buttonName)
		{
			return GetButton(buttonName) != null;
		}

		protected void AddButton(string buttonName, string prefabPath)
		{
			// This only loads the prefab into a branch named after the button; tierButtons itself
			// grows only through RegisterNewButton.
			if (!HasButton(buttonName))
			{
				SetBranchElements(buttonName, new string[] { prefabPath });
			}
			else
			{
				Log.Warning(string.Format(BUTTON_ALREADY_EXISTS_ERROR, "AddButton", buttonName));
			}
		}

		protected void RemoveButton(string buttonName)
		{
			TierButton tierButton = GetButton(buttonName);
			if (tierButton != null)
			{
				tierButtons.Remove(tierButton);
				// The button leaves the list at once, while its branch is emptied through a view
				// transition.
				SetBranchElements(buttonName, new string[0]);
				InvokeSetupRotationSetting();
			}
			else
			{
				Log.Warning(string.Format(BUTTON_NOT_FOUND_ERROR, buttonName));
			}
		}

		private void SetupRotationSetting()
		{
			// Up to three buttons all fit; from four on, three are visible and the rest scroll.
			// For example, 5 buttons give 3 visible and 2 hidden, step 1/3*0.5 ≈ 0.167, offset
			// 0.333, RotationMax 0.333, and targets 0, 0.167, 0.333, 0.5, 0.667.
			int maxVisibleItemCount = tierButtons.Count < MAX_BUTTONS ? tierButtons.Count : MAX_BUTTONS - 1;

			int hiddenItemCount = tierButtons.Count - maxVisibleItemCount;

			// The count check avoids dividing by zero when there are no buttons; step, offset
			// adjustment and RotationMax then become 0.
			step = tierButtons.Count != 0 ? 1f / maxVisibleItemCount * 0.5f : 0;
			halfStep = step * 0.5f;
			offset = 0.25f + step * 0.5f;
			float visibleItemSteps = hiddenItemCount * step;
			RotationMax = visibleItemSteps;
			for (int i = 0; i < tierButtons.Count; i++)
			{
				tierButtons[i].targetLocalRotation = step * i;
			}
		}

		private IEnumerator HideElements()
		{
			// The values spring towards 0 each frame, as the buttons spring after them, until the
			// component is disabled.
			while (enabled)
			{
				// Multiplying by 1 minus the spring fraction shrinks each value geometrically, by
				// a frame-rate-dependent amount each frame.
				closingLerp = NGUIMath.SpringLerp(CLOSING_STRENGTH, Time.deltaTime);
				float delta = 1 - closingLerp;
				foreach (TierButton tierButton in tierButtons)
				{
					tierButton.targetLocalRotation *= delta;
				}
				finalLocalRotation *= delta;
				offset *= delta;
				yield return new WaitForEndOfFrame();
			}

			// Cleared so a later SetToClose does not try to stop a coroutine that has already
			// ended.
			hideElements = null;
		}

		private void InvokeSetupRotationSetting()
		{
			if (!IsInvoking("SetupRotationSetting"))
			{
				Invoke("SetupRotationSetting", 0);
			}
		}

		private TierButton GetButton(string buttonName)
		{
			TierButton tierButton = tierButtons.Find(delegate(TierButton targetButton)
			{
				return targetButton.ButtonName == buttonName;
			});

			return tierButton;
		}

		void OnDestroy()
		{
			// Uses the same condition as Activate, so handlers are removed only where they could
			// have been added.
			if (experienceCardsAvailible)
			{
				CardManager.experiences.cardAddedEvent -= CardAdded;
				CardManager.experiences.cardRemovedEvent -= CardRemoved;
			}
		}
	}
}
