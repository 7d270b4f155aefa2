/*
 * Lists menu states, with Invalid at -1; Total is four, the number of states from 0 to 3.
 */
namespace UI.AppMenu.ArMenu
{
    public enum ARMenuState
    {
        Invalid = -1,
        Closed  = 0,
        Tier1   = 1,
        Tier2 = 2,
        Card = 3,
        Total   = 4
    }
}
