/*
 * Serves as the static entry point for downloads, cached assets and server requests in a Unity
 * scene. Awake stores one component instance, which owns a download manager, a connectivity
 * provider and a URL builder, and the static methods forward to them. Most asset calls start a
 * download manager coroutine on this component. Server fetches first download a URL into the cache
 * and then, in the download callback, parse the cached file. Configure must follow Awake, because
 * it writes into the objects that Awake creates, and it stores the lists that
 * EvaluateInitialCacheRequests later uses. Most static methods dereference the instance directly,
 * so Awake must have run first.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using GlobalDataKeys;
using System.Collections.Specialized;
using System.IO;
using System.Text;
using UI.Cards;
using UnityEngine;
using Utilities;
using Debug = UnityEngine.Debug;

public class IOManager : MonoBehaviour
{
    /// <summary>
    /// Set in Awake, so a later component overwrites an earlier one; the static members reach the
    /// managers through it.
    /// </summary>
    static IOManager instance;

    DownloadManager downloadManager;

    /// <summary>
    /// Builds server URLs from the current identity's base URL.
    /// </summary>
    ServerRequestGenerator reqGen = new ServerRequestGenerator();
    IConnectivityProvider connectivityProvider;

    /// <summary>
    /// When true, targets are fetched with a POST carrying a form body instead of a GET.
    /// </summary>
    private bool postTargetRequests;
    /// <summary>
    /// Both lists are stored by Configure and passed unchanged to the download manager by
    /// EvaluateInitialCacheRequests.
    /// </summary>
    private string[] initialCacheDevicePatterns;
    private string[][] initialCacheDeviceURLs;

    public static float DownloadPercent
    {
        get
        {
            return instance.downloadManager.DownloadPercent;
        }
    }

    /// <summary>
    /// Stays 2 until Configure overwrites it.
    /// </summary>
    private static int loggingLevel = 2;
    public static int LoggingLevel
    {
        get
        {
            return loggingLevel;
        }
    }


    /// <summary>
    /// Reads the static connectivity provider, not the component held in connectivityProvider.
    /// </summary>
    public static ConnectivityStatus GetConnectivityStatus()
    {
        return ConnectivityProvider.GetConnectivityStatus();
    }

    public static bool IsConnected()
    {
        if (instance == null)
        {
            // With no instance yet, this reports connected rather than failing.
            return true;
        }
        // Only full connectivity counts; any lesser status returns false.
        return ConnectivityProvider.GetConnectivityStatus() == ConnectivityStatus.FullConnectivity;
    }

    //Core Functionality ---------------------------------------------------------------------

    void Awake()
    {
        instance = this;
        ISerializationHandler serializer = new SerializationHandler();
        // The file cache keeps files in the downloads folder and its manifest in manifest.json,
        // both under the application cache path; the cache and the download manager share one
        // serializer.
        downloadManager = new DownloadManager(new FileCacheManager(Path.Combine(Utilities.DeviceData.ApplicationCachePath, IO.DirectoryNames.FILE_CACHE_DIRECTORY),
            Path.Combine(Utilities.DeviceData.ApplicationCachePath, IO.FileNames.JSON_MANIFEST_FILE_NAME), serializer), 
            new FileDownloader(10 * 1000, 400), serializer);
        connectivityProvider = gameObject.AddComponent<ConnectivityProvider>();
        // The download manager is registered as a responder before the check starts, so it is
        // already listening when checks begin.
        connectivityProvider.RegisterConnectivityResponder(downloadManager);
        connectivityProvider.Start();
        // Removed again in OnDestroy, so the static event does not keep calling a destroyed
        // component.
        ApplicationManager.DoOnApplicationPause += DoOnApplicationPause;
    }

    void OnDestroy()
    {
        ApplicationManager.DoOnApplicationPause -= DoOnApplicationPause;
        if (downloadManager != null)
        {
            downloadManager.CancelDownloads();
        }
    }

    void DoOnApplicationPause(bool pause)
    {
        // Pausing cancels all downloads; resuming restarts the connectivity check and does not
        // restart the cancelled downloads.
        if (pause)
        {
            if (downloadManager != null)
            {
                downloadManager.CancelDownloads();
            }
        }
        else
        {
            UpdateReachability();
        }
    }

    public void UpdateReachability()
    {
        if (connectivityProvider != null)
        {
            // Start re-runs the connectivity check; Awake also calls it once.
            connectivityProvider.Start();
        }
    }

    public void Configure(int cacheMaxSize,
        int downloadRefreshInterval, 
        int checkConnectivityInterval,
        int downloadTimeout,
        int loggingLevel,
        bool postTargetRequests,
        bool allowGPS,
        string[] initialCacheDevicePatterns,
        string[][] initialCacheDeviceURLs)
    {
        // Needs Awake to have run first, because connectivityProvider and downloadManager are
        // created there.
        connectivityProvider.checkConnectivityInterval = checkConnectivityInterval;
        downloadManager.Configure(cacheMaxSize, downloadRefreshInterval, downloadTimeout);
        LocationProvider.ConfigurationAllowsGPS = allowGPS;
        // The level is static, so this changes the value that LoggingLevel returns to every
        // caller.
        IOManager.loggingLevel = loggingLevel;
        this.postTargetRequests = postTargetRequests;
        this.initialCacheDevicePatterns = initialCacheDevicePatterns;
        this.initialCacheDeviceURLs = initialCacheDeviceURLs;
    }

    public static void ClearCache()
    {
        instance.downloadManager.ClearCache();
    }

    public static void EvaluateInitialCacheRequests()
    {
        if (instance == null)
        {
            Log.Error("IOManager: EvaluateInitialCacheRequests: Instance was null.");
            return;
        }
        if (instance.downloadManager == null)
        {
            Log.Error("IOManager: EvaluateInitialCacheRequests: Download manager was null.");
            return;
        }
        // A null list means Configure has not supplied it, so this case is logged only as a
        // warning.
        if (instance.initialCacheDevicePatterns == null)
        {
            Log.Warning("IOManager: EvaluateInitialCacheRequests: initialCacheDevicePatterns was null.");
            return;
        }
        if (instance.initialCacheDeviceURLs == null)
        {
            Log.Warning("IOManager: EvaluateInitialCacheRequests: initialCacheDeviceURLs was null.");
            return;
        }
        instance.downloadManager.EvaluateInitialCacheRequests(instance.initialCacheDevicePatterns, 
                                                              instance.initialCacheDeviceURLs);
    }

    /// <summary>
    /// Throughout this class a null or empty error means success.
    /// </summary>
    public delegate void DownloadComplete(string requestedURL, string error);

    public delegate void IORequestDownloadComplete(string[] requestedURLs, string error);

    /// <summary>
    /// Receives the parsed value, the URL it came from and an error; the value is null when an
    /// error is reported.
    /// </summary>
    public delegate void AssetReturned<T>(T data, string url, string error);

    public delegate void LocalIORequestComplete(string persistentPath, string error);

    public delegate void CacheCheck(bool cached);

    //Connection Callbacks ------------------------------------------------------------------

    /// <summary>
    /// Registers an object for calls to OnConnectivityRestored.
    /// </summary>
    public static void RegisterConnectivityResponder(IConnectivityResponder responder)
    {
        // Calls made before Awake are dropped without queuing.
        if (instance != null) 
        {
            instance.connectivityProvider.RegisterConnectivityResponder(responder);
        }
    }

    public static void UnregisterConnectivityResponder(IConnectivityResponder responder)
    {
        if (instance != null) 
        {
            instance.connectivityProvider.UnregisterConnectivityResponder(responder);
        }
    }

    //Download functions ------------------------------------------------------------------

    public static IORequestsHandler Download(string[] paths, IORequestDownloadComplete downloadRequestCompleteCallback)
    {
        // Returns null without downloading when the component or its manager is missing; otherwise
        // the handler starts every download in its constructor.
        if (instance == null)
        {
            Log.Error("IOManager: Download: Instance was null.");
            return null;
        }
        if (instance.downloadManager == null)
        {
            Log.Error("IOManager: Download: Download manager was null.");
            return null;
        }

        return new IORequestsHandler(paths, downloadRequestCompleteCallback, instance.downloadManager);
    }

    public static IORequestsHandler Download(string path, IORequestDownloadComplete downloadRequestCompleteCallback)
    {
        // The path is wrapped in a one-element array, so the callback still receives an array.
        return Download(new[] { path }, downloadRequestCompleteCallback);
    }

    public static void CancelDownload(string url)
    {
        if (instance != null && instance.downloadManager != null)
        {
            instance.downloadManager.CancelDownload(url);
        }
    }

    public static void CancelDownloads(string[] urls)
    {
        if (instance != null && instance.downloadManager != null)
        {
            // Each URL is cancelled separately through the single-URL path.
            foreach (string url in urls)
            {
                instance.downloadManager.CancelDownload(url);
            }
        }
    }

    public static void CancelDownloads()
    {
        if (instance != null && instance.downloadManager != null)
        {
            instance.downloadManager.CancelDownloads();
        }
    }

    //Asset Types ---------------------------------------------------------------

    public static void GetAssetBundle(string path, AssetReturned<UnityEngine.Object> callback, bool getNext)
    {
        // RunCoroutine lets the download manager start its own coroutines on this component;
        // getNext is passed through unchanged.
        instance.downloadManager.GetAssetBundle(path, callback, RunCoroutine, getNext);
    }

    public static void GetBytes(string path, AssetReturned<byte[]> callback)
    {
        instance.StartCoroutine(instance.downloadManager.GetBytes(path, callback));
    }

    public static void GetText(string path, AssetReturned<string> callback)
    {
        instance.StartCoroutine(instance.downloadManager.GetText(path, callback));
    }

    public static void GetTexture(string path, AssetReturned<Texture2D> callback, int maxTextureDimension)
    {
        instance.StartCoroutine(instance.downloadManager.GetTexture(path, callback, maxTextureDimension));
    }

    public static void GetAudioClip(string path, AssetReturned<AudioClip> callback)
    {
        instance.StartCoroutine(instance.downloadManager.GetAudioClip(path, callback));
    }

    static void RunCoroutine(IEnumerator coroutine)
    {
        instance.StartCoroutine(coroutine);
    }

    public static string GetLocalPath(string path)
    {
        string localPath = instance.downloadManager.GetLocalPath(path);
        // A cache miss raises a soft error but still returns the null or empty path, so callers
        // must check the result.
        if (string.IsNullOrEmpty(localPath))
        {
            ErrorSystem.RaiseSoftError(new FileNotFoundException(@"IO Manager: Get Local Path: File Not Found in Cache"));
        }
        return localPath;
    }

    // Target public static methods ------------------------------------------------------------

    public static bool PostTargetRequests
    {
        get
        {
            if (instance != null)
            {
                return instance.postTargetRequests;
            }
            // False when no instance exists, so DownloadTarget falls back to a GET.
            return false;
        }
    }

    public static void LocalLoad(string streamingAssetPath, LocalIORequestComplete callback)
    {
        // The path and the callback travel into the coroutine as one pair.
        instance.StartCoroutine(ProcessLocalLoad(new KeyValuePair<string, LocalIORequestComplete>(streamingAssetPath, callback)));
    }

    static IEnumerator ProcessLocalLoad(KeyValuePair<string, LocalIORequestComplete> args)
    {
        string streamingAssetPath = args.Key;
        LocalIORequestComplete callback = args.Value;
        if (string.IsNullOrEmpty(streamingAssetPath))
        {
            callback(null, "IO Manager: LocalLoad: Supplied path was null or empty.");
            yield break;
        }

        // Only paths inside the streaming assets folder are accepted.
        if (!streamingAssetPath.StartsWith(Utilities.DeviceData.StreamingAssetsPath))
        {
            callback(null, string.Format("IO Manager: LocalLoad: The url \"{0}\" did not start with the streaming asset path \"{1}\".", streamingAssetPath, Utilities.DeviceData.StreamingAssetsPath));
            yield break;
        }

        // Removes the streaming assets prefix and the single separator after it; with prefix /sa,
        // the path /sa/data/a.txt gives data/a.txt.
        string root = streamingAssetPath.Remove(0, Utilities.DeviceData.StreamingAssetsPath.Length + 1);
        if (string.IsNullOrEmpty(root))
        {
            callback(null, string.Format("IO Manager: LocalLoad: The url \"{0}\" did not have any path beyond the streaming asset path \"{1}\".", streamingAssetPath, Utilities.DeviceData.StreamingAssetsPath));
            yield break;
        }

        string fileName = Path.GetFileName(root);
        if (string.IsNullOrEmpty(fileName))
        {
            callback(null, string.Format("IO Manager: LocalLoad: The fileName of the url \"{0}\" is null or empty.", streamingAssetPath));
            yield break;
        }

        // The copy goes to the same relative path under the temporary cache folder. An existing
        // copy is reused without reading the source again, so a changed streaming asset is not
        // picked up while the copy exists.
        string persistentPath = Path.Combine(Application.temporaryCachePath, root);
        bool persistentFileExists = File.Exists(persistentPath);
        bool reWriteFile = !persistentFileExists;
        if (reWriteFile)
        {
            // Read with WWW rather than File, because on some platforms streaming assets sit
            // inside the application package.
            var readWWW = new WWW(streamingAssetPath);
            yield return readWWW;

            if (!string.IsNullOrEmpty(readWWW.error))
            {
                callback(null, string.Format("IO Manager: LocalLoad: The fileName of the url \"{0}\" could not be loaded through the WWW.", streamingAssetPath));
                yield break;
            }

            // The parent folders of root are created first, so a nested root can be written.
            Directory.CreateDirectory(Path.GetDirectoryName(persistentPath));
            File.WriteAllBytes(persistentPath, readWWW.bytes);
        }       

        callback(IO.Protocols.FILE + persistentPath, null);
    }

    public static void UploadScreenshot(Action<string, string, string> callback,
                                      string appID = null,
                                      string contentID = null,
                                      string experienceID = null)
    {
        // The upload runs in the screenshot's completion callback, reading the file from the
        // persistent data path under the temporary name.
        instance.StartCoroutine(Core.TakeScreenShot(IO.FileNames.TEMP_SCREENSHOT_FILE_NAME, () =>
        {
            string localPath = Path.Combine(Application.persistentDataPath, IO.FileNames.TEMP_SCREENSHOT_FILE_NAME);
            UploadScreenshotAtPath(callback, localPath, appID, contentID, experienceID);
        }));
    }

    public static void UploadScreenshotAtPath(Action<string, string, string> callback, string localPath,
                                              string appID = null,
                                              string contentID = null,
                                              string experienceID = null)
    {
        // A missing file means the capture failed, so the callback gets ERROR as its third
        // argument.
        if (!File.Exists(localPath))
        {
            ErrorSystem.RaiseHardError(new IOException("IO Manager: Upload Screenshot: Failed to take screenshot."), ErrorKeys.INTERNAL_ERROR);
            callback(null, null, "ERROR");
            return;
        }

        // Form fields sent along with the PNG file; an id left at its default is null.
        NameValueCollection data = new NameValueCollection
        { 
            {IO.ServerRequests.UploadFields.Screenshots.APP_ID, appID},
            {IO.ServerRequests.UploadFields.Screenshots.CONTENT_ID, contentID},
            {IO.ServerRequests.UploadFields.Screenshots.EXPERIENCE_ID, experienceID},
        };
        
        // The callback receives shareUrl, imageUrl and error. An empty response gives ERROR, a
        // response without shareUrl passes the raw response as the error, and a missing imageUrl
        // only logs a warning.
        instance.downloadManager.UploadFile(instance.reqGen.GetScreenshotUploadURL(), localPath, 
            IO.ServerRequests.UploadFields.Screenshots.FILE, "image/png", data, (response) =>
        {
            if (string.IsNullOrEmpty(response))
            {
                Log.Error("Upload Screenshot At Path: Upload Failed!");
                callback(null, null, "ERROR");
                return;
            }

            DownloadManager.ScreenshotResponse screenshotResponse = instance.downloadManager.ProcessScreenshotResponse(response);
            if (screenshotResponse == null || string.IsNullOrEmpty(screenshotResponse.shareUrl))
            {
                Log.Error("Upload Screenshot At Path: Screenshot response is null or does not contain shareUrl.");
                callback(null, null, response);
                return;
            }

            if (screenshotResponse.imageUrl == null)
            {
                Log.Warning("Upload Screenshot At Path: Screenshot response does not contain imageUrl.");
            }

            callback(screenshotResponse.shareUrl, screenshotResponse.imageUrl, null);
        });
    }    

    public static void DownloadServerConfiguration(DownloadComplete downloadCompleteCallback)
    {
        instance.downloadManager.Download(instance.reqGen.GetConfigurationRequestURL(), downloadCompleteCallback);
    }

    public static void DownloadTarget(string targetID, AssetReturned<Target> callback)
    {
        // The POST path is taken only when an instance exists and Configure set
        // postTargetRequests.
        if (PostTargetRequests)
        {
            PostTarget(targetID, callback);
        }
        else
        {
            RequestTarget(targetID, callback);
        }
    }

    static void RequestTarget(string targetID, AssetReturned<Target> callback)
    {
        string targetURL = instance.reqGen.GetTargetRequestURL(targetID);
        Log.Debug(string.Format("DownloadTarget Getting JSON from: {0}", targetURL));
        // Once the JSON is in the cache, GetTarget parses it with removeFromCache set to true.
        instance.downloadManager.Download(targetURL, delegate(string url, string error)
        {
            if (string.IsNullOrEmpty(error))
            {
                GetTarget(url, callback, true);
            }
            else
            {
                callback(null, url, error);
            }
        }, CoreWebClient.HTTPMethod.GET, null);
    }

    static void PostTarget(string targetID, AssetReturned<Target> finishedCallback)
    {
        string targetURL = instance.reqGen.GetTargetPostURL(targetID);
        // Holds the form-encoded POST body, which is sent as ASCII bytes; pairs are joined with &,
        // so id 42 starts the body as type=vws_target&id=42&unity_version=...
        string requestHeader = string.Empty;
        AssetReturned<Target> callback = finishedCallback;

        requestHeader += @"type=vws_target";
        requestHeader += @"&id=" + targetID;
        requestHeader += @"&unity_version=" + Application.unityVersion;
        requestHeader += @"&system_language=" + Application.systemLanguage.ToString();

        Identity identity = ConfigurationManager.CurrentIdentity;
        // Identity fields are added only when a current identity exists.
        if (identity != null)
        {
            requestHeader += @"&mobile_app_id=" + identity.AppID;
            requestHeader += @"&platform=" + App.Main.Configuration.CoreIdentity.Platform;
            requestHeader += @"&" + AnalyticsKeys.Core.GALDARIX_APP_VERSION + @"=" + identity.AppVersion;
            requestHeader += @"&" + AnalyticsKeys.Core.DEVICE_TYPE + @"=" + App.Main.Configuration.CoreIdentity.DeviceType;
            requestHeader += @"&" + AnalyticsKeys.Core.DEVICE_OS_VERSION + @"=" + App.Main.Configuration.CoreIdentity.OSVersion;
        }

        // Coordinates are sent only after a location fix has been acquired; x is sent as lat and y
        // as lng.
        if (LocationProvider.Coordinates.acquired)
        {
            requestHeader += @"&lat=" + LocationProvider.Coordinates.coordinates.x;
            requestHeader += @"&lng=" + LocationProvider.Coordinates.coordinates.y;
        }

        Log.Debug(string.Format("DownloadTarget Posting JSON from: {0} data = {1}",targetURL, requestHeader ));

        instance.downloadManager.Download(targetURL, delegate(string requestedURL, string error)
        {
            if (string.IsNullOrEmpty(error))
            {
                GetTarget(requestedURL, callback, true);
            }
            else
            {
                callback(null, requestedURL, error);
            }
        }, CoreWebClient.HTTPMethod.POST, Encoding.ASCII.GetBytes(requestHeader));
    }

    //Any Page -----------------------------------------------------------------------

    public static void DownloadText(string url, AssetReturned<string> callback)
    {
        Log.Debug(string.Format("DownloadText '{0}'\ninstance is null: {1}",url, instance == null ? "yes" : "no" ));

        instance.downloadManager.Download(url, delegate(string requestedURL, string error)
        {
            Log.Debug(string.Format("DownloadText done downloaded some text? '{0}'", error));
            if (string.IsNullOrEmpty(error))
            {
                Log.Debug("error is null or empty");
                // On success the text is read back from the cache by its URL in a coroutine.
                instance.StartCoroutine(instance.downloadManager.GetText(requestedURL, callback));
            }
            else
            {
                callback(null, requestedURL, error);
            }
        });
    }

    public static void DownloadCard(int cardID, AssetReturned<CardBase> callback)
    {
        string cardURL = instance.reqGen.GetCardRequestURL(cardID);
        Log.Debug(string.Format("DownloadCard Getting JSON from: {0}", cardURL));

        instance.downloadManager.Download(
            cardURL, 
            delegate(string requestedURL, string error)
            {
                if (string.IsNullOrEmpty(error))
                {
                    // GetCard is an instance method, so it is reached through instance here.
                    instance.GetCard(requestedURL, callback);
                }
                else
                {
                    callback(null, requestedURL, error);
                }
            }
            );
    }

    public static void DownloadConfiguration(AssetReturned<Configuration> callback)
    {
        string configPath = instance.reqGen.GetConfigurationRequestURL();
        Log.Debug(string.Format("DownloadConfiguration Getting JSON from: {0}", configPath));
        instance.downloadManager.Download(configPath, (requestedURL, error) =>
        {
            if (string.IsNullOrEmpty(error))
            {
                GetConfiguration(requestedURL, callback);
            } 
            else
            {
                callback(null, requestedURL, error);
            }
        });
    }

    public static string GetServerConfigurationPath()
    {
        return instance.reqGen.GetConfigurationRequestURL();
    }

    public static string GetServerLocalizationPath()
    {
        return ConfigurationManager.CurrentIdentity.LocalizationURL;
    }

    public static void GetTarget(string path, AssetReturned<Target> callback, bool removeFromCache)
    {
        instance.StartCoroutine(instance.downloadManager.GetTarget(path, callback, removeFromCache));
    }

    public static void GetConfiguration(string path, AssetReturned<Configuration> callback)
    {
        instance.StartCoroutine(instance.downloadManager.GetConfiguration(path, callback));
    }

    void GetCard(string path, AssetReturned<CardBase> callback)
    {
        instance.StartCoroutine(instance.downloadManager.GetCard(path, callback));
    }

    public static void GetCardStream(AssetReturned<CardBase[]> callback, int maxCards)
    {
        string cardStreamURL = instance.reqGen.GetCardStreamURL();
        instance.downloadManager.Download(
            cardStreamURL,
            delegate(string requestedURL, string error)
            {
                if (string.IsNullOrEmpty(error))
                {
                    // maxCards is passed to the stream parser only after the download succeeds.
                    instance.StartCoroutine(instance.downloadManager.GetCardStream(requestedURL, maxCards, callback));
                }
                else
                {
                    callback(null, requestedURL, error);
                }
            }
            );
    }

    public static void GetIdentity(AssetReturned<Identity> callback)
    {
        instance.StartCoroutine(instance.downloadManager.GetIdentity(callback));
    }
    
    public static void GetServerConfiguration(AssetReturned<Configuration> callback)
    {
        // Parses the configuration URL directly, without the download step that
        // DownloadConfiguration performs first.
        instance.StartCoroutine(instance.downloadManager.GetConfiguration(instance.reqGen.GetConfigurationRequestURL(), callback));
    }

    public static void GetServerLocalization(AssetReturned<LocalizationConfig.Data> callback, string url)
    {
        KeyValuePair<string, AssetReturned<LocalizationConfig.Data>> args 
            = new KeyValuePair<string, AssetReturned<LocalizationConfig.Data>>(url, callback);
        // Downloads args.Key, then passes the whole pair to GetLocalization, which takes the URL
        // and the callback together.
        instance.downloadManager.Download(args.Key, delegate(string requestedURL, string error)
        {
            if (string.IsNullOrEmpty(error))
            {
                instance.StartCoroutine(instance.downloadManager.GetLocalization(args));
            }
            else
            {
                args.Value(null, requestedURL, error);
            }
        });
    }

    public static void GetLocalization(AssetReturned<LocalizationConfig.Data> callback, string url)
    {
        KeyValuePair<string, AssetReturned<LocalizationConfig.Data>> args
            = new KeyValuePair<string, AssetReturned<LocalizationConfig.Data>>(url, callback);
        // The same parse as GetServerLocalization, but without downloading first.
        instance.StartCoroutine(instance.downloadManager.GetLocalization(args));
    }

    public static Target ProcessTarget(string data)
    {
		Target target = instance.downloadManager.ProcessTarget(data);
        return target;
    }

    public static string ProcessAnalyticProperties(object data)
    {
        return instance.downloadManager.ProcessAnalyticProperties(data);
    }

    public static void WriteToKey(string key, object data)
    {
        // Storage is done by the download manager; this method only forwards the key and the
        // value.
        instance.downloadManager.WriteToKey(key, data);
    }

    public static T ReadFromKey<T>(string key)
    {
        return instance.downloadManager.ReadFromKey<T>(key);
    }
}
