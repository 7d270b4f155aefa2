using VELRIRA.Logic.Utility;
using System;
using System.Collections.Generic;
using System.Linq;
using UI.Cards.Columns;
using UI.Cards.Element;
using UnityEngine;
using Utilities;

namespace UI.Cards {
	/// <summary>
	/// Manages the cards on a given screen.
	/// </summary>
	public class CardManager : MonoBehaviour, IConnectivityResponder {
		/// <summary>
		/// Response to connectivity.
		/// </summary>
		/// <param name='connectivity'>
		/// Connectivity.
		/// </param>
		public void GotConnectionResponse(ConnectivityStatus connectivity) {
			if (connectivity == ConnectivityStatus.FullConnectivity) {
				// The responder is removed before refreshing so one restored connection triggers
				// one refresh.
				IOManager.UnregisterConnectivityResponder(this);
				RefreshCardStreams();
			}
		}

		/// <summary>
		/// Dictionary for <c>CardColumnType</c> and it's <c>ColumnData.</c>
		/// </summary>
		private readonly Dictionary<CardColumnType, ColumnData> columnData = new Dictionary<CardColumnType, ColumnData>();
		/// <summary>
		/// Maximum number of cards to stream.
		/// </summary>
		private int maxCards, lastFrameRefreshed;
		private bool dontAllowSharing;
		private Func<CardBase[]> getDiscoverCards;
		private Func<OfferCard[]> getOfferCards;
		private Action<CardBase[]> setDiscoverCards;
		private Action<OfferCard[]> setOfferCards;

		#region Setup
		/// <summary>
		/// The static, singleton instance for this object.
		/// </summary>
		private static CardManager instance = null;
		
		/// <summary>
		/// Configures the CardManager for the given screen.
		/// </summary>
		/// <param name='maxCards'>
		/// Max cards.
		/// </param>
		/// <param name='columnTypeFlags'>
		/// Column type flags.
		/// </param>
		public void Configure (int maxCards, int columnTypeFlags, bool dontAllowSharing) {
			// The last configured manager becomes the static instance that the static accessors
			// read.
			CardManager.instance = this;
			this.maxCards = maxCards;
			this.dontAllowSharing = dontAllowSharing;
			
			// Reconfiguring replaces all existing columns.
			columnData.Clear();
			for (CardColumnType cardColumnType = CardColumnType.Discover; cardColumnType < CardColumnType.Total; ++cardColumnType) {
				
				// Each column type is enabled by its bit, e.g. flags 0b0101 enable the types with
				// values 0 and 2.
				if ((columnTypeFlags & (1 << (int)cardColumnType)) != (1 << (int)cardColumnType)) continue;

				// The Experience column has no empty-state key.
				string emptyLocalizationKey = cardColumnType == CardColumnType.Experience ?
					String.Empty :
					string.Format("empty{0}", cardColumnType.ToString());
							
				ColumnData newColumn = null;
				switch (cardColumnType) {
						
				case CardColumnType.Discover:
					// The streamed column hands back its getter and setter through out parameters;
					// CardsReturned uses them to compare and replace cards.
					newColumn = new ColumnDataStreamed<CardBase>(emptyLocalizationKey, out getDiscoverCards, out setDiscoverCards);
					break;
				case CardColumnType.Offers:
					newColumn = new ColumnDataStreamed<OfferCard>(emptyLocalizationKey, out getOfferCards, out setOfferCards);
					break;
				case CardColumnType.Favorites:
					// The favourite callback sends empty strings for experience fields when the
					// card has none.
					newColumn = new ColumnDataCurated(emptyLocalizationKey, maxCards, GlobalDataKeys.PlayerPrefKeys.FAVOURITES_KEY, card => { 
						if (card.Experience == null){ 
							ApplicationManager.Instance.AnalyticsReporter.LogFavorite(card.ID.ToString(), card.URL, string.Empty, string.Empty, string.Empty, string.Empty);
						} else { 
							ApplicationManager.Instance.AnalyticsReporter.LogFavorite(card.ID.ToString(), card.URL, card.Experience.TargetID, card.Experience.id, card.Experience.ProjectID, card.Experience.ContentID);
						}
					}, null);
					break;
				case CardColumnType.Experience:
					newColumn = new ColumnDataHashTable();
					break;
				}
				
				if (newColumn != null) {
					columnData[cardColumnType] = newColumn;	
				} else {
					Log.Error(string.Format("CardManager: Configure: ColumnData for {0} was not defined.", cardColumnType));
				}
			}
			RefreshCardStreams();
			// Each Configure call subscribes another pause handler on the same event.
			ApplicationManager.DoOnApplicationPause += new Action<bool>(DoOnApplicationPause);
		}
#endregion

		#region Property getters for current column data
		/// <summary>
		/// Gets the column that is favorite cards.
		/// </summary>
		/// <value>The favorites column data.</value>
		public static ColumnDataCurated favorites {
			get { return (ColumnDataCurated)GetCardColumn(CardColumnType.Favorites); }
		}
		/// <summary>
		/// Gets the column that is discover cards
		/// </summary>
		/// <value>The discover column data.</value>
		public static ColumnDataStreamed<CardBase> discover {
			get { return (ColumnDataStreamed<CardBase>)GetCardColumn(CardColumnType.Discover); }
		}
		/// <summary>
		/// Gets the column that is offers cards
		/// </summary>
		/// <value>The offers column data.</value>
		public static ColumnDataStreamed<OfferCard> offers {
			get { return (ColumnDataStreamed<OfferCard>)GetCardColumn(CardColumnType.Offers); }
		}
		/// <summary>
		/// Gets the column that is experience cards
		/// </summary>
		/// <value>The experiences column data.</value>
		public static ColumnDataHashTable experiences {
			get { return (ColumnDataHashTable)GetCardColumn(CardColumnType.Experience); }
		}
		#endregion

