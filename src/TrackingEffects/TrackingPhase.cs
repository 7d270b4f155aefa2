/*
 * Lists four phases: None at zero, then Download, Decompress and Instantiate.
 */
namespace TrackingEffects
{
	public enum TrackingPhase
	{
		None,
		Download,
		Decompress,
		Instantiate
	}
}
