/*
 * Fires one of two reactor lists depending on whether every card ID in cardsList is present in the
 * Favorites card column. CheckCardsInSystem runs the test, and FireAllReactors picks
 * trueFireReactors or falseFireReactors from its result. Null entries in either list are skipped,
 * and the lists are fired in index order.
 */
using System.Collections.Generic;
using UnityEngine;

public abstract class CheckFavoritesReactorImpl : FireReactorBase
{
    public List<int> cardsList = new List<int>();
    public List<FireReactorBase> trueFireReactors = new List<FireReactorBase>();
    public List<FireReactorBase> falseFireReactors = new List<FireReactorBase>();

    public override void Fire()
    {
        FireAllReactors();
    }

    /// <summary>
    /// Returns false when no Favorites column exists. Otherwise each wanted ID is searched for in
    /// the favorites, and the first absent ID returns false. For example, cardsList {4, 9} against
    /// favorites {9, 4} returns true, while {4, 7} fails at 7.
    /// </summary>
    private bool CheckCardsInSystem()
    {
        if(UI.Cards.CardManager.HasCardColumn(UI.Cards.CardColumnType.Favorites))
        {
            for(int i = 0; i < cardsList.Count; i++)
            {
                // The empty check sits inside the loop, so an empty cardsList returns true even
                // when the Favorites column has no cards.
                if(UI.Cards.CardManager.favorites.cards.Count == 0)
                {
                    Log(GetType().ToString() + " [ " + GetInstanceID().ToString() + " ]-  Cards Didn't Match!");
                    return false;
                }

                for(int j = 0; j < UI.Cards.CardManager.favorites.cards.Count; j++)
                {
                    // A match breaks the inner scan and moves on to the next wanted ID.
                    if(UI.Cards.CardManager.favorites.cards[j].ID.Equals(cardsList[i]))
                    {
                        LogWarning(GetType().ToString() + " [ " + GetInstanceID().ToString() + " ]- " + UI.Cards.CardManager.favorites.cards[j].ID + " == " + cardsList[i]);
                        LogWarning("Braking Out----!");
                        break;
                    }

                    // Reaching the last index without a match means this ID is absent.
                    if(j == UI.Cards.CardManager.favorites.cards.Count - 1)
                    {
                        Log(GetType().ToString() + " [ " + GetInstanceID().ToString() + " ]-  Cards Didn't Match!");
                        return false;
                    }
                }
            }
            Log(GetType().ToString() + " [ " + GetInstanceID().ToString() + " ]-  All card were found ");
            return true;
        }

        return false;
    }

    private void FireAllReactors()
    {
        
        if (CheckCardsInSystem())
        {
            for (int i = 0; i < trueFireReactors.Count; ++i)
            {
                if (trueFireReactors[i] != null)
                {
                    trueFireReactors[i].Fire();
                }
            }
        }
        else
        {
            for (int i = 0; i < falseFireReactors.Count; ++i)
            {
                if (falseFireReactors[i] != null)
                {
                    falseFireReactors[i].Fire();
                }
            }
        }
    }
	
}
