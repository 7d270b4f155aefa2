/*
 * Keeps a column's cards in a CuratedList created with a preferences key, optionally capped at
 * maxCards. It raises the added and removed events only when the list reports a change. Cards
 * already in the list get their masks worked out again on construction.
 */
using System;
using System.Collections.ObjectModel;

namespace UI.Cards.Columns {
	public class ColumnDataCurated : ColumnData {
		public event Action<CardBase> cardAddedEvent {
			add {
				// Removing before adding means a handler subscribed twice still runs only once per
				// event.
				cardAddedEventInternal -= value;
				cardAddedEventInternal += value;
			}
			remove {
				cardAddedEventInternal -= value;
			}
		}
		public event Action<CardBase> cardRemovedEvent {
			add {
				cardRemovedEventInternal -= value;
				cardRemovedEventInternal += value;
			}
			remove {
				cardRemovedEventInternal -= value;
			}
		}
		/// <summary>
		/// Wraps the list that CuratedList returns at call time, and a new wrapper is made on each
		/// read.
		/// </summary>
		public override ReadOnlyCollection<CardBase> cards {
			get {
				return new ReadOnlyCollection<CardBase>(curatedList.GetList());
			}
		}

		private readonly CuratedList<CardBase> curatedList;
		private readonly int maxCards;
		/// <summary>
		/// Starting with an empty handler lets Invoke run without a null check even when nobody has
		/// subscribed.
		/// </summary>
		private event Action<CardBase> cardAddedEventInternal = (CardBase card) => {
		};
		private event Action<CardBase> cardRemovedEventInternal = (CardBase card) => {
		};

		public ColumnDataCurated(string emptyColumnMessage,int maxCards, string prefKey, Action<CardBase> cardAddedAction, Action<CardBase> cardRemovedAction) :
		base(emptyColumnMessage) {
			if (cardAddedAction != null) {
				cardAddedEvent += cardAddedAction;
			}
			if (cardRemovedAction != null) {
				cardRemovedEvent += cardRemovedAction;
			}
			this.maxCards = maxCards;
			curatedList = new CuratedList<CardBase>(prefKey);
			// Masks are rebuilt so they match the current sharing setting. These cards raise no
			// added event, because that event fires only from Add.
			foreach (CardBase card in curatedList.GetList()) {
				card.RefreshMasks();
			}
		}

		public override bool Contains(CardBase card) {
			return curatedList.Contains(card);
		}

		public override bool Contains(int cardID) {
			return curatedList.Find((CardBase card) => {return card.ID == cardID;}) != null;
		}

		public override bool Add (CardBase card)
		{
			// maxCards of zero or less means no limit, as for the card stream.
			if (maxCards > 0 && curatedList.GetList().Count >= maxCards) {
				return false;
			}
			if (curatedList.Add (card)) {
				cardAddedEventInternal.Invoke (card);
				return true;
			}
			return false;
		}

		public override bool Remove(CardBase card) {
			if (curatedList.Remove(card)) {
				cardRemovedEventInternal.Invoke(card);
				return true;
			}
			return false;
		}

		public override bool Remove(int cardID) {
			CardBase foundCard = curatedList.Find((CardBase c) => {return c.ID == cardID;});
			if (curatedList.Remove(foundCard)) {
				cardRemovedEventInternal.Invoke(foundCard);
				return true;
			}
			return false;
		}
	}
}
