/*
 * Holds a chapter's settings: its experience keys, what to do on tracking loss and whether default
 * lighting is on. The parameterless constructor gives no keys, TrackingLossAction.Disable and
 * default lighting on; no constructor sets transition, so it keeps the struct's default.
 */
using Utilities;

namespace Targets.Chapters.Data
{
	public class ChapterData
	{
		/// <summary>
		/// Newtonsoft's JsonIgnore leaves this flag out of JSON, and only code in this assembly can
		/// set it.
		/// </summary>
		[Newtonsoft.Json.JsonIgnore]
		internal bool hasDownloadedAllNeededFiles;

		public bool defaultLighting{ get; private set; } 
		public string[] experienceKeys { get; private set; }
		public TrackingLossAction trackingLossAction { get; private set; }
		public TransitionData transition { get; private set; }

		public ChapterData ()
			: this(new string[0], TrackingLossAction.Disable, true)
		{
		}

		internal ChapterData (string[] experienceKeys, bool defaultLighting = true)
			: this(experienceKeys, TrackingLossAction.Disable, defaultLighting)
		{
		}

		internal ChapterData (string[] experienceKeys, TrackingLossAction trackingLossAction = TrackingLossAction.Disable, bool defaultLighting = true)
		{
			this.experienceKeys = experienceKeys;
			this.trackingLossAction = trackingLossAction;
			this.defaultLighting = defaultLighting;
		}
	}
}
