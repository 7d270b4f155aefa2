/*
 * Lists fifteen button kinds with explicit values that run without gaps from 0 to 14, so each
 * value can serve as an index; Total is 15, which equals their count.
 */
namespace UI.Cards.Element.Buttons
{
    public enum ButtonType
    {
        Link              = 0,
        TermsAndConditions= 1,
        Code              = 2,
        Share             = 3,
        AddToFavorites    = 4,
        DeleteFromFavorites=5,
        ViewInWeb         = 6,
        Print             = 7,
        Expires           = 8,
        Redemption        = 9,
        Cards             = 10,
        Mission           = 11,
        MissionComplete   = 12,
        Scan              = 13,
        Empty             = 14,
        Total             = 15,
    }
}
