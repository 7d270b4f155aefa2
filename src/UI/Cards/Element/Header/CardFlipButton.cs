/*
 * Makes a header button click start or reverse the parent card's flip animation.
 */
namespace UI.Cards.Element.Header
{
    public class CardFlipButton : CardTogglableButton
    {
        protected override void DoWhenButtonIsClicked()
        {
            ParentsCardElement.ReverseOrBeginFlipAnimation();
        }
    }
}
