/*
 * Pairs a TrackingPhase with a float value for how full that phase is.
 */
using UnityEngine;

namespace TrackingEffects
{
	public interface IPhaseCompletion
	{
		TrackingPhase Phase     { get; }
		float         FullPercent { get; }
	}
}
