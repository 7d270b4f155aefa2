/*
 * Opens the native share sheet for a message, a URL, an image or a screenshot. Each call first
 * starts a share analytics event through Core.StartTrackingShareEvent, then passes that event's id
 * to the plugin so the share can be closed out later. The plugin reference is read once, when the
 * class is first used.
 */
using System.Collections;

using UnityEngine;

namespace Utilities
{
    /// <summary>
    /// Manages native share panels with analytics
    /// </summary>
    public class SharePanels
    {
        private static INativePluginBindings plugins = PluginFactory.UtilityPlugins;

        public static void ShowSharePanelForMessage(string shareMessage, string subject, GlobalDataKeys.ShareType shareMethods, AExperience experience)
        {
            // Facebook is stripped from message shares. If it was the only method requested,
            // nothing is shown and no event is started.
            shareMethods &= ~GlobalDataKeys.ShareType.FACEBOOK;

            if (shareMethods == 0)
            {
                Log.Error("Don't call ShowSharePanelForMessage on Android for only Facebook!");
                return;
            }

            int eventId;

            // When analytics isn't set up, eventId comes back as -1 and is still handed to the
            // plugin.
            Core.StartTrackingShareEvent(ShareCardType.app, experience, out eventId);

            plugins.ShowSharePanelForMessage(shareMessage, subject, shareMethods, eventId);
        }

        public static void ShowSharePanelForURL(string shareURL, string shareMessage, string subject, GlobalDataKeys.ShareType shareMethods, AExperience experience = null, int cardId = -1, string mediaURL = null)
        {
            int eventId;

            Core.StartTrackingShareEvent(ShareCardType.app, experience, out eventId, cardId);

            plugins.ShowSharePanelForURL(shareURL, shareMessage, subject, mediaURL, shareMethods, eventId);
        }

        public static void ShowSharePanelForImage(string imagePath, string shareMessage, string subject, GlobalDataKeys.ShareType shareMethods, AExperience experience, int cardId = -1, string mediaURL = null)
        {
            int eventId;

            Core.StartTrackingShareEvent(ShareCardType.app, experience, out eventId, cardId);

            plugins.ShowSharePanelForImage(imagePath, shareMessage, subject, mediaURL, shareMethods, eventId);
        }

        /// <summary>
        /// Waits for the end of the frame so ReadPixels sees the finished image, then copies the
        /// full screen into an RGB24 texture. After one more frame it writes a PNG to a fixed file
        /// in the temporary cache, overwriting any earlier one. It then shares that path using the
        /// default cardId of -1.
        /// </summary>
        public static IEnumerator ShowSharePanelForScreenshot(string shareMessage, string subject, GlobalDataKeys.ShareType shareMethods, AExperience experience)
        {
            yield return new WaitForEndOfFrame();

            Texture2D texture = new Texture2D(Screen.width, Screen.height, TextureFormat.RGB24, false);

            texture.ReadPixels(new Rect(0, 0, Screen.width, Screen.height), 0, 0);

            yield return 0;

            string tempFilePath = Application.temporaryCachePath + "/screenshot.png";
            System.IO.File.WriteAllBytes(tempFilePath, texture.EncodeToPNG());

            ShowSharePanelForImage(tempFilePath, shareMessage, subject, shareMethods, experience);
        }
    }
}
