/*
 * Exposes a single integer rank.
 */
namespace UI.Cards.Element
{
	public interface IWithRank
	{
		int rank { get; }
	}
}
