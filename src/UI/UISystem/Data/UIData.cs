/*
 * Configuration data for the UI whose Create method configures the card manager, initializes the
 * standard menu data, and applies style colors and icon scales. It then adds a UIManager component
 * to the application container and wires it in. The states map names each menu state together with
 * the element names that should be active in it. Create registers the manager for application
 * state changes and hands it the container's apply, reload and change-state callbacks before
 * returning it. Equals compares the intro and splash settings, forceIntro, card limits, column
 * types and the states map.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Utilities;
using UI.Cards;
using UI.AppMenu.StandardMenu;

namespace UI.UISystem.Data
{
	/// <summary>
	/// This class will determine the various states to display certain features of the UI. A state can have different elements that need to be active 
	///		during that state.
	/// </summary>
	public class UIData : ManagerDataBase
	{
		public Dictionary<string, List<string>> states;
		public bool introEnabled = false;
		public string introState = UIManager.MENU_STATE_INTRO;
		public bool splashEnabled = false;
		public string splashState = UIManager.MENU_STATE_SPLASH;
		public string mainmenuState = UIManager.MENU_STATE_STANDARDMENU;
		public bool forceIntro;
		public bool introPageOneAllowed;
		public string privacyPolicy = "http://privacy.example/privacy-policy/";

		/// <summary>
		/// These start from empty defaults, and the parameterized constructor sets only cardData
		/// among them.
		/// </summary>
		private StyleData styleData = StyleData.GetDefault();
		private CardData cardData = CardData.GetDefault();
		private IconScaleData iconScale = IconScaleData.GetDefault();
		private UI.AppMenu.StandardMenu.Data standardMenuData = new UI.AppMenu.StandardMenu.Data();

		public UIData()
		{}

		public UIData( Dictionary<string, List<string>> states, 
			string introState, bool introEnabled, 
			string splashState, bool splashEnabled, 
			string mainmenuState,
			CardData cardData )
		{
			this.states = states;
			this.introState = introState;
			this.introEnabled = introEnabled;
			this.splashState = splashState;
			this.splashEnabled = splashEnabled;
			this.mainmenuState = mainmenuState;
			this.cardData = cardData;
		}

		public override ConfigurationBase Create( ApplicationManager container )
		{
			// A null CardManager on the container is logged inside CreateCardManager, and the rest
			// of Create still runs.
			cardData.CreateCardManager( container.CardManager );
			standardMenuData.Init();

			styleData.ApplySerilization();
			iconScale.ApplySerilization();

			// If introPageOneAllowed is true the page filter is 0, and if it is false the filter
			// is 1; UIManager exposes this value as introPageFilter.
			int pageFilter = introPageOneAllowed ? 0 : 1;

			UIManager uiManager = container.gameObject.AddComponent<UIManager>();
			uiManager.Init( states, introState, introEnabled, splashState, splashEnabled, mainmenuState, forceIntro, pageFilter, privacyPolicy );
			// After this registration, application state changes reach the manager's
			// HandleChangedApplicationState.
			container.RegisterChangedApplicationState( uiManager.HandleChangedApplicationState );

			uiManager.SetApplyConfigurationDelegate( container.ApplyConfiguration );
			uiManager.SetReloadConfigurationDelegate( container.ReloadConfiguration );
			uiManager.SetApplicationChangeDelegate( container.ChangeState );

			return uiManager;
		}
		
		public override bool Equals( object obj )
		{
			UIData val = obj as UIData;
			// mainmenuState, introPageOneAllowed, privacyPolicy, dontAllowSharing and the style,
			// icon scale and menu data are not compared.
			if( val == null
			   || introState != val.introState
			   || introEnabled != val.introEnabled
			   || splashState != val.splashState
			   || splashEnabled != val.splashEnabled
			   || forceIntro != val.forceIntro
				|| cardData.maxCards != val.cardData.maxCards )
				return false;
			
			// Equal counts, together with every key of this map being found in the other map, mean
			// that both key sets match.
			if( states.Count != val.states.Count )
				return false;
			
			if( cardData.columnTypes.Length != val.cardData.columnTypes.Length )
				return false;
			
			for( int i=0; i<cardData.columnTypes.Length; i++)
			{
				if( cardData.columnTypes[i] != val.cardData.columnTypes[i] )
					return false;
			}
			
			// A key of this object missing from the other makes them unequal. Lists are
			// compared element by element only when they are not the same reference.
			foreach( string key in states.Keys )
			{
				if( !val.states.ContainsKey( key ) )
					return false;
				
				if( val.states[key] == null || states[key] != val.states[key] )
				{
					if( states[key].Count != val.states[key].Count )
						return false;
					
					for( int i=0; i<states[key].Count; i++ )
					{
						if( states[key][i] != val.states[key][i] )
							return false;
					}
				}
			}
			
			return true;
		}
	}
}
