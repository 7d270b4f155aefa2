/*
 * Shows web pages and YouTube or Vimeo videos through the native bindings. Each direct present
 * method records an analytics event through Core, then runs the pause callback installed by Init
 * (a no-op until then), then calls the plugin. The URL variants pull out a video ID with a regex
 * and pass it to the ID-based method; when no ID is found they log an error and present nothing.
 */
using System;
using UnityEngine;
using System.Text.RegularExpressions;

namespace Utilities
{
	public static class Presentations
	{
		// Bindings to native code
		static INativePluginBindings plugins = PluginFactory.UtilityPlugins;
		
		static Action notifyApplicationWillPause = () => {};
		internal static void Init(Action notifyApplicationWillPause)
		{
			Presentations.notifyApplicationWillPause = notifyApplicationWillPause;
		}

		public static void PresentWebPage(String url, String shareMessage = "", GlobalDataKeys.ShareType shareTypes = GlobalDataKeys.ShareType.NONE, bool showExtendedControls = false, String experienceId = "", String targetId = "", String projectId = "", String contentId = "")
		{
			// returnCode is passed by value, so any result the plugin produces is not seen here.
			int returnCode = -1;
			Core.UrlVisitedEvent(url, experienceId, targetId, projectId, contentId);
			notifyApplicationWillPause();
			plugins.PresentWebPage(url, shareMessage, shareTypes, showExtendedControls, returnCode);
		}
		
		public static void PresentYoutube(String videoID, String experienceID, String targetID, String projectId, String contentId){
			int returnCode = -1;
			Core.VideoPlayedEvent(videoID, experienceID, targetID, projectId, contentId, true, 0, AnalyticsKeys.App.Parameters.VIDEO_SERVICE_YOUTUBE);
			notifyApplicationWillPause();
			plugins.PresentYoutube(videoID, returnCode);
		}

		public static void PresentYoutubeWithURL(String videoURL, String experienceID, String targetID, String projectId, String contentId){
			String YOUTUBE_VIDEO_ID_EXTRACTION = "(youtu\\.be\\/|youtube\\.com\\/(watch\\?(.*&)?v=|(embed|v)\\/))([^\\?&\"'\\>]+)";
			Regex myregex = new Regex(YOUTUBE_VIDEO_ID_EXTRACTION);
			Match match = myregex.Match(videoURL);

			if(match.Success){
				String videoID = match.Groups[5].Value;
				notifyApplicationWillPause();
				PresentYoutube(videoID, experienceID, targetID, projectId, contentId);
			}else{
				Log.Error("Failed to find a youtube videoID in '" + videoURL  + "'");
			}
		}

		public static void PresentVimeoWithID(String videoID, String experienceID, String targetID, String projectId, String contentId){
			int returnCode = -1;
			Core.VideoPlayedEvent(videoID, experienceID, targetID, projectId, contentId, true, 0, AnalyticsKeys.App.Parameters.VIDEO_SERVICE_VIMEO);
			notifyApplicationWillPause();
			plugins.PresentVimeo(videoID, returnCode);
		}
		
		public static void PresentVimeoWithURL(String videoURL, String experienceID, String targetID, String projectId, String contentId){
			String VIMEO_VIDEO_ID_EXTRACTION = ".*vimeo.*/([0-9]+)";
			Regex myregex = new Regex(VIMEO_VIDEO_ID_EXTRACTION);
			Match match = myregex.Match(videoURL);
			
			if(match.Success){
				String videoID = match.Groups[1].Value;
				notifyApplicationWillPause();
				PresentVimeoWithID(videoID, experienceID, targetID, projectId, contentId);
			}else{
				Log.Error("Failed to find a vimeo videoID in '" + videoURL  + "'");
			}
		}
	}
}
