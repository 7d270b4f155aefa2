/*
 * Declares registering a target with four analytics interfaces: target, experience, video and
 * audio.
 */
using Targets.Chapters.Data;

namespace Targets
{
    public interface IRegisterTarget
    {
        void RegisterWithAnalytics(IAnalyticsTarget analytics,
            IAnalyticsExperience analyticsExperience,
            IAnalyticsVideo analyticsVideo,
            IAnalyticsAudio analyticsAudio);
    }
}
