/*
 * Holds one column of cards in a scrolling table, spawning or closing each card as a named view
 * branch. Cards wait in cardsToSpawn until the AddCards coroutine creates their branches one at a
 * time. Each spawned card then calls Register, which moves it into cardsInList, and
 * SpawningElementUpdatedVisibility, whose delay lets the loop continue. Adding and removing run as
 * coroutines that stop each other. Showing a single card clears the rest with RemoveCards and then
 * opens the one left.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UI.AppMenu.ArMenu;
using UI.AppMenu.Carousel;
using UI.Cards.Columns;
using UI.Cards.Element;
using UI.Cards.Element.Header;
using UnityEngine;

namespace UI.Cards.Lists
{
	public class CardList : ViewElementBranch
	{
		const string CARD_PREFAB_PATH = "_Cards/Card Element";
		const string CARD_PREFIX = "Card ~ ";
		const float ADD_DELAY = 0.001f;
		const float CLOSE_DELAY = 0.08f;

		[SerializeField]
		EmptyCardElement emptyCardElement = null;

		[SerializeField]
		UITable cardTable = null;
		public UITable CardTable { get { return cardTable; } }

		[SerializeField]
		UIScrollView cardScrollView = null;
		public UIScrollView CardScrollView { get { return cardScrollView; } }

		[SerializeField]
		PanelController panelController = null;

		[SerializeField]
		UIPanel panelForClipping = null;
		public UIPanel PanelForClipping { get { return panelForClipping; } }

		private ColumnData columnData = null;
		private bool closing = false;
		/// <summary>
		/// Card data waiting for a branch, keyed by card ID. The sorted keys make cards spawn in
		/// ascending ID order.
		/// </summary>
		private readonly SortedDictionary<int, CardBase> cardsToSpawn = new SortedDictionary<int, CardBase>();
		/// <summary>
		/// Cards whose branch has registered. Its Count drives the empty placeholder and the check
		/// that opens a lone card.
		/// </summary>
		private readonly SortedDictionary<int, CardBase> cardsInList = new SortedDictionary<int, CardBase>();
		private Rotator rotator = null;

		public CardColumnType listType { get; private set; }
		public int index { get; private set; }
		public string cardInListPrefix { get; private set; }
		/// <summary>
		/// ID of the card shown on its own. While it is set, list-change events do not rebuild the
		/// column.
		/// </summary>
		public int? CardIDPresenting { get; private set; }

		/// <summary>
		/// Null while AddCards waits for the spawned card to report. Otherwise it holds the seconds
		/// to wait before the next spawn, where 0 means no wait.
		/// </summary>
		private float? spawningCardDelay = null;
		/// <summary>
		/// Run once by AddCards after its pass ends, so a card can be shown after it has been
		/// added.
		/// </summary>
		private System.Action finishedAddCard = null;
		private IEnumerator removeCardsProcess = null;
		private IEnumerator addCardsProcess = null;
		private IEnumerator viewAndExpandCardProcess = null;
		/// <summary>
		/// Set in OnDestroy so coroutines that are still running skip their remaining work.
		/// </summary>
		private bool destroyed = false;

		/// <summary>
		/// Indices follow ListRoot's sorted order, and the ViewElement ancestor moves to index
		/// times LIST_OFFSET. For example, index 2 places it at x 2000.
		/// </summary>
		public void ReInit(ListRoot root)
		{
			index = root.GetIndexOfListType(listType);
			var mTransform = NGUITools.FindInParents<ViewElement>(gameObject).transform;
			mTransform.name = string.Format("{0} {1}", index, listType);
			mTransform.localPosition = Vector3.right * index * ListRoot.LIST_OFFSET;
		}

		/// <summary>
		/// Sets closing first so AddToList and ShowCard ignore later calls. It then drops pending
		/// cards and removes every registered card, highest ID first.
		/// </summary>
		public void Close()
		{
			closing = true;
			cardsToSpawn.Clear();

			var cardIDs = cardsInList.Keys.Reverse().ToArray();
			CardIDPresenting = null;
			StartRemoveCardsProcess(cardIDs);
		}

		public void CardHasBeenDestroyed(CardBase card)
		{
			if (card == null)
				return;

			// Removes the branch and registration of a card that was destroyed elsewhere.
			CloseBranchByID(card.ID);
		}

		/// <summary>
		/// For Experience columns, this steps the AR menu state back. Other columns turn soft
		/// clipping back on, return to the carousel menu state, reveal the carousel by reversing
		/// its hide animation and queue the column's cards again.
		/// </summary>
		public void SwitchToShowAllCards()
		{
			CardIDPresenting = null;

			if (UIManager.Transitioning)
				return;

			if (listType == CardColumnType.Experience)
			{
				var arMenu = FindObjectOfType<ARMenu>();

				if (arMenu != null)
					arMenu.state--;
				else
					Utilities.Log.Error("CardList: ShowAllCards: Was an experience column and couldn't find the ar menu.");
			}
			else
			{
				panelController.EnableAlphaClip(true);

				UIManager.ChangeMenuState("CarouselMenu");
				var carouselMenu = FindObjectOfType<CarouselMenu>();

				if (carouselMenu != null)
					carouselMenu.HideMenu(false);

				ShowAllCards();
			}
		}

		public void SwitchToCard(int cardID, CardColumnType type)
		{
			if (UIManager.Transitioning)
				return;

			// Acts on the CardList whose listType matches type, which may not be this one.
			var cardList = FindObjectsOfType<CardList>().FirstOrDefault(l => l.listType == type);

			if (cardList != null)
			{
				int index = 0;
				int currentIndex = 0;

				// Counts only existing columns before Experience to find the rotator index of
				// type. If one existing column comes before it, the index is 1. A type the loop
				// never reaches, such as Experience, keeps index 0.
				for (var listType = CardColumnType.Discover; listType < CardColumnType.Experience; listType++)
				{
					if (!CardManager.HasCardColumn(listType))
						continue;

					if (type == listType)
					{
						index = currentIndex;
						break;
					}

					currentIndex++;
				}

				ElementSpawner.startingCardColumn = type;

				var carouselMenu = FindObjectOfType<CarouselMenu>();

				if (carouselMenu != null)
					carouselMenu.HideMenu(false);

				cardList.StartViewAndExpandCardProcess(cardID, index);
			}
		}

		public bool HeaderCanOpenCard()
		{
			// Cards may open only while the rotator is at rest. With no rotator, this returns
			// false.
			return rotator != null && rotator.CurrentRotationIsAtRest();
		}

		/// <summary>
		/// ListRoot calls this before activating the spawned object, so listType is set by the time
		/// Start chooses its subscriptions.
		/// </summary>
		public void Initialize(CardColumnType listType, Rotator rotator)
		{
			this.listType = listType;

			// The empty placeholder is set up only for existing non-Experience columns. Experience
			// columns hide it.
			if (CardManager.HasCardColumn(this.listType))
			{
				if (this.listType != CardColumnType.Experience)
					emptyCardElement.Initialize(this);
				else
					emptyCardElement.gameObject.SetActive(false);
			}

			// Branch names are this prefix plus the card ID, for example "Favorites ~ Card ~ 42".
			cardInListPrefix = string.Format("{0} ~ {1}", listType.ToString(), CARD_PREFIX);
			this.rotator = rotator;

			CardTable.onCustomSort = SortByRank;
			ThumbnailManager.RegisterForEvents(this);

			// While the rotator scrolls horizontally, the card scroll view is disabled.
			if (this.rotator != null && CardScrollView != null)
				this.rotator.horizontalScrollEvent += DisableScrollView;
		}

		public void AddToList(CardBase newCard)
		{
			AddToList(new CardBase[] { newCard });
		}

		/// <summary>
		/// IDs already pending are skipped. The add coroutine then restarts over every pending ID,
		/// which also stops any removal in progress.
		/// </summary>
		public void AddToList(CardBase[] newCards)
		{
			if (closing)
				return;

			foreach (var newCard in newCards)
			{
				if (!cardsToSpawn.ContainsKey(newCard.ID))
					cardsToSpawn.Add(newCard.ID, newCard);
			}

			StartAddCardsProcess(cardsToSpawn.Keys.ToArray());
		}

		/// <summary>
		/// Called with a spawned card's ID. Experience cards start in the Front state and others in
		/// None, and the pending entry is consumed. An ID with no pending data has its branch
		/// closed and the delay set to 0, so AddCards moves on at once. An ID that is already
		/// registered changes nothing.
		/// </summary>
		public void Register(int id, out CardState startingState, out CardBase cardBase)
		{
			startingState = listType == CardColumnType.Experience ? CardState.Front : CardState.None;
			cardBase = cardsToSpawn.ContainsKey(id) ? cardsToSpawn[id] : null;
			cardsToSpawn.Remove(id);

			if (cardBase != null && !cardsInList.ContainsKey(id))
			{
				cardsInList.Add(id, cardBase);
				emptyCardElement.ShownCardCountChanged(cardsInList.Count);
			}
			else if (cardBase == null)
			{
				spawningCardDelay = 0;
				CloseBranchByID(id);
			}
		}

		/// <summary>
		/// Releases AddCards. A visible card adds ADD_DELAY before the next spawn, and a hidden one
		/// adds no wait.
		/// </summary>
		public void SpawningElementUpdatedVisibility(bool isVisible)
		{
			spawningCardDelay = isVisible ? ADD_DELAY : 0;
		}

		/// <summary>
		/// Ignored while closing, for null, or for cards that are not registered. Otherwise it
		/// hides the carousel, locks dragging, drops pending cards and removes every other card
		/// from the highest ID down. RemoveCards later opens the card that remains.
		/// </summary>
		public void ShowCard(CardBase card)
		{
			if (closing)
				return;

			if (card == null)
			{
				Utilities.Log.Warning("CardList: ShowCard: Tried to show an invalid card.");
				return;
			}

			if (!cardsInList.ContainsKey(card.ID))
			{
				Utilities.Log.Warning("CardList: ShowCard: Tried to show a card that was not within it's registered cards.");
				return;
			}

			var carouselMenu = FindObjectOfType<CarouselMenu>();

			if (carouselMenu != null)
				carouselMenu.HideMenu(true);

			if (rotator != null)
				rotator.preventDrag = true;

			UIManager.ChangeMenuState("CarouselMenuCard");
			CardIDPresenting = card.ID;
			cardsToSpawn.Clear();
			var cardIDs = cardsInList.Keys.Except(new[] { CardIDPresenting.Value }).Reverse().ToArray();
			StartRemoveCardsProcess(cardIDs);
		}

		public void UpdateTable()
		{
			// That is used to reposition and sort the cards whenever they are
			// animating the change between big and small scale.
			if (!IsInvoking("RepositionTable"))
				Invoke("RepositionTable", 0);
		}

		/// <summary>
		/// Clears the presented ID if it matches, closes the branch if it exists, unregisters the
		/// card and resets the scroll view.
		/// </summary>
		void CloseBranchByID(int cardID)
		{
			if (CardIDPresenting.HasValue)
			{
				if (CardIDPresenting.Value == cardID)
					CardIDPresenting = null;
			}

			var name = string.Format("{0}{1}", cardInListPrefix, cardID.ToString());

			if (HasBranch(name))
				CloseBranch(name);

			if (cardsInList.ContainsKey(cardID))
			{
				cardsInList.Remove(cardID);
				emptyCardElement.ShownCardCountChanged(cardsInList.Count);
			}

			CardScrollView.ResetPosition();
		}

		void DisableScrollView(bool disable)
		{
			CardScrollView.enabled = !disable;
		}

		/// <summary>
		/// If either side lacks an IWithRank below it, a is reported as first. Otherwise the lower
		/// rank sorts first.
		/// </summary>
		static int SortByRank(Transform a, Transform b)
		{
			var withRankA = a.gameObject.GetInterfaceInChildren<IWithRank>();
			var withRankB = b.gameObject.GetInterfaceInChildren<IWithRank>();

			if (withRankA == null || withRankB == null)
				return -1;

			return withRankA.rank.CompareTo(withRankB.rank);
		}

		/// <summary>
		/// Discover and Offers rebuild when their column changes and take back cards removed from
		/// favorites. Favorites adds each newly favorited card. Experience turns clipping off and
		/// holds only the AR menu's card.
		/// </summary>
		void Start()
		{
			switch (listType)
			{
				case CardColumnType.Discover:
					if (CardManager.HasCardColumn(CardColumnType.Favorites))
						CardManager.favorites.cardRemovedEvent += AddCardToListIfCorrectType;

					CardManager.discover.listChangedEvent += BuildCardListIfNotShowingCard;
					BuildCardList(CardManager.discover);
					break;
				case CardColumnType.Favorites:
					CardManager.favorites.cardAddedEvent += AddToList;
					BuildCardList(CardManager.favorites);
					break;
				case CardColumnType.Offers:
					if (CardManager.HasCardColumn(CardColumnType.Favorites))
						CardManager.favorites.cardRemovedEvent += AddCardToListIfCorrectType;

					CardManager.offers.listChangedEvent += BuildCardListIfNotShowingCard;
					BuildCardList(CardManager.offers);
					break;
				case CardColumnType.Experience:
					panelController.EnableAlphaClip(false);

					var arMenu = FindObjectOfType<ARMenu>();

					if (arMenu)
						AddToList(arMenu.card);

					break;
				default:
					Utilities.Log.Warning("CardList: Start: listType is invalid.");
					break;
			}
		}

		/// <summary>
		/// Each unsubscription is guarded by HasCardColumn for its source column.
		/// </summary>
		void OnDestroy()
		{
			destroyed = true;
			StopRemoveCardsProcess();
			StopAddCardsProcess();
			CardIDPresenting = null;

			switch (listType)
			{
				case CardColumnType.Discover:
					if (CardManager.HasCardColumn(CardColumnType.Favorites))
						CardManager.favorites.cardRemovedEvent -= AddCardToListIfCorrectType;

					if (CardManager.HasCardColumn(CardColumnType.Discover))
						CardManager.discover.listChangedEvent -= BuildCardListIfNotShowingCard;

					break;
				case CardColumnType.Favorites:
					if (CardManager.HasCardColumn(CardColumnType.Favorites))
						CardManager.favorites.cardAddedEvent -= AddToList;

					break;
				case CardColumnType.Offers:
					if (CardManager.HasCardColumn(CardColumnType.Favorites))
						CardManager.favorites.cardRemovedEvent -= AddCardToListIfCorrectType;

					if (CardManager.HasCardColumn(CardColumnType.Offers))
						CardManager.offers.listChangedEvent -= BuildCardListIfNotShowingCard;

					break;
				case CardColumnType.Experience:
					break;
				default:
					break;
			}
		}

		/// <summary>
		/// Cards tied to an experience are skipped. An exact OfferCard goes back to Offers, and any
		/// other type goes to Discover.
		/// </summary>
		void AddCardToListIfCorrectType(CardBase card)
		{
			if (card == null || card.Experience != null)
				return;

			if (listType == CardColumnType.Offers && card.GetType() == typeof(OfferCard))
				AddToList(card);
			else if (listType == CardColumnType.Discover && card.GetType() != typeof(OfferCard))
				AddToList(card);
		}

		void StopViewAndExpandCardProcess()
		{
			if (viewAndExpandCardProcess != null)
			{
				StopCoroutine(viewAndExpandCardProcess);
				viewAndExpandCardProcess = null;
			}
		}

		/// <summary>
		/// Nulling the field marks the process as stopped for later Start calls.
		/// </summary>
		void StopAddCardsProcess()
		{
			if (addCardsProcess != null)
			{
				StopCoroutine(addCardsProcess);
				addCardsProcess = null;
			}
		}

		void StopRemoveCardsProcess()
		{
			if (removeCardsProcess != null)
			{
				StopCoroutine(removeCardsProcess);
				removeCardsProcess = null;
			}
		}

		/// <summary>
		/// Adding and removing stop each other first, so only one of the two coroutines runs at a
		/// time.
		/// </summary>
		void StartAddCardsProcess(IEnumerable<int> addingCardIDs)
		{
			StopAddCardsProcess();
			StopRemoveCardsProcess();
			addCardsProcess = AddCards(addingCardIDs);
			StartCoroutine(addCardsProcess);
		}

		void StartRemoveCardsProcess(IEnumerable<int> closingCardIDs)
		{
			StopAddCardsProcess();
			StopRemoveCardsProcess();
			removeCardsProcess = RemoveCards(closingCardIDs);
			StartCoroutine(removeCardsProcess);
		}

		void StartViewAndExpandCardProcess(int cardId, int startingIndex)
		{
			StopViewAndExpandCardProcess();

			// The arguments travel as an object array and are unboxed at the start of
			// ProcessFinishCardSwitch.
			viewAndExpandCardProcess = ProcessFinishCardSwitch(new object[] { cardId, startingIndex });
			StartCoroutine(viewAndExpandCardProcess);
		}

		/// <summary>
		/// Waits for any UI transition to end, plus one more frame, then turns the rotator to the
		/// column. It searches favorites only for the card and adds it with a callback that shows
		/// it once AddCards finishes.
		/// </summary>
		IEnumerator ProcessFinishCardSwitch(object[] args)
		{
			var cardId = (int)args[0];
			var startingIndex = (int)args[1];

			while (UIManager.Transitioning)
				yield return new WaitForEndOfFrame();

			yield return new WaitForEndOfFrame();

			if (rotator != null)
			{
				rotator.preventDrag = false;
				rotator.SwitchToIndex(startingIndex);
			}

			var cardToShow = CardManager.favorites.cards.FirstOrDefault(x => x.ID == cardId);

			if (cardToShow != null)
			{
				finishedAddCard = () =>
				{
					ShowCard(cardToShow);
				};

				AddToList(cardToShow);
			}

			viewAndExpandCardProcess = null;
		}

		/// <summary>
		/// Spawns one branch for each missing ID. After each spawn it waits until Register or
		/// SpawningElementUpdatedVisibility sets spawningCardDelay, then waits that many seconds. A
		/// delay of 0 goes straight on, and existing branches are skipped.
		/// </summary>
		IEnumerator AddCards(IEnumerable<int> addingCardIDs)
		{
			while (UIManager.Transitioning && !destroyed)
				yield return new WaitForEndOfFrame();

			foreach (var cardID in addingCardIDs)
				if (!destroyed)
				{
					var branchName = string.Format("{0}{1}", cardInListPrefix, cardID.ToString());

					if (!HasBranch(branchName))
					{
						SetBranchElements(branchName, new[] { CARD_PREFAB_PATH });
						// Reset right after spawning, so the loop below blocks until the new card
						// reports.
						spawningCardDelay = null;

						while (spawningCardDelay == null)
							yield return null;

						if (spawningCardDelay.Value != 0)
							yield return new WaitForSeconds(spawningCardDelay.Value);

						spawningCardDelay = null;
					}
				}

			// The callback runs once, after the whole pass, and is then cleared.
			if (finishedAddCard != null && !destroyed)
			{
				finishedAddCard();
				finishedAddCard = null;
			}

			addCardsProcess = null;
		}

		/// <summary>
		/// Returns true only when both the branch and a CardElement under it exist. A false result
		/// can still come with a branch transform, which lets the caller remove that branch anyway.
		/// </summary>
		bool GetCardElement(int ID, out string branchName, out Transform branchTransform, ref CardElement cardElement)
		{
			branchName = string.Format("{0}{1}", cardInListPrefix, ID.ToString());
			branchTransform = GetBranchTransform(branchName);

			if (branchTransform == null)
			{
				Utilities.Log.Warning(string.Format("CardList: GetValidBranch: Does not have a branch named {0}.", branchName));
				return false;
			}

			cardElement = branchTransform.gameObject.GetComponentInChildren<CardElement>();

			if (cardElement == null)
			{
				Utilities.Log.Warning(string.Format("CardList: GetValidBranch: Could not get the card element for {0}.", branchName));
				return false;
			}

			return true;
		}

		/// <summary>
		/// Hidden branches, and branches without a card element, are removed at once. Visible cards
		/// close one at a time, CLOSE_DELAY apart, so three visible cards take about 0.24 s. When
		/// one card is being presented, the coroutine then waits until only one card is registered
		/// and opens it.
		/// </summary>
		IEnumerator RemoveCards(IEnumerable<int> closingCardIDs)
		{
			List<string> animatingBranchNames = new List<string>();

			if (!destroyed)
			{
				var nonAnimatingBranchNames = new List<string>();

				foreach (var id in closingCardIDs)
				{
					CardElement cardElement = null;
					string branchName;
					Transform branchTransform;

					if (!GetCardElement(id, out branchName, out branchTransform, ref cardElement))
					{
						if (branchTransform != null)
							nonAnimatingBranchNames.Add(branchName);

						continue;
					}

					if (!cardElement.IsVisible)
						nonAnimatingBranchNames.Add(branchName);
					else
						animatingBranchNames.Add(branchName);
				}

				CardScrollView.ResetPosition();

				foreach (var branchName in nonAnimatingBranchNames)
					SetBranchElementsImmediate(branchName, new string[] { });

				// This is used to prevent the scroll view from being screwed up too much when we are destroying all the members of it.
				CardScrollView.ResetPosition();
			}

			foreach (var animatingCard in animatingBranchNames)
				if (!destroyed)
				{
					SetBranchElements(animatingCard, new string[] { });
					yield return new WaitForSeconds(CLOSE_DELAY);
				}

			if (CardIDPresenting.HasValue)
			{
				// The wait also ends if the presented ID is cleared, as CloseBranchByID does when
				// that card's branch closes.
				while (cardsInList.Count > 1 && CardIDPresenting.HasValue)
					yield return new WaitForEndOfFrame();

				if (CardIDPresenting.HasValue)
					OpenCardIfRestClosed();
			}

			removeCardsProcess = null;
		}

		void BuildCardListIfNotShowingCard(ColumnData columnData)
		{
			// Column changes are ignored while a single card is presented.
			if (!CardIDPresenting.HasValue)
				BuildCardList(columnData);
		}

		void BuildCardList(ColumnData columnData)
		{
			if (columnData == null)
			{
				Utilities.Log.Error("CardList: BuildCardList: Could not find the column data.");
				return;
			}

			this.columnData = columnData;

			ShowAllCards();
		}

		/// <summary>
		/// Uses the columnData stored by BuildCardList. Discover and Offers leave out cards already
		/// in favorites when that column exists.
		/// </summary>
		void ShowAllCards()
		{
			if (rotator != null)
				rotator.preventDrag = false;

			var applicableCards = new List<CardBase>(columnData.cards);

			if (listType == CardColumnType.Discover || listType == CardColumnType.Offers)
			{
				if (CardManager.HasCardColumn(CardColumnType.Favorites))
					applicableCards.RemoveAll(cB => CardManager.favorites.Contains(cB));
			}

			AddToList(applicableCards.ToArray());
		}

		void RepositionTable()
		{
			// The Experience column's table is never repositioned.
			if (listType == CardColumnType.Experience)
				return;

			CardTable.Reposition();
		}

		/// <summary>
		/// Runs only when the list is not closing and exactly one card is registered. With no
		/// CardElement children it clears the presented ID, and with more than one it retries after
		/// 0.25 s. With exactly one it opens that card; on success the column becomes the starting
		/// column, clipping goes off and non-Experience tables reset and reposition.
		/// </summary>
		void OpenCardIfRestClosed()
		{
			if (closing || cardsInList.Count != 1)
				return;

			var elements = GetComponentsInChildren<CardElement>();

			if (elements.Length == 0)
			{
				CardIDPresenting = null;
				Utilities.Log.Error("CardList: OpenCardIfRestClosed: Was closing all cards to show one and after closing there where not left registered.");
			}
			else if (elements.Length > 1)
			{
				Utilities.Log.Warning("CardList: OpenCardIfRestClosed: Was closing all cards to show one and after closing there where more than one left, will try again.");
				Invoke("OpenCardIfRestClosed", 0.25f);
			}
			else
			{
				if (elements[0].Open())
				{
					ElementSpawner.startingCardColumn = listType;
					panelController.EnableAlphaClip(false);

					if (listType != CardColumnType.Experience)
					{
						CardScrollView.ResetPosition();
						CardTable.Reposition();
					}
				}
				else
				{
					Utilities.Log.Error("CardList: OpenCardIfRestClosed: Failed to open card.");
				}
			}
		}
	}
}
