using UnityEngine;
using Metaio;

namespace UI.Cards.Element {
	/// <summary>
	/// Button on a card that can only be clicked while the card is in certain states.
	/// </summary>
	[RequireComponent(typeof(Collider))]
	public abstract class CardTogglableButton : MonoBehaviour {
		/// <summary>
		/// Provides the action to perform when the button is clicked.
		/// </summary>
		protected abstract void DoWhenButtonIsClicked();

		/// <summary>
		/// The Card Element attached to this toggleable button.
		/// </summary>
		/// <value>The Card Element, which can be null.</value>
		protected CardElement ParentsCardElement { get; private set; }

		/// <summary>
		/// Provides an array of card states where <see cref="CardTogglableButton"/> is active.
		/// </summary>
		/// <value>An array of card states in which this <see cref="CardTogglableButton"/> is active.</value>
		protected virtual CardState[] CanBePressedInStates {
			get { return DEFAULT_TOGGABLE_BUTTON_STATES; }
		}

		/// <summary>
		/// Provides whether or not this <see cref="CardTogglableButton"/> has initialized successfuly.
		/// </summary>
		/// <value><c>true</c> if this <see cref="CardTogglableButton"/> is successfully initialized; otherwise, <c>false</c>.</value>
		protected virtual bool IsSuccessfullyInitialized {
			get { return (ParentsCardElement != null); }
		}

		/// <summary>
		/// Returns true if clicking is allowed.
		/// </summary>
		/// <value><c>true</c> if can be pressed; otherwise, <c>false</c>.</value>
		protected virtual bool CanBePressed {
			get {
				// Clicks are blocked while the collider is off, before initialization, or during a
				// UI or flip transition.
				if (!collider.enabled || !IsSuccessfullyInitialized || UIManager.Transitioning || ParentsCardElement.FlipAnimation.IsTransitioning) return false;

				return IsInStateThatCanBePressed;
			}
		}

		/// <summary>
		/// Determines whether this instance is in a state in which it can be used.
		/// </summary>
		/// <value><c>true</c> if this instance is in state that can be pressed; otherwise, <c>false</c>.</value>
		protected bool IsInStateThatCanBePressed {
			get{
				// Without an element or flip animation, no state allows pressing.
				if ((!(ParentsCardElement == null || ParentsCardElement.FlipAnimation == null))) {
					var currentState = ParentsCardElement.FlipAnimation.State;
					foreach (var acceptState in CanBePressedInStates) {
						if (acceptState == currentState) return true;
					}
				} 
				return false;
			}
		}

		private static readonly CardState[] DEFAULT_TOGGABLE_BUTTON_STATES = new CardState[2] { CardState.Front, CardState.Back };

		/// <summary>
		/// Initializes the togglable button with the parent card element.
		/// </summary>
		/// <param name="cardElement">Card element.</param>
		public virtual void Initialize(CardElement cardElement) {

			ParentsCardElement = cardElement;

			// The collider is set for the current state before the flip events are subscribed.
			DoWhenActivated();
			ParentsCardElement.FlipAnimation.AnimatingToStateEvent += DoWhenAnimatingToState;
			ParentsCardElement.FlipAnimation.FinishedAnimatingToStateEvent += DoWhenFinishedAnimatingToState;
		}

		public void FinishedSwitchingToState(CardState cardState) {
			DoWhenActivated();
		}

		protected virtual void DoWhenAnimatingToState(CardState currentState, CardState animatingToState) {
			// While the card flips, the collider is off and the app events are unsubscribed.
			OnDisable();
		}
		protected virtual void DoWhenFinishedAnimatingToState(CardState currentState) {
			DoWhenActivated();
		}

		private void OnDestroy() {
			// The flip handlers are removed only when an element was set, matching Initialize.
			if (ParentsCardElement != null && ParentsCardElement.FlipAnimation != null) {
				ParentsCardElement.FlipAnimation.AnimatingToStateEvent -= DoWhenAnimatingToState;
				ParentsCardElement.FlipAnimation.FinishedAnimatingToStateEvent -= DoWhenFinishedAnimatingToState;
			}
		}

		#region Unity Overrides
		private void OnEnable() { DoWhenActivated(); }
		private void OnDisable(){
			SetColliderToEnabled(false);
			ToggleSubscriptionForEvents(false);
		}

		private void OnClick() {
			if (CanBePressed){
				DoWhenButtonIsClicked();
			}
		}
		#endregion

		#region Editing state
		private void DoWhenActivated() {
			// Subscription follows pressability, so only pressable buttons listen for pause and
			// quit.
			bool canEnable = IsSuccessfullyInitialized && IsInStateThatCanBePressed;
			SetColliderToEnabled(canEnable);
			ToggleSubscriptionForEvents(canEnable);
		}
		#endregion
		#region App Callbacks
		/// <summary>
		/// Subscribes or unsubscribes to the Application Pause Event.
		/// </summary>
		/// <param name="subscribe">Should we subscribe to this event.</param>
		private void ToggleSubscriptionForEvents(bool subscribe) {
			// Subscribing twice adds each handler twice; unsubscribing removes only one copy.
			if (subscribe){
				ApplicationManager.DoOnApplicationWillPause += DisableClicking;
				ApplicationManager.DoOnApplicationPause += DoWhenAppIsPausing;
				ApplicationManager.DoOnApplicationQuit += DisableClicking;
			} else {
				ApplicationManager.DoOnApplicationWillPause -= DisableClicking;
				ApplicationManager.DoOnApplicationPause -= DoWhenAppIsPausing;
				ApplicationManager.DoOnApplicationQuit -= DisableClicking;
			}
		}
		/// <summary>
		/// Determines what the card toggle button should do when the native app is pausing.
		/// </summary>
		/// <param name="isPausing">If set to <c>true</c> if the app is pausing.</param>
		private void DoWhenAppIsPausing(bool isPausing) {
			// Resuming turns the collider back on, even if the state had disabled it.
			SetColliderToEnabled(!isPausing);
		}
		/// <summary>
		/// Toggles the collider's enabled property to the set <see cref="enabled"/> value.
		/// </summary>
		/// <param name="enabled">Enable collider for clicking or disable.</param>
		private void SetColliderToEnabled(bool enabled) {
			collider.enabled = enabled;
		}

		private void DisableClicking() {
			SetColliderToEnabled(false);
		}
		private void EnableClicking() {
			SetColliderToEnabled(true);
		}
		#endregion
	}
}
