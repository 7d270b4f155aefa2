using System;

// The kinds of analytics an event belongs to; each implementation takes the events of its kinds.
[Flags]
public enum AnalyticInterface
{
	ApplicationAnalytics = 1 << 0,
	TargetAnalytics = 1 << 1,
	ExperienceAnalytics = 1 << 2,
	VideoAnalytics = 1 << 3,
	AudioAnalytics = 1 << 4,
	ErrorAnalytics = 1 << 5,
}