		#region Column Operations
		/// <summary>
		/// Returns true if a column has been defined for this CardColumnType
		/// </summary>
		/// <returns><c>true</c>, if the card column exists, <c>false</c> otherwise.</returns>
		/// <param name="column">Column.</param>
		public static bool HasCardColumn(CardColumnType column) {
			// False before any Configure call, so the column getters return null instead of
			// throwing.
			return CardManager.instance != null ? CardManager.instance.columnData.ContainsKey(column) : false;
		}

		/// <summary>
		/// Return's the column data, or null if it doens't exist.
		/// </summary>
		/// <returns>The card column.</returns>
		/// <param name="column">Column.</param>
		public static ColumnData GetCardColumn(CardColumnType column) {
			return (HasCardColumn(column)) ? CardManager.instance.columnData[column] : null;
		}

		/// <summary>
		/// Whether sharing is disallowed; true when no manager is configured.
		/// </summary>
		/// <value><c>true</c> if disabled; otherwise, <c>false</c>.</value>
		public static bool DontAllowSharing {
			get {
				if (CardManager.instance != null) return CardManager.instance.dontAllowSharing;
				else return true;
			}
		}
		#endregion

		#region Card Retreival and Streaming
		/// <summary>
		/// Re-request the card stream incase new cards are available.
		/// </summary>
		public static void RefreshCardStreams() {
			// Calls in the same frame are merged into one request; this throws before Configure
			// has set an instance.
			if (CardManager.instance.lastFrameRefreshed != Time.frameCount) {
				CardManager.instance.lastFrameRefreshed = Time.frameCount;
				// Don't refresh the element columns, just the streaming ones.
				if (HasCardColumn(CardColumnType.Discover) || HasCardColumn(CardColumnType.Offers)) {
					IOManager.GetCardStream(new IOManager.AssetReturned<CardBase[]>(instance.CardsReturned), CardManager.instance.maxCards);
				}
			}
		}

		private void DoOnApplicationPause(bool pause) {
			if (!pause) {
				RefreshCardStreams();
			}
		}

		/// <summary>
		/// Handle the returned cards.
		/// </summary>
		/// <param name='newCards'>
		/// Card bases.
		/// </param>
		private void CardsReturned(CardBase[] newCards, string url, string error) {
			
			
			// A null card array is handled as an error even when the error string is empty.
			if (string.IsNullOrEmpty(error) && newCards != null) {
				
				// Sort our cards before sending them through.
				Array.Sort<CardBase>(newCards, (cb1, cb2) => { return cb1.ID.CompareTo(cb2.ID); });
				
				CardBase[] newDiscoverCards = HasCardColumn(CardColumnType.Discover) ?
					newCards.Where(c => !(c.GetType() == typeof(OfferCard))).ToArray() : new CardBase[0];
				OfferCard[] newOfferCards = HasCardColumn(CardColumnType.Offers) ?
					Array.ConvertAll<CardBase, OfferCard>(newCards.Where(c => c.GetType() == typeof(OfferCard)).ToArray(), card => (OfferCard)card) : new OfferCard[0];
				
				// Columns are replaced only when their content changed, and the replacement runs
				// on the main thread.
				if (getDiscoverCards != null && !ListsAreEqual(newDiscoverCards, getDiscoverCards())) {
					Loom.QueueOnMainThread(() => { setDiscoverCards(newDiscoverCards); });
				}
				if (getOfferCards != null && !ListsAreEqual(newOfferCards, getOfferCards())) {
					Loom.QueueOnMainThread(() => { setOfferCards(newOfferCards); });
				}
			} else {
				// A cancelled request raises a soft error; any other error raises a hard error.
				if (string.Compare(error, GlobalDataKeys.IO.CANCELED, StringComparison.OrdinalIgnoreCase) != 0) {
					ErrorSystem.RaiseHardError(new UnityEngine.UnityException("Card Manager: Cards Returned: " + error), GlobalDataKeys.ErrorKeys.DOWNLOAD_ERROR);
				} else {
					ErrorSystem.RaiseSoftError(new UnityEngine.UnityException("Card Manager: Cards Returned: " + error));
				}
				// After any failure the manager waits for connectivity and then refreshes again.
				IOManager.RegisterConnectivityResponder(this);
			}
		}

		private static bool ListsAreEqual(System.Collections.IEnumerable list1, System.Collections.IEnumerable list2) {
			// Two null lists are equal; one null list is never equal to a list.
			if (list1 == null || list2 == null) return list1 == null && list2 == null;
			
			System.Collections.IEnumerator enumerator1 = list1.GetEnumerator();
			System.Collections.IEnumerator enumerator2 = list2.GetEnumerator();
			while (enumerator1.MoveNext()) {
				// The lists must hold equal elements in the same order, e.g. [1,2] and [2,1]
				// differ.
				if (!enumerator2.MoveNext() || !enumerator1.Current.Equals(enumerator2.Current)) {
					return false;
				}
			}
			// A leftover element in either list means the lengths differ.
			if (enumerator1.MoveNext() || enumerator2.MoveNext()) return false;
			
			return true;
		}
		#endregion
	}
}
