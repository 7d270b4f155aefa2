/*
 * Lists four column kinds numbered 0 to 3; Invalid is -1 and Total is four.
 */
namespace UI.Cards
{
    public enum CardColumnType
    {
        Invalid = -1,
        Discover = 0,
        Favorites = 1,
        Offers = 2,
        Experience = 3,
        Total = 4
    }
}
