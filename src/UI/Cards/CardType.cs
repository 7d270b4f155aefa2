/*
 * Lists four card kinds numbered 0 to 3; Total is set to their count, four.
 */
namespace UI.Cards
{
    public enum CardType
    {
        Generic = 0,
        About = 1,
        Intro = 2,
        Faq = 3,
        Total = 4
    }
}
