/*
 * Declares notifications for when a chapter starts and finishes downloading, when decompression
 * starts and finishes, and when a target goes inactive.
 */
using Targets;

namespace TrackingEffects
{
	public interface ITrackingEffectsCallbacks
	{
		void ChapterStartedDownloading( IChapterData target );
		void ChapterIsDoneDownloading( IChapterData target );
		void ChapterStartedDecompressing();
		void ChapterDoneDecompressing();
		void TargetIsDeActive( ITargetTransform target );
	}
}
