/*
 * Builds one card button per experience card and snaps the row to steps after a horizontal drag.
 * CardAdded queues the card in pendingCards and asks the base tier for a button from the card
 * prefab. When that button starts, it calls RegisterNewButton, which dequeues the oldest pending
 * card and attaches it. Because the queue is first-in-first-out, buttons must register in the
 * order they were requested, or titles and cards get paired wrongly.
 */
using System.Collections.Generic;
using UI.Cards;
using UnityEngine;
using Utilities;

namespace UI.AppMenu.ArMenu {
	/// <summary>
	/// Menu system for scrolling form card levels.
	/// </summary>
	public class Tier2 : ATier {
		/// <summary>Path to card prefab.</summary>
		private const string CARD_BUTTON_PREFAB_PATH = "_ArMenu/_MenuElements/_TierButtons/Tier Button Card";
		/// <summary>Error message for when a card gets added without a card.</summary>
		private const string CARD_BUTTON_WITHOUT_CARD_ERROR = "Tier2::RegisterNewButton - A CardButton was made without an experience card available! Destroying.";

		/// <summary>Tier level for this tier.</summary>
		public override TierLevel Level {
			get { return TierLevel.TierLevel2; }
		}

		/// <summary>Compares a and b.</summary>
		/// <returns>Ascending sort comparison of card titles.</returns>
		/// <param name="a">Card a.</param>
		/// <param name="b">Card b.</param>
		protected override int ButtonSort(TierButton a, TierButton b) {
			// A button without a titled card is ordered before the other one; titled cards compare
			// by title, so "Alpha" against "Beta" gives a negative result.
			CardTierButton catA = a as CardTierButton;
			CardTierButton catB = b as CardTierButton;
			if (catA == null || catA.Card == null || string.IsNullOrEmpty(catA.Card.Title)) {
				return -1;
			}
			if (catB == null || catB.Card == null || string.IsNullOrEmpty(catB.Card.Title)) {
				return 1;
			}
			return catA.Card.Title.CompareTo(catB.Card.Title);
		}

		private readonly Queue<CardBase> pendingCards = new Queue<CardBase>();

		public override void RegisterNewButton (TierButton newButton){
			// An empty queue means no card is waiting for this button, so the button is destroyed
			// instead of being registered with no card.
			if (pendingCards.Count > 0){
				CardBase card = pendingCards.Dequeue();
				newButton.gameObject.name = card.Title;
				((CardTierButton) newButton).Card = card;  
				base.RegisterNewButton (newButton);
			} else {
				Log.Error(CARD_BUTTON_WITHOUT_CARD_ERROR);
				Destroy(newButton.gameObject);
			}
		}

		float widgetScale;
		int fingerIndex;

		protected override void DoOnEnable()
		{
			UIWidget ancestor = NGUITools.FindInParents<UIWidget>(transform);
			// Maps drag pixels to rotation units: with a width of 400, the scale is 1/800, so an
			// 80-pixel drag adds 0.1.
			widgetScale = 1f / (ancestor.width * 2f);
		}
		protected override void DoActivate() {
			LocalRotation = 0f;
			if (CardManager.experiences != null && CardManager.experiences.cards != null) {
				foreach (UI.Cards.CardBase card in CardManager.experiences.cards) {
					if (card == null) {
						continue;
					}
					CardAdded(card);
				}
			}
		}
		protected override void CardAdded(UI.Cards.CardBase cardBase) {
			// A card is queued only when no button has its title, so the queue does not get a card
			// that no new button would claim.
			if (!HasButton(cardBase.Title)) pendingCards.Enqueue(cardBase);
			AddButton(cardBase.Title, CARD_BUTTON_PREFAB_PATH);
		}
		protected override void CardRemoved(CardBase cardBase) {
			RemoveButton(cardBase.Title);
		}
		private void OnDrag(DragGesture gesture)
		{
			FingerGestures.Finger finger = gesture.Fingers[0];
			if (gesture.Phase == ContinuousGesturePhase.Started) {
				// Only a drag that starts on this tier is tracked, and its finger index is stored
				// so other fingers are ignored until it ends.
				if (gesture.Selection != base.gameObject) {
					return;
				}
				fingerIndex = finger.Index;
			}
			else if (fingerIndex == finger.Index) {
				if (gesture.Phase == ContinuousGesturePhase.Updated) {
					float delta = widgetScale * gesture.DeltaMove.x;
					LocalRotation += delta;
				}
				else {
					// Any phase other than Updated snaps to the nearer step, clamped to the range
					// 0 to RotationMax; with step 0.25 and rotation 0.6: rem 0.1, down 0.5, up
					// 0.75, and 0.1 <= 0.15 picks 0.5.
					float rem = LocalRotation % step;
					float down = Mathf.Max(LocalRotation - rem, 0f);
					float up = Mathf.Min(LocalRotation + step - rem, this.RotationMax);
					LocalRotation = LocalRotation - down <= up - LocalRotation ? down : up;
				}
			}
		}
	} 
}
