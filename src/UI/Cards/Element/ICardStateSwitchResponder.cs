/*
 * Declares one call that switches the implementing object into a given CardState.
 */
namespace UI.Cards.Element
{
    public interface ICardStateSwitchResponder
    {
        void SwitchToState( CardState cardState );
    }
}
