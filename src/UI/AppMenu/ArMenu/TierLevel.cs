/*
 * Lists two tier levels numbered from zero; Total is set to their count, two.
 */
namespace UI.AppMenu.ArMenu
{
    public enum TierLevel
    {
        TierLevel1 = 0,
        TierLevel2 = 1,
        Total = 2
    }
}
