/*
 * Adds to a target's transform and size its GameObject, its array of chapters, its experiences
 * keyed by string, the downloads each chapter index needs, and analytics setup for an experience.
 */
using System.Collections.Generic;
using Targets.Chapters.Data;
using Targets.Chapters.Transitions;
using TrackingEffects;
using UI.Cards;
using UnityEngine;

namespace Targets
{
	public interface IChapterData : ITargetTransform
	{
		GameObject                  TargetGameObject             { get; }
		ChapterData[]               Chapters                     { get; }
		Dictionary<string,AExperience> Experiences               { get; }
		string[]                    GetDownloadsNeededForChapter ( int chapterIndex );
		void                        InitExperienceAnalytics      ( AExperience experience );
	}
}
