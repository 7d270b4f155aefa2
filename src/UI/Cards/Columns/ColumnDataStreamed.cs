/*
 * Holds a column's cards as an array that only its creator replaces. The constructor hands out a
 * getter and a setter through out parameters, and Add is not supported. Replacing the array raises
 * listChangedEvent, but removing a single card does not.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections.ObjectModel;

namespace UI.Cards.Columns {
	public class ColumnDataStreamed<T> : ColumnData where T : CardBase {
		public event Action<ColumnData> listChangedEvent {
			add {
				_listChangedEvent -= value;
				_listChangedEvent += value;
			}
			remove {
				_listChangedEvent -= value;
			}
		}

		public override ReadOnlyCollection<CardBase> cards {
			get {
				if (readonlyCardArray != null) {
					return readonlyCardArray;
				}
                // Cached wrapper over the current array. SetCards clears it and Remove rebuilds
                // it, so it never shows an array that has been replaced.
                return readonlyCardArray = new ReadOnlyCollection<CardBase>(cardArray);
			}
		}
		
		private T[] cardArray = new T[0];
        private ReadOnlyCollection<CardBase> readonlyCardArray;
		private event Action<ColumnData> _listChangedEvent = (ColumnData columnData) => { };

		public ColumnDataStreamed(string emptyColumnMessage, out Func<T[]> getCards, out Action<T[]> setCards) : base(emptyColumnMessage) {
			getCards = () => {return cardArray;};
			setCards = SetCards;
		}
		
		public override bool Contains(CardBase card) {			
			// Cards of another subclass are never contained. Array Contains uses the card's
			// Equals, so any card with the same ID matches.
			return card as T != null ? cardArray.Contains((T)card) : false;
		}
		
		public override bool Contains(int cardID) {
			return Array.Find (cardArray, (T card) => {return card.ID == cardID;}) != null;
		}
		
		public override bool Add (CardBase card){
			throw new NotSupportedException();
		}
		
		public override bool Remove(CardBase card) {
			if (Contains (card)) {
				// A new array is built, so an array obtained earlier from getCards still holds the
				// removed card.
				List<T> cardList = cardArray.ToList ();
				cardList.Remove ((T)card);
				cardArray = cardList.ToArray ();
                readonlyCardArray = new ReadOnlyCollection<CardBase>(cardArray);
				return true;
			}
			return false;
		}

		public override bool Remove(int cardID) {
			T foundCard = Array.Find (cardArray, (T c) => {return c.ID == cardID;});
			if (foundCard != null) {
				return Remove (foundCard);
			}
			return false;
		}
		
		private void SetCards(T[] newCards) {
            cardArray = newCards;
            readonlyCardArray = null;
			_listChangedEvent(this);
		}
	}
}
