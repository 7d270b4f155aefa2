using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Threading;

using UnityEngine;

namespace Utilities
{
    /// <summary>
    /// Tracks the Unity main thread, forwards analytics events, keeps the device IP and takes
    /// screenshots. Static members use the last instance to run Awake.
    /// </summary>
    public class Core : PluginsCallbackBase
    {
        public const string MAIN_THREAD_NAME = "Galdarix Main Thread";
        public const string DOWNLOAD_THREAD_NAME = "Downlaod Thread";
        public const string DECOMPRESSION_THREAD_NAME = "Decompression Thread";
        public const string TEXTURE_SCALE_THREAD_NAME = "Texture Scale Thread";
        public const string ANALYTICS_THREAD_NAME = "Analytics Thread";
        public const string QR_SCAN_THREAD_NAME = "QR Scan Thread";
        public const string TRANSITION_CONTROLLER_THREAD_NAME = "Transition Controller Thread";
        public const string UNKNOWN_THREAD_NAME = "DANGER UNKNOWN THREAD";

        static IAnalyticsApp analyticsApp; //cached static reference to the analytics app used in the event handlers below.

        private static Thread mainThread = null;

        RequestManager ipRequestManager;
        IPResult currentIP = new IPResult();

        internal static Core instance = null;
        public static Core Instance { get { return instance; } }

        /// <summary>
        /// Invoked by another utility or script on its first initialization.
        /// If not called by another script, it will be inited in awake.
        /// 
        /// Purely a way to make sure the correct thread is considered the main unity thread.
        /// </summary>
        public static void InitMainThread()
        {
            if (mainThread == null)
            {
                // A thread that already has a name keeps it. Only an unnamed thread is given
                // MAIN_THREAD_NAME.
                if (Thread.CurrentThread.Name == null)
                {
                    Thread.CurrentThread.Name = Core.MAIN_THREAD_NAME;
                }

                // The first caller wins, so the first call must be made on the Unity main thread.
                // Later calls from any thread change nothing.
                mainThread = Thread.CurrentThread;
            }
        }

        /// <summary>
        /// Returns whether or not this is being invoked on the main thread.
        /// Main thread meaning the Unity main thread
        /// </summary>
        /// <returns></returns>
        public static bool IsMainThread()
        {
            // False on every thread until InitMainThread has run, because mainThread is still
            // null.
            return Thread.CurrentThread == mainThread;
        }

        void Awake()
        {
            instance = this;
            InitMainThread();

            // Native plugin messages are sent to this GameObject.
            PluginFactory.UtilityPlugins.UnityMessageTarget = gameObject;
            PluginBindingsAndroid.RegisterPowerReceiver();

            LocationProvider.UpdateLocation();
            UpdateCurrentIP();

            ApplicationManager.DoOnApplicationPause += DoOnApplicationPause;
        }

        public void Init(Action notifyApplicationWillPause)
        {
            Presentations.Init(notifyApplicationWillPause);
        }

        void OnDestroy()
        {
            ApplicationManager.DoOnApplicationPause -= DoOnApplicationPause;
        }

        void DoOnApplicationPause(bool pause)
        {
            if(!pause)
            {
                // On resume (pause false) the location is refreshed, and the IP request is
                // restarted even if one is still running.
                LocationProvider.ResetLocationProvider();
                LocationProvider.UpdateLocation();
                UpdateIP(true);
            }
        }

        public string BundleVersion
        {
            get { return PluginFactory.UtilityPlugins.BundleVersion; }
        }

        public static void UrlVisitedEvent(
            string url,
            string experienceId,
            string targetId,
            string projectId,
            string contentId)
        {
            // Events are dropped with an error until Init(IAnalyticsApp) has been called.
            if(analyticsApp == null)
            {
                Log.Error("Utilities: Start Tracking Outside Event: Analytics member is null.");
                return;
            }

            // With no current identity, the literal "Identity Invalid" is sent as the app id.
            var appId = ConfigurationManager.CurrentIdentity != null ? ConfigurationManager.CurrentIdentity.AppID.ToString() : "Identity Invalid";
            analyticsApp.LogUrlVisited(url, experienceId, targetId, appId, projectId, contentId);
        }

