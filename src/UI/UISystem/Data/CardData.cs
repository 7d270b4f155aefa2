/*
 * Holds card limits and a sharing flag, and turns the configured column types into a bit mask for
 * CreateCardManager to pass to a CardManager. Each column type that is defined and has a value
 * from 0 to 3 sets one bit. Any other column type is logged and skipped.
 */
using UnityEngine;
using System;
using Utilities;
using UI.Cards;

namespace UI.UISystem.Data
{
	public struct CardData
	{
		public int maxCards;
		public bool dontAllowSharing;
		public CardColumnType[] columnTypes;

		public static CardData GetDefault()
		{
			// The empty array lets CreateCardManager loop without a null check; maxCards starts at
			// 0 and dontAllowSharing at false.
			return new CardData()
			{
				columnTypes = new CardColumnType[]{}
			};
		}

		public void CreateCardManager( CardManager cardManager )
		{
			if( cardManager == null )
			{
				Log.Error( "CardData: CreateCardManager: Could not locate the CardManager to configure.", null );

				return;
			}

			int columnFlags = 0;

			foreach( CardColumnType cardColumnType in columnTypes )
			{
				if( System.Enum.IsDefined( typeof( CardColumnType ), cardColumnType ) )
				{
					if( (int) cardColumnType > -1 && (int) cardColumnType < 4 )
					{
						// For example, column types with values 0 and 2 give 1 | 4 = 5.
						columnFlags |= ( 1 << ( (int) cardColumnType ) );
					}
					else
					{
						Log.Warning( string.Format( "CardData: CreateCardManager: CardColumnType \"{0}\" is not allowed.", cardColumnType ) );
					}
				}
				else
				{
					Log.Warning( string.Format( "CardData: CreateCardManager: CardColumnType \"{0}\" is not defined.", cardColumnType ) );
				}
			}
			cardManager.Configure( maxCards, columnFlags, dontAllowSharing );
		}
	}
}
