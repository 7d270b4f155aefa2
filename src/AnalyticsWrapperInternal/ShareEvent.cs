/*
 * Holds the details captured when a share starts, with an id from the share counter. As a
 * TrackedEvent it is also a Timer, so its Duration is the seconds elapsed since the share began.
 */
namespace AnalyticsWrapperInternal {
    public class ShareEvent : TrackedEvent {
        public readonly string shareType;
        public readonly string cardId;
        public readonly string cardUrl;
        public readonly string experienceId;
        public readonly string targetId;
        public readonly string contentId;
        public readonly string projectId;
        
        public ShareEvent(int id, string shareType, string cardId, string cardUrl, string experienceId, string targetId, string contentId, string projectId) : base(id) {
            this.shareType = shareType;
            this.cardId = cardId;
            this.cardUrl = cardUrl;
            this.experienceId = experienceId;
            this.targetId = targetId;
            this.contentId = contentId;
            this.projectId = projectId;
        }

        /// <summary>
        /// Used in error logs. It prints the id and the first five details, not contentId or
        /// projectId.
        /// </summary>
        public override string ToString() {
            return string.Format("id: \"{0}\", shareType: \"{1}\", cardId: \"{2}\", cardUrl: \"{3}\", experienceId: \"{4}\", targetId: \"{5}\"", id, shareType, cardId, cardUrl, experienceId, targetId);
        }
    }
}