        public static void VideoPlayedEvent(
            string url,
            string experienceId,
            string targetId,
            string projectId,
            string contentId,
            bool fullscreen,
            int duration,
            string videoService)
        {
            if (analyticsApp == null)
            {
                Log.Error("Utilities: Start Tracking Outside Event: Analytics member is null.");
                return;
            }

            var appId = ConfigurationManager.CurrentIdentity != null ? ConfigurationManager.CurrentIdentity.AppID.ToString() : "Identity Invalid";
            analyticsApp.LogVideoPlayed(url, experienceId, targetId, appId, projectId, contentId, fullscreen, duration, videoService);
        }

        public static void AudioPlayedEvent(
            string url,
            string experienceId,
            string targetId,
            string projectId,
            string contentId,
            bool fullscreen,
            int duration)
        {
            if (analyticsApp == null)
            {
                Log.Error("Utilities: Start Tracking Outside Event: Analytics member is null.");
                return;
            }

            var appId = ConfigurationManager.CurrentIdentity != null ? ConfigurationManager.CurrentIdentity.AppID.ToString() : "Identity Invalid";
            analyticsApp.LogAudioPlayed(url, experienceId, targetId, appId, projectId, contentId, fullscreen, duration);
        }

        // Track an event when share happens in order to compute the share rate and virality metric
        public static void StartTrackingShareEvent(ShareCardType type, AExperience experience, out int eventId, int cardId = -1) 
        {
            if(analyticsApp == null)
            {
                // -1 means no share event was started. Callers pass it on to the native panel.
                eventId = -1;
                Log.Error("Utilities: Start Tracking Share Event: Analytics member is null.");
                return;
            };

            string targetId = string.Empty;
            string cardUrl = string.Empty;
            string experienceId = string.Empty;
            string contentId = string.Empty;
            string projectId = string.Empty;

            if (experience != null)
            {
                // A non-null experience replaces the cardId argument with its own CardID.
                cardId = experience.CardID;
                cardUrl = experience.CardURL;
                experienceId = experience.id;
                targetId = experience.TargetID;
                contentId = experience.ContentID;
                projectId = experience.ProjectID;
            }

            analyticsApp.TrackShareEventStarted(type.ToString(), cardId.ToString(), cardUrl, experienceId, targetId, contentId, projectId, out eventId);
        }

        public static void LogShareEventEnded(int eventId, string shareService)
        {
            // Requires Init(IAnalyticsApp) to have run. analyticsApp is not checked here.
            analyticsApp.LogShareEventEnded(eventId, shareService);
        }

        public new static void CancelShareEvent(int eventId)
        {
            analyticsApp.RemoveShareEvent(eventId);
        }

        public void Init(IAnalyticsApp appAnalytics)
        {
            analyticsApp = appAnalytics;
        }

        //
        // IP utility functions
        //
        public static IPResult ipAddress { get { return instance.currentIP; } }

        /// <summary>
        /// Does nothing before an instance has run Awake. With force, any running request is
        /// aborted and a new one is made.
        /// </summary>
        public static void UpdateIP(bool force = false)
        {
            if (instance != null)
            {
                instance.UpdateCurrentIP(force);
            }
        }

        void SetIPAddress(string ipAddress)
        {
            this.currentIP.ip = ipAddress;
            this.currentIP.acquired = true;

            // Wakes threads waiting on aquiredEvent once ip and acquired are set.
            this.currentIP.aquiredEvent.Set();
        }

        void UpdateCurrentIP(bool force = false)
        {
            // Without force, a request is created only when no manager exists. A finished manager
            // is kept as it is.
            if (this.ipRequestManager == null || force)
            {
                if (this.ipRequestManager != null && force)
                {
                    this.ipRequestManager.Abort();
                    this.ipRequestManager = null;
                }

                this.ipRequestManager = new RequestManager(SetIPAddress);
            }
        }

        void Update()
        {
            // Polls every frame while the stored address is empty. Without force this only starts
            // a request when none exists.
            if (this.currentIP.ip == string.Empty)
            {
                UpdateCurrentIP();
            }
        }

