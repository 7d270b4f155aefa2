using System.Collections.ObjectModel;

namespace UI.Cards.Columns {
	/// <summary>
	/// Abstract container for managing storing, adding, removing, and getting various card types.
	/// </summary>
	public abstract class ColumnData {

        /// <summary>
        /// Key used to translate the string in a list externaly.
        /// </summary>
		public readonly string emptyColumnLocalizationKey;
		/// <summary>
		/// All the cards in the column.
		/// </summary>
		/// <value>The cards.</value>
		public abstract ReadOnlyCollection<CardBase> cards { get; }
		/// <summary>
		/// Determines whether this instance contains the specified card.
		/// </summary>
		/// <returns><c>true</c> if this instance contains the specified card; otherwise, <c>false</c>.</returns>
		/// <param name="card">Card.</param>
		public abstract bool Contains(CardBase card);
		/// <summary>
		/// Determines whether this instance contains the specified card.
		/// </summary>
		/// <returns><c>true</c> if this instance contains the specified card; otherwise, <c>false</c>.</returns>
		/// <param name="cardID">Card ID.</param>
		public abstract bool Contains(int cardID);
		/// <summary>
		/// Add the specified card.
		/// </summary>
		/// <param name="card">Card.</param>
		public abstract bool Add(CardBase card);
		/// <summary>
		/// Remove the specified card.
		/// </summary>
		/// <param name="card">Card.</param>
		public abstract bool Remove(CardBase card);
		/// <summary>
		/// Removes a card based on its ID.
		/// </summary>
		/// <param name="cardID">Card ID.</param>
		public abstract bool Remove(int cardID);

		/// <summary>
		/// The key is fixed at construction; an empty key means the column has no empty-state text.
		/// </summary>
		protected ColumnData(string emptyColumnLocalizationKey) {
			this.emptyColumnLocalizationKey = emptyColumnLocalizationKey;
		}
	}
}
