/*
 * Builds, shows and hides the row of sub-menu buttons under a card element, and routes their
 * clicks. Initialize refreshes the card's masks and calls InitializeButtons. InitializeButtons
 * destroys any old buttons and creates one per bit set in the card's button mask, or one per
 * linked card ID for the Cards type. SwitchToState then shows or hides each created button through
 * a per-type activation function over the state-specific mask, and repositions the grid when
 * anything changed. ButtonClicked finds a button's type from its name, so the names AddButton
 * assigns must come from buttonNames or be a card ID.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UI;
using UI.AppMenu;
using UnityEngine;

namespace UI.Cards.Element.Buttons
{
    /// <summary>
    /// Handles the submenu buttons that show up on the bottom of active cards.
    /// </summary>
    public class CardSubButtons : MonoBehaviour, ICardStateSwitchResponder
    {
        /// <summary>
        /// Optional grid that is repositioned after visibility changes. SwitchToState skips the
        /// reposition when it is not assigned.
        /// </summary>
        [SerializeField]
        private UIGrid grid;

        /// <summary>
        /// Set by Initialize. Every other method dereferences it and its card, so Initialize must
        /// run first with a non-null element and card.
        /// </summary>
        private CardElement cardElement;
        /// <summary>
        /// Number of linked card IDs. It is set in InitializeButtons only for a GeneralCard with
        /// CardIDs; otherwise it keeps its previous value, which starts at 0.
        /// </summary>
        private int numCardButtons;
        /// <summary>
        /// The last state passed to SwitchToState. ApplyLastButtonState replays it after the
        /// buttons are rebuilt.
        /// </summary>
        private CardState lastState;

        /// <summary>
        /// One list per ButtonType, indexed by the enum value. Only Cards holds more than one
        /// button (one per linked card ID); every other type holds at most one button, at index 0.
        /// </summary>
        private List<UIButton>[] buttons = new List<UIButton>[(int)ButtonType.Total];

        /// <summary>
        /// These three static arrays are built lazily on first use and shared by every instance.
        /// Each has one slot per ButtonType below Total, indexed by the enum value.
        /// </summary>
        private static string[] _buttonNames;
        private static GameObject[] _buttonPrefabs = null;
        private static Func<CardBase, CardState, bool>[] _buttonActivationFunctions;

        /// <summary>
        /// Loads each prefab from Resources under _Cards/_SubMenuButtons/ by its enum name, once
        /// per process. A name with no matching resource leaves null in its slot.
        /// </summary>
        private static GameObject[] buttonPrefabs {
            get {
                if (_buttonPrefabs != null) {
                    return _buttonPrefabs;
                }

                _buttonPrefabs = new GameObject[(int)ButtonType.Total];
                for (ButtonType i = 0; i < ButtonType.Total; i++) {
                    _buttonPrefabs[(int)i] = (GameObject)Resources.Load("_Cards/_SubMenuButtons/" + i.ToString());
                }
                
                return _buttonPrefabs;
            }
        }

        /// <summary>
        /// Each name is a letter counted from 'a' by index, a space, then the enum name, so index 2
        /// gets "c " followed by the name of ButtonType 2. ButtonClicked looks the clicked button's
        /// name up in this array to recover its type.
        /// </summary>
        private static string[] buttonNames {
            get {
                if (_buttonNames != null) {
                    return _buttonNames;
                }

                _buttonNames = new string[(int)ButtonType.Total];
                for (int i = 0; i < (int)ButtonType.Total; i++) {
                    _buttonNames[i] = String.Format("{0} {1}", (char)('a' + (ushort)i), ((ButtonType)i).ToString());
                }
                return buttonNames;
            }
        }

        /// <summary>
        /// Entry i tells whether button type i is visible for a card in a given state, so the order
        /// of entries must follow the ButtonType values. Entries 0 to 13 test bit 1&lt;&lt;i of
        /// GetButtonMaskForCardState. Entry 4 also needs a Favorites column with the card absent
        /// from it, and entry 5 needs the card present in it, so at most one of those two can show.
        /// </summary>
        private static Func<CardBase, CardState, bool>[] buttonActivationFunctions {
            get {
                if (_buttonActivationFunctions != null) {
                    return _buttonActivationFunctions;
                }

                _buttonActivationFunctions = new Func<CardBase, CardState, bool>[] {
                    (card,state) => (card.GetButtonMaskForCardState(state) & 1) == 1, 
                    (card,state) => (card.GetButtonMaskForCardState(state) & 2) == 2,
                    (card,state) => (card.GetButtonMaskForCardState(state) & 4) == 4,
                    (card,state) => (card.GetButtonMaskForCardState(state) & 8) == 8,
                    (card,state) => (card.GetButtonMaskForCardState(state) & 16) == 16 && CardManager.HasCardColumn(CardColumnType.Favorites) && !CardManager.favorites.Contains(card),
                    (card,state) => (card.GetButtonMaskForCardState(state) & 32) == 32 && CardManager.HasCardColumn(CardColumnType.Favorites) && CardManager.favorites.Contains(card),
                    (card,state) => (card.GetButtonMaskForCardState(state) & 64) == 64,
                    (card,state) => (card.GetButtonMaskForCardState(state) & 128) == 128,
                    (card,state) => (card.GetButtonMaskForCardState(state) & 256) == 256,
                    (card,state) => (card.GetButtonMaskForCardState(state) & 512) == 512,
                    (card,state) => (card.GetButtonMaskForCardState(state) & 1024) == 1024,
                    (card,state) => (card.GetButtonMaskForCardState(state) & 2048) == 2048,
                    (card,state) => (card.GetButtonMaskForCardState(state) & 4096) == 4096,
                    (card,state) => (card.GetButtonMaskForCardState(state) & 8192) == 8192,
                    (card,state) => (card.GetButtonMaskForCardState(state) & ~0x8000) == 0 && state != CardState.None
                };
                return buttonActivationFunctions;
            }
        }

        /// <summary>
        /// Stops with an error log, building no buttons, if the element or its card is null.
        /// RefreshMasks is called on the card before InitializeButtons reads its button mask.
        /// </summary>
        public void Initialize(CardElement cardElement) {
            this.cardElement = cardElement;
            
            if (this.cardElement == null) {
                Utilities.Log.Error("CardSubButtons: Initialize: Supplied CardElement is null.");
                return;
            }
            
            if (this.cardElement.card == null) {
                Utilities.Log.Error("CardSubButtons: Initialize: Supplied CardElement's card is null.");
                return;
            }

            cardElement.card.RefreshMasks();

            InitializeButtons();
        }

        public void ButtonClicked() {
            // Cards buttons are named by card ID rather than from buttonNames. For them IndexOf
            // returns -1, which falls through to default.
            ButtonType type = (ButtonType)Array.IndexOf(buttonNames, UIButton.current.name);
            switch (type) {
                case ButtonType.Share:
                    Utilities.Log.Verbose("CardSubButtons: ButtonClicked: Share");
                    cardElement.card.Share();
                    break;
                // Adding or removing a favorite closes and destroys this card element. Without a
                // Favorites column nothing changes and an error is logged.
                case ButtonType.AddToFavorites:
                    if (CardManager.HasCardColumn(CardColumnType.Favorites)) {
                        CardManager.favorites.Add(cardElement.card);
                        cardElement.Close(destroy: true);
                    }
                    else {
                        Utilities.Log.Error("CardSubButtons: ButtonClicked: AddToFavorites pressed when manager does not have favorites configured.");
                    }
                    break;
                case ButtonType.DeleteFromFavorites:
                    if (CardManager.HasCardColumn(CardColumnType.Favorites)) {
                        CardManager.favorites.Remove(cardElement.card);
                        cardElement.Close(destroy: true);
                    }
                    else {
                        Utilities.Log.Error("CardSubButtons: ButtonClicked: DeleteFromFavorites pressed when manager does not have favorites configured.");
                    }
                    break;
                case ButtonType.Print:
                    Utilities.Log.Verbose("CardSubButtons: ButtonClicked: Print");
                    cardElement.card.Print();
                    break;
                case ButtonType.Scan:
                    Utilities.Log.Verbose("CardSubButtons: ButtonClicked: Scan");
                    // Scan leaves the card and moves the whole application into its AR state.
                    ApplicationManager.Instance.ChangeState(ApplicationManager.ApplicationState.AR);
                    break;

                default:
                    // If another card in the favorite column is the clicked button, switch to it.
                    int cardID = -1;
                    // A name that parses as an int is a Cards button. Any other name that
                    // reached default is passed on to the card.
                    if (int.TryParse(UIButton.current.name, out cardID)) {
                        // If the parsed ID is found among the favorites, the parent CardElement's
                        // alternateCloseAction is set to switch its list to that card in the
                        // Favorites column. The element is then closed without being destroyed. An
                        // ID not found in favorites does nothing.
                        if (CardManager.HasCardColumn(CardColumnType.Favorites)) {
                            List<CardBase> favCards = CardManager.favorites.cards.Where(x => x.ID == cardID).ToList();
                            if (favCards.Count > 0) {
                                NGUITools.FindInParents<CardElement>(transform).alternateCloseAction = () => {
                                    cardElement.List.SwitchToCard(cardID, CardColumnType.Favorites);
                                };

                                cardElement.Close(destroy: false);
                            }
                        }
                    }
                    else {
                        cardElement.card.CardButtonPressed(type);
                    }
                    break;
            }
        }

		/// <summary>
		/// Only buttons that exist are touched, and only a real change to activeSelf counts. The
		/// grid is repositioned only if at least one button changed, the state is not None, a grid
		/// is assigned and this object is active in the hierarchy.
		/// </summary>
		public void SwitchToState(CardState state) {
			lastState = state;

			Boolean changedActiveStatus = false;
			
			for (int i = 0; i < (int)ButtonType.Total; i++) {
				if (buttons[i] == null || buttons[i].Count <= 0) continue;

				// Non-Cards types have only the button at index 0 to toggle.
				if (i != (int)ButtonType.Cards) {
					Boolean activeStatus = buttonActivationFunctions[i](cardElement.card, state);
					GameObject buttonObject = buttons[i][0].gameObject;
					if (buttonObject.activeSelf != activeStatus) {
						changedActiveStatus = true;
						buttonObject.SetActive(activeStatus);
					}
					continue;
				}

				// Every Cards button gets the same state, because the activation function
				// depends only on the card and the state. numCardButtons must not exceed the list
				// count.
				for (int j = 0; j < numCardButtons; j++) {
					Boolean activeStatus = buttonActivationFunctions[i](cardElement.card, state);
					GameObject buttonObject = buttons[i][j].gameObject;
					if (buttonObject.activeSelf != activeStatus) {
						changedActiveStatus = true;
						buttonObject.SetActive(activeStatus);
					}
				}
			}
			
			if (changedActiveStatus && state != CardState.None && grid && gameObject.activeInHierarchy) {
				AllignButtonGrid();
			}
		}

        /// <summary>
        /// Queues a full rebuild on the main thread through Loom, then replays the last state. This
        /// is needed because InitializeButtons leaves every new button inactive.
        /// </summary>
        private void ApplyNewButtonMask() {
            Loom.QueueOnMainThread(() => {
                InitializeButtons();
                ApplyLastButtonState();
            });
        }

        /// <summary>
        /// None and Total are skipped, so a rebuild before any real state was set leaves every
        /// button hidden.
        /// </summary>
        private void ApplyLastButtonState() {
            if (lastState != CardState.None && lastState != CardState.Total) {
                SwitchToState(lastState);
            }
        }

        /// <summary>
        /// Existing buttons are destroyed at once and each list is replaced by an empty one. A
        /// button is then created for each type whose bit is set in GetButtonMask; for example, a
        /// mask of 0b101 creates buttons for types 0 and 2 only. Creation uses the card's overall
        /// mask, while SwitchToState decides visibility per state.
        /// </summary>
        private void InitializeButtons() {
            if (cardElement.card is GeneralCard && (cardElement.card as GeneralCard).CardIDs != null) {
                numCardButtons = (cardElement.card as GeneralCard).CardIDs.Length;
            }

            for (int i = 0; i < (int)ButtonType.Total; i++) {

                if (buttons[i] != null) {
                    for (int index = 0; index < buttons[i].Count; index++) {
                        UIButton button = buttons[i][index];
                        if (button != null) {
                            if (button.gameObject != null) {
                                // DestroyImmediate removes the old buttons within this call,
                                // before new ones are added under the same transform.
                                DestroyImmediate(button.gameObject);
                            }

                            buttons[i][index] = null;
                        }
                    }

                    buttons[i] = null;
                }
                buttons[i] = new List<UIButton>();

                if ((cardElement.card.GetButtonMask() & (1 << i)) == (1 << i)) {
                    if (i != (int)ButtonType.Cards) {
                        AddButton(i, buttonNames[i], 0, buttonPrefabs[i]);
                    }
                    else {
                        // The Cards type gets one button per linked card ID instead of a single
                        // button.
                        InitializeButtonsForCardButtonType();
                    }
                }
            }

            // Specific card type adjustments
            switch (cardElement.card.GetType().Name) {
                // The card is matched by its runtime type name. For an OfferCard, the first label
                // of the Expires and Code buttons, when they were created, gets the localized
                // prefix followed by the offer's value. A missing button only logs a warning.
                case "OfferCard":
                    OfferCard offer = (OfferCard)cardElement.card;
                    if (offer != null) {
                        if (buttons[(int)ButtonType.Expires] != null && buttons[(int)ButtonType.Expires].Count > 0) {
                            UILabel[] labels = buttons[(int)ButtonType.Expires][0].GetComponentsInChildren<UILabel>(true);
                            if (labels.Length > 0) {
                                labels[0].text = string.Format("{0} {1}", Localization.Get("cardButtonExpires"), offer.Expiration);
                            }
                            else {
                                Utilities.Log.Error("CardSubButtons: Initialize: Could not find the label of the button type Expires");
                            }
                        }
                        else {
                            Utilities.Log.Warning("CardSubButtons: Initialize: OfferCard missing experation: " + cardElement.card.ToString());
                        }
                        if (buttons[(int)ButtonType.Code] != null && buttons[(int)ButtonType.Code].Count > 0) {
                            UILabel[] labels = buttons[(int)ButtonType.Code][0].GetComponentsInChildren<UILabel>(true);
                            if (labels.Length > 0) {
                                labels[0].text = string.Format("{0} {1}", Localization.Get("cardButtonCode"), offer.OfferCode);
                            }
                            else {
                                Utilities.Log.Error("CardSubButtons: Initialize: Could not find the label of the button type Code");
                            }
                        }
                        else {
                            Utilities.Log.Warning("CardSubButtons: Initialize: OfferCard missing code.");
                        }
                    }
                    else {
                        Utilities.Log.Error("CardSubButtons: Initialize: Card type name of \"OfferCard\" could not be cast as an OfferCard class");
                    }
                    break;
            }
        }

        /// <summary>
        /// Initializes the buttons for card button type.
        /// </summary>
        private void InitializeButtonsForCardButtonType() {
            // Creates one button per linked ID, all in the Cards list at index i, so
            // numCardButtons must equal CardIDs.Length. The label is the title of the matching
            // favorite, or "Locked" when none matches. A MissionCard uses the MissionComplete
            // prefab for a found ID and the Mission prefab otherwise; other cards use the Cards
            // prefab.
            for (int i = 0; i < numCardButtons; i++) {
                if (cardElement.card is GeneralCard && (cardElement.card as GeneralCard).CardIDs != null) {
                    String cardName = "Locked";
                    bool haveCard = false;
                    int id = (cardElement.card as GeneralCard).CardIDs[i];
                    if (CardManager.HasCardColumn(CardColumnType.Favorites)) {
                        List<CardBase> favCards = CardManager.favorites.cards.Where(x => x.ID == id).ToList();
                        if (favCards.Count > 0) {
                            cardName = favCards[0].Title;
                            haveCard = true;
                        }
                    }

                    GameObject prefab = null;
                    if (cardElement.card is MissionCard) {
                        prefab = haveCard ? buttonPrefabs[(int)ButtonType.MissionComplete] : buttonPrefabs[(int)ButtonType.Mission];
                    }
                    else {
                        prefab = buttonPrefabs[(int)ButtonType.Cards];
                    }

                    // Add the buttons as a link loot
                    AddButton((int)ButtonType.Cards, id.ToString(), i, prefab);

                    // Set the label
                    SetLabel((int)ButtonType.Cards, i, cardName);
                }
            }
        }

        /// <summary>
        /// Adds the button.
        /// </summary>
        private void AddButton(int buttonIt, String name, int index, GameObject prefab) {
            // The new button is appended and then read back at index, so index must equal the
            // list's count before the call. Buttons come out inactive.
            GameObject obj = (GameObject)Instantiate(prefab);

            UIWidget widget = obj.GetComponentInChildren<UIWidget>(true);
            widget.transform.parent = transform;
            widget.transform.localPosition = Vector3.zero;
            widget.transform.localScale = Vector3.one;

            // The widget was moved under this transform first, so destroying the instantiated root
            // discards only what remains of it.
            obj.SetActive(false);
            Destroy(obj);
            widget.name = name;

            buttons[buttonIt].Add(widget.GetComponent<UIButton>());
            // The click handler is bound by the method name string, so renaming ButtonClicked
            // breaks every button.
            buttons[buttonIt][index].onClick.Add(new EventDelegate(this, "ButtonClicked"));
            widget.gameObject.SetActive(false);
            // Lets NGUI recompute the widget's parent panel after the reparent.
            widget.ParentHasChanged();
        }

        private void SetLabel(int buttonIt, int index, String text) {
            // Sets the first UILabel found under the button, including inactive children.
            GameObject obj = buttons[buttonIt][index].gameObject;
            UILabel label = obj.transform.GetComponentInChildren<UILabel>(true);
            label.text = text;
        }

        private void AllignButtonGrid() {
            grid.Reposition();
        }
    }
}