        /// <summary>
        /// Expects at least six hex digits with no leading '#', e.g. "FF8000" gives (255, 128, 0,
        /// 255). Alpha is always 255, and shorter input throws.
        /// </summary>
        public static Color32 HexToColor(string hex)
        {
            byte r = byte.Parse(hex.Substring(0, 2), System.Globalization.NumberStyles.HexNumber);
            byte g = byte.Parse(hex.Substring(2, 2), System.Globalization.NumberStyles.HexNumber);
            byte b = byte.Parse(hex.Substring(4, 2), System.Globalization.NumberStyles.HexNumber);

            return new Color32(r, g, b, 255);
        }

        // create a hash of the input string, used for example to store local files in a programmatic directory
        public static string GetFileHash(string path)
        {
            // The same input always gives 32 lowercase hex characters, because 16 hash bytes are
            // written as two digits each.
            MD5 md5Hash = MD5.Create();

            // Convert the input string to a byte array and compute the hash.
            byte[] data = md5Hash.ComputeHash(Encoding.Default.GetBytes(path));

            // Create a new string to collect the bytes.
            string sBuilder = string.Empty;

            // Loop through each byte of the hashed data 
            // and format each one as a hexadecimal string.
            for (int i = 0; i < data.Length; i++)
            {
                sBuilder += data[i].ToString("x2");
            }

            // Return the hexadecimal string.
            return sBuilder;
        }

        /// <summary>
        /// Gets a screenshot filename with a unique timestamp for this specific time.
        /// </summary>
        /// <returns>The timestamped screen shot filename.</returns>
        public static string GetTimestampedScreenshotFilename()
        {
            // The text of DateTime.Now follows the current culture. Only spaces, '/' and ':' are
            // stripped, so names are unique to the second at best.
            string result = "screenshot" + DateTime.Now + ".png";
            result = result.Replace(" ", string.Empty);
            result = result.Replace("/", string.Empty);
            result = result.Replace(":", string.Empty);

            return result;
        }

        /// <summary>
        /// Takes a device screenshot.
        /// 
        /// Note the coroutine might not be able to track when the file is saved, if possible
        /// pass in a callback to be invoked when the file is saved.  This is mostly a concern
        /// on android where the file is saved on the GL thread.
        /// </summary>
        /// <param name="callback">Callback invoked when the file has been saved.</param>
        public static IEnumerator TakeScreenShot(string filename, System.Action callback = null)
        {
            yield return new WaitForEndOfFrame();

            string path = System.IO.Path.Combine(Application.persistentDataPath, filename);

            //so we can see screenshot on the mac in Unity
            if (Application.isEditor)
            {
                // In the editor dataPath ends in "/Assets" (7 characters). Removing it gives the
                // project folder, where CaptureScreenshot writes a relative filename.
                path = System.IO.Path.Combine(Application.dataPath.Remove(Application.dataPath.Length - 7, 7), filename);
            }

            int frame = 0;

            if (System.IO.File.Exists(path))
            {
                // The old file is deleted first, so the wait below ends only when the new capture
                // exists.
                System.IO.File.Delete(path);
            }

            Application.CaptureScreenshot(filename);

            // Android doesn't have it's screenshot in the initial frame, so we'll wait for up to 5 secs.
            while (!System.IO.File.Exists(path) && frame < 300)
            {
                yield return null;
                frame++;
            }

            //move to correct directory for unity
            if (Application.isEditor && System.IO.File.Exists(path))
            {
                string desinationPath = System.IO.Path.Combine(Application.persistentDataPath, filename);

                if (System.IO.File.Exists(desinationPath))
                {
                    System.IO.File.Delete(desinationPath);
                }

                // Moving the file means callers find it under persistentDataPath in the editor as
                // on devices.
                System.IO.File.Move(path, desinationPath);
            }

            if (callback != null)
            {
                callback();
            }
        }

        public static void SaveImage(string filename)
        {
            // No callback is passed to the plugin.
            PluginFactory.UtilityPlugins.SaveImage(filename, null);
        }
    }
}
