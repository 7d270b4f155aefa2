/*
 * Stores a column's cards in a dictionary keyed by card ID, so a card's ID decides whether it is
 * present and at most one card per ID is kept. Add and Remove raise the added and removed events
 * only when the dictionary actually changes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections.ObjectModel;

namespace UI.Cards.Columns {
    public class ColumnDataHashTable : ColumnData {
        private readonly Dictionary<int, CardBase> dictionary = new Dictionary<int, CardBase>();

        private event Action<CardBase> addedEvent = (CardBase cb) => { };
        private event Action<CardBase> removeEvent = (CardBase cb) => { };

        public event Action<CardBase> cardAddedEvent {
            add {
                addedEvent -= value;
                addedEvent += value;
            }
            remove {
                addedEvent -= value;
            }
        }
        public event Action<CardBase> cardRemovedEvent {
            add {
                removeEvent -= value;
                removeEvent += value;
            }
            remove {
                removeEvent -= value;
            }
        }

        public override ReadOnlyCollection<CardBase> cards {
            get {
                // Copies the values into a new list on every read. Dictionary value order is not
                // guaranteed, so callers should not rely on insertion order.
                return new ReadOnlyCollection<CardBase>(dictionary.Values.ToList());
            }
        }

        public ColumnDataHashTable() : base(null) { }

        public override bool Contains(CardBase card) {
            return dictionary.ContainsKey(card.ID);
        }
        public override bool Contains(int cardID) {
            return dictionary.ContainsKey(cardID);
        }
        public override bool Add(CardBase card) {
            if (!dictionary.ContainsKey(card.ID)) {
                dictionary.Add(card.ID, card);
                addedEvent(card);
                return true;
            }
            return false;
        }
        public override bool Remove(CardBase card) {
            // Removal is by ID, so the event receives the card passed in, which may be a different
            // object from the one stored.
            if (dictionary.Remove(card.ID)) {
                removeEvent(card);
                return true;
            }
            return false;
        }
        public override bool Remove(int cardID) {
            if (Contains(cardID)) {
                // The stored card is fetched before removal so the event gets that object.
                CardBase card = dictionary[cardID];
                dictionary.Remove(cardID);
                removeEvent(card);
                return true;
            }
            return false;
        }
		public CardBase Find(CardBase card){
			// Throws KeyNotFoundException when no card with this ID is stored.
			return dictionary [card.ID];
		}
    }
}
