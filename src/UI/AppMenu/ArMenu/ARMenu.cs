/*
 * Drives a tiered AR menu whose state decides which branch elements are loaded. Setting state can
 * redirect Tier2 to a single card or back to Tier1, depending on how many experience cards exist.
 * It listens for card removal only while in Tier2 and switches the UI menu state when entering or
 * leaving Card. It then rebuilds one branch per state before Card. A removed card schedules a
 * check that drops back to Tier1 when a second-level tier has fewer than two buttons.
 */
using UnityEngine;
using UI.AppMenu.ImageReview;
using UI.AppMenu;
using Utilities;
using UI.Cards;
using UI.Cards.Lists;

namespace UI.AppMenu.ArMenu
{
	public class ARMenu : ViewElementBranch 
	{
		private const string CARD_ROOT_NAME = "Card List Root";
		
		[SerializeField]
		[EnumerateArray(typeof(ARMenuState))]
		private string[] menuElements = new string[(int)ARMenuState.Card];
		private ARMenuState currentState = ARMenuState.Invalid;

		public CardBase card { get; private set; }

		public ARMenuState state 
		{
			get 
			{
				return currentState;
			}
			
			set 
			{
				if(value == ARMenuState.Tier2)
				{
					if(!CardManager.HasCardColumn(CardColumnType.Experience))
					{
						Log.Error("ARMenu: set_state: was told to change to tier 2 when experiences are off.");
						return;
					}
					int experienceCount = CardManager.experiences.cards.Count;
					// With exactly one experience, Tier1 jumps straight to that card and Card goes
					// back to Tier1, so a lone experience is never listed. With none, Tier2 falls
					// back to Tier1.
					if(experienceCount == 1)
					{
						if(currentState == ARMenuState.Tier1)
						{
							card = CardManager.experiences.cards[0];
							value = ARMenuState.Card;
						}
						else if(currentState == ARMenuState.Card)
						{
							value = ARMenuState.Tier1;
						}
					}
					else if(experienceCount == 0)
					{
						value = ARMenuState.Tier1;
					}
				}
				
				if(CardManager.HasCardColumn(CardColumnType.Experience))
				{
					// The subscription follows the final, possibly redirected state, so only a
					// menu that ends up in Tier2 reacts to removed cards.
					if(value == ARMenuState.Tier2)
						CardManager.experiences.cardRemovedEvent += CardRemoved;
					else
						CardManager.experiences.cardRemovedEvent -= CardRemoved;
				}
				
				ARMenuState oldState = currentState;
				currentState = value;
				
				if(currentState == ARMenuState.Card)
				{
					UIManager.ChangeMenuState("ARMenuCard");
				}
				else if(oldState == ARMenuState.Card && currentState != ARMenuState.Closed)
				{
					UIManager.ChangeMenuState("AR");
				}
				
				// Each state before Card owns a branch named after it. GetMenuElementsForState
				// fills the branches at or below the current state and empties the higher ones; in
				// Card all of these branches are emptied.
				for(ARMenuState armEvent = ARMenuState.Closed; armEvent < ARMenuState.Card; armEvent++)
				{
					SetBranchElements(armEvent.ToString(), GetMenuElementsForState(armEvent));
				}
			}
		}
		
		public void ShowCard(CardBase card)
		{
			this.card = card;
			this.state = ARMenuState.Card;
		}

		void Start()
		{
			// Returning from a retake reopens the menu at Tier1. The flag is then cleared, so
			// later menus start closed.
			state = ButtonRetake.pressedRetake ? ARMenuState.Tier1 : ARMenuState.Closed;
			ButtonRetake.pressedRetake = false;
		}
		
		private void OnDestroy()
		{
			if(CardManager.HasCardColumn(CardColumnType.Experience))
			{
				CardManager.experiences.cardRemovedEvent -= CardRemoved;
			}
		}


		
		private void Close()
		{
			state = ARMenuState.Closed;
		}

		
		private string[] GetMenuElementsForState(ARMenuState stateType) 
		{
			return stateType > state ? new string[0] : state == ARMenuState.Card && stateType != ARMenuState.Card ? new string[0] : new string[] { menuElements[(int)stateType] };
		}
		
		private void CardRemoved(CardBase cardBase)
		{
			if(state > ARMenuState.Tier1 && !IsInvoking("CheckTiers"))
			{
				// The zero-delay Invoke defers the check, and IsInvoking makes several removals
				// before it runs schedule only one check.
				Invoke("CheckTiers", 0);
			}
		}
		
		private void CheckTiers()
		{
			if(state > ARMenuState.Tier1)
			{
				ATier[] tiers = GetComponentsInChildren<ATier>();
				foreach(ATier tier in tiers)
				{
					// A second-level tier with fewer than two buttons has nothing to choose
					// between, so the menu steps back to Tier1.
					if(tier.Level == TierLevel.TierLevel2 && tier.ButtonCount < 2)
					{
						state = ARMenuState.Tier1;
					}
				}
			}
		}
	}
}
