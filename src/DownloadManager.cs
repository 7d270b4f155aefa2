/*
 * Fetches remote files into a local cache, then turns cached files into text, textures, audio,
 * asset bundles or deserialized objects, and also uploads files as multipart form posts. Callers
 * call Download first, one download runs per URL however many callers ask for it, and the finished
 * file is added to the cache before the queued callbacks run on the main thread through Loom. The
 * Get coroutines only read local files through SetUpWWW, so a URL must already be downloaded
 * before one of them is started. Asset bundles go through a background worker thread that
 * decompresses them, then back to the main thread to flag the cache entry and load the bundle.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using System.Collections.Specialized;
using System.Text.RegularExpressions;
using System.Net.Sockets;
using UI.Cards;
using UnityEngine;
using Utilities;

public class DownloadManager : IConnectivityResponder
{
    /// <summary>
    /// Name of the per-URL cache flag that is set to bool.TrueString once a bundle's decompressed
    /// file has been recorded in the cache; GetAssetBundle reads it to skip the worker thread.
    /// </summary>
    private const string DecompressedFlag = "DECOMPRESSED";

    private readonly ISerializationHandler serializationHandler;
    private readonly IFileCacheManager fileCacheManager;
    private readonly IFileDownloader fileDownloader;

    /// <summary>
    /// Maps each URL being downloaded to a multicast delegate of every caller waiting on it. Every
    /// read and write locks on this dictionary, because cache-check callbacks and download
    /// completions may run off the main thread.
    /// </summary>
    private readonly Dictionary<string, IOManager.DownloadComplete> downloadCallbacks;
    /// <summary>
    /// Last total progress reported by the downloader's progress event; exposed unchanged through
    /// DownloadPercent.
    /// </summary>
    private float downloadPercent;
    /// <summary>
    /// Only one upload is tracked: starting another one aborts the thread stored here, and the
    /// upload thread clears it when it finishes.
    /// </summary>
    private Thread uploadThread;

#region Asset Bundle
    /// <summary>
    /// One decompression request: the URL of the downloaded bundle, the path the decompressed file
    /// is written to, and the optional callback and coroutine starter used to return the loaded
    /// asset.
    /// </summary>
    private class AssetBundleJob
    {
        public readonly string WwwUrl;
        public readonly IOManager.AssetReturned<UnityEngine.Object> ReturnAssetCallback;
        public readonly Action<IEnumerator> StartCoroutineAction;

        public readonly string destPath;
        /// <summary>
        /// Stays -1 unless the worker thread decompresses the file itself and measures it; if the
        /// file at destPath already existed, -1 is what HandleCaching passes to the cache.
        /// </summary>
        public long destSize = -1;


        public AssetBundleJob(string wwwUrl, string destPath, IOManager.AssetReturned<UnityEngine.Object> returnAssetCallback, Action<IEnumerator> startCoroutineAction)
        {
            WwwUrl = wwwUrl;
            ReturnAssetCallback = returnAssetCallback;
            StartCoroutineAction = startCoroutineAction;

            this.destPath = destPath;
        }
    }

    /// <summary>
    /// FIFO queue shared by GetAssetBundle on the caller's thread and the worker thread; both lock
    /// on the list itself.
    /// </summary>
    private readonly List<AssetBundleJob> assetRequests = new List<AssetBundleJob>();
    /// <summary>
    /// Polled by the worker loop; cleared on application quit so the loop ends after its current
    /// iteration.
    /// </summary>
    private bool decompressionThreadAlive = true;
#endregion
#region Init

    /// <summary>
    /// Loads the cache index and hooks download progress before starting the worker thread, so
    /// constructing an instance also starts a background thread that runs until application quit.
    /// </summary>
    public DownloadManager(IFileCacheManager fileCacheManager, IFileDownloader fileDownloader, ISerializationHandler serializationHandler)
    {
        this.downloadCallbacks = new Dictionary<string, IOManager.DownloadComplete>();
        this.fileCacheManager = fileCacheManager;
        this.fileDownloader = fileDownloader;
        this.serializationHandler = serializationHandler;

        this.fileCacheManager.Load();
        this.fileDownloader.DownloadProgressChanged += HandleFileDownloadDownloadProgressChanged;

        StartDownloadManagerAssetBundles();
    }

    /// <summary>
    /// Only detaches the quit handler; it does not stop the worker thread.
    /// </summary>
    ~DownloadManager()
    {
        StopDownloadManagerAssetBundles();
    }

    /// <summary>
    /// Passes the settings straight through to the downloader and the cache manager; no values are
    /// checked here.
    /// </summary>
    public void Configure(int cacheMaxSize, int checkFinishedRefresh, int downloadTimeout)
    {
        fileDownloader.downloadTimeout = downloadTimeout;
        fileDownloader.checkFinishedRefresh = checkFinishedRefresh;

        fileCacheManager.cacheMaxSize = cacheMaxSize;
    }

#endregion
#region Connectivity Handling

    /// <summary>
    /// Any status other than Offline is ignored; going offline cancels every active download
    /// through the downloader.
    /// </summary>
    public void GotConnectionResponse(ConnectivityStatus connectivity)
    {
        if (connectivity == ConnectivityStatus.Offline)
        {
            this.CancelDownloads();
        }
    }

#endregion
#region Main API

    /// <summary>
    /// Updated from the downloader's progress event, so it reflects all downloads together rather
    /// than a single URL.
    /// </summary>
    public float DownloadPercent
    {
        get { return this.downloadPercent; }
    }

    /// <summary>
    /// Uses HTTPMethod.NONE and no post data.
    /// </summary>
    public void Download(string url, IOManager.DownloadComplete downloadRequestCompleteCallback)
    {
        this.Download(url, downloadRequestCompleteCallback, CoreWebClient.HTTPMethod.NONE);
    }

    public void Download(string url, IOManager.DownloadComplete downloadRequestCompleteCallback, CoreWebClient.HTTPMethod httpMethod)
    {
        this.Download(url, downloadRequestCompleteCallback, httpMethod, null);
    }

    /// <summary>
    /// A null or empty URL is logged and dropped, and the callback is never called for it.
    /// </summary>
    public void Download(string url, IOManager.DownloadComplete downloadRequestCompleteCallback, CoreWebClient.HTTPMethod httpMethod, byte[] postData)
    {
        if (string.IsNullOrEmpty(url))
        {
            Utilities.Log.Error("DownloadManager: Download: url cannot be null.");
            return;
        }

        bool inFlight;
        // If the URL is already in flight, the callback joins the waiting delegate. Removing it
        // before adding keeps the same delegate from being added twice, so a caller that asks
        // twice is called once.
        lock (this.downloadCallbacks)
        {
            inFlight = this.downloadCallbacks.ContainsKey(url);
            if (inFlight)
            {
                this.downloadCallbacks[url] -= downloadRequestCompleteCallback;
                this.downloadCallbacks[url] += downloadRequestCompleteCallback;
            }
        }
        if (!inFlight)
        {
            var localUrl = url;

            var localDownloadRequestCompleteCallback = downloadRequestCompleteCallback;
            var localHttpMethod = httpMethod;
            var localPostData = postData;
            // The cache check may finish later, so the arguments are copied into locals captured
            // by the lambda.
            this.fileCacheManager.CheckCache(localUrl, (inCache, localPath) =>
            {
                if (inCache)
                {
                    // A cached file completes at once with a null error; this call is made
                    // directly, not queued on the main thread.
                    localDownloadRequestCompleteCallback(localUrl, null);
                }
                else
                {
                    bool startDownload;
                    // Checked again because another request for the same URL may have registered
                    // while the cache was being checked. Only the first one to register creates
                    // the download; later ones just join the delegate.
                    lock (this.downloadCallbacks)
                    {
                        startDownload = !this.downloadCallbacks.ContainsKey(localUrl);
                        if (startDownload)
                        {
                            this.downloadCallbacks.Add(localUrl, localDownloadRequestCompleteCallback);
                        }
                        else
                        {
                            this.downloadCallbacks[localUrl] -= localDownloadRequestCompleteCallback;
                            this.downloadCallbacks[localUrl] += localDownloadRequestCompleteCallback;
                        }
                    }

                    if (startDownload)
                    {
                        this.fileDownloader.CreateDownload(localUrl, localPath, DownloadComplete, localHttpMethod, localPostData);
                    }
                }
            });
        }
    }

    /// <summary>
    /// Removes one caller's callback from a pending URL. When that leaves no callbacks, the
    /// delegate becomes null and the download itself is cancelled; a URL that is not pending is
    /// ignored.
    /// </summary>
    public void CancelCallback(string url, IOManager.DownloadComplete requestCompleteCallback)
    {
        bool cancel = false;
        lock (this.downloadCallbacks)
        {
            if (this.downloadCallbacks.ContainsKey(url))
            {
                this.downloadCallbacks[url] -= requestCompleteCallback;

                cancel = this.downloadCallbacks[url] == null;
            }
        }

        if (cancel)
        {
            this.CancelDownload(url);
        }
    }

    /// <summary>
    /// Cancels at the downloader no matter how many callbacks are still waiting for this URL.
    /// </summary>
    public void CancelDownload(string url)
    {
        this.fileDownloader.CancelDownload(url);
    }

    public void CancelDownloads()
    {
        this.Log("Download Manager: Cancelling All Downloads");
        this.fileDownloader.CancelDownloads();
    }

    /// <summary>
    /// Downloads are cancelled first so no download in progress adds a file back to the cache after
    /// it is cleared.
    /// </summary>
    public void ClearCache()
    {
        this.CancelDownloads();
        this.fileCacheManager.ClearCache();
    }

    public void AreFilesCached(string[] urls, IOManager.CacheCheck callback)
    {
        this.fileCacheManager.AreFilesCached(urls, callback);
    }

    private void HandleFileDownloadDownloadProgressChanged(float percentTotal)
    {
        this.downloadPercent = percentTotal;
    }

    /// <summary>
    /// Completion handler passed to the downloader. On success the data is added to the cache
    /// before the callbacks run, so callers can resolve the file through GetLocalPath. The
    /// dictionary entry is removed under the lock so a later Download for the same URL starts a
    /// fresh request, and all waiting callbacks then run on the main thread with the error string
    /// (null or empty on success).
    /// </summary>
    private void DownloadComplete(string url, CacheData data, string error)
    {
        if (string.IsNullOrEmpty(error))
        {
            this.Log("Download Manager: Processing finished file: " + url);

            this.fileCacheManager.AddFile(url, data);
        }
        else
        {
            this.Log("Download Manager: File Download Failed: " + url);
        }
        IOManager.DownloadComplete methodToCall = null;
        lock (this.downloadCallbacks)
        {
            if (this.downloadCallbacks.TryGetValue(url, out methodToCall))
            {
                this.downloadCallbacks.Remove(url);
            }
        }

        if (methodToCall != null)
        {
            string localURL = url;
            string localError = error;
            Loom.QueueOnMainThread(() => methodToCall(localURL, localError));
        }
    }

    /// <summary>
    /// Any upload already running is aborted before the new thread starts. The callback gets the
    /// server's response text, or null on any failure, and always runs on the main thread.
    /// </summary>
    public void UploadFile(string url, string file, string paramName, string contentType, NameValueCollection nvc, Action<string> callback)
    {
        CancelUploadFile();
        uploadThread = new Thread(() => HttpUploadFile(url, file, paramName, contentType, nvc, callback));
        uploadThread.Start();
    }

    /// <summary>
    /// Thread.Abort can throw, for example when the thread has already ended; the exception is only
    /// logged.
    /// </summary>
    public void CancelUploadFile()
    {
        if (uploadThread != null)
        {
            try
            {
                this.uploadThread.Abort();
            }
            catch (Exception e)
            {
                this.Log(string.Format("Upload thread existed! Aborting causes thrown exception {0} ", e.Message));
            }
        }
    }

    /// <summary>
    /// Writes a multipart/form-data body by hand in this order: a boundary line before each form
    /// field, another boundary, the file part header, the file bytes, and a closing boundary ending
    /// in "--".
    /// </summary>
    private void HttpUploadFile(string url, string file, string paramName, string contentType, NameValueCollection nvc, Action<string> callback)
    {
        Debug.Log(string.Format("Uploading {0} to {1}", file, url));
        // The boundary is derived from the current tick count in hex, so each upload gets its own
        // marker.
        var boundary = "---------------------------" + DateTime.Now.Ticks.ToString("x");
        var boundarybytes = Encoding.ASCII.GetBytes("\r\n--" + boundary + "\r\n");

        var wr = (HttpWebRequest)WebRequest.Create(url);
        wr.ContentType = "multipart/form-data; boundary=" + boundary;
        wr.Method = "POST";
        wr.KeepAlive = true;
        wr.Credentials = System.Net.CredentialCache.DefaultCredentials;

        Stream rs = null;
        try
        {
            // If the request stream cannot be opened, nothing is sent and the callback gets null.
            rs = wr.GetRequestStream();
        }
        catch (WebException e)
        {
            Loom.QueueOnMainThread(() =>
            {
                Utilities.Log.Error(e.ToString());
                callback(null);
            });

            return;
        }

        const string formdataTemplate = "Content-Disposition: form-data; name=\"{0}\"\r\n\r\n{1}";
        // Each name/value pair becomes its own part, preceded by a boundary line; field text is
        // UTF-8 encoded.
        foreach (string key in nvc.Keys)
        {
            rs.Write(boundarybytes, 0, boundarybytes.Length);
            string formitem = string.Format(formdataTemplate, key, nvc[key]);
            byte[] formitembytes = Encoding.UTF8.GetBytes(formitem);
            rs.Write(formitembytes, 0, formitembytes.Length);
        }
        rs.Write(boundarybytes, 0, boundarybytes.Length);

        // The file part carries the given field name, the file path as its filename, and the
        // content type supplied by the caller.
        const string headerTemplate = "Content-Disposition: form-data; name=\"{0}\"; filename=\"{1}\"\r\nContent-Type: {2}\r\n\r\n";
        string header = string.Format(headerTemplate, paramName, file, contentType);
        byte[] headerbytes = Encoding.UTF8.GetBytes(header);
        rs.Write(headerbytes, 0, headerbytes.Length);

        FileStream fileStream = null;
        try
        {
            fileStream = new FileStream(file, FileMode.Open, FileAccess.Read);
            byte[] buffer = new byte[4096];
            int bytesRead = 0;
            // Copies the file in 4096-byte chunks until Read returns 0.
            while ((bytesRead = fileStream.Read(buffer, 0, buffer.Length)) != 0)
            {
                rs.Write(buffer, 0, bytesRead);
            }

            byte[] trailer = Encoding.ASCII.GetBytes("\r\n--" + boundary + "--\r\n");
            rs.Write(trailer, 0, trailer.Length);
            rs.Close();
        }
        catch (Exception e)
        {
            // A file or write error aborts the request so nothing incomplete is sent as a finished
            // request, and the callback gets null.
            wr.Abort();
            Loom.QueueOnMainThread(() =>
            {
                Utilities.Log.Error(e.ToString());
                callback(null);
            });

            return;
        }
        finally
        {
            if (fileStream != null)
            {
                fileStream.Close();
            }
        }

        WebResponse wresp = null;
        try
        {
            // The response body is read in full as text and handed to the callback on the main
            // thread.
            wresp = wr.GetResponse();
            Stream stream2 = wresp.GetResponseStream();
            StreamReader reader = new StreamReader(stream2);
            string responseString = reader.ReadToEnd();
            Debug.Log(string.Format("File uploaded, server response is: {0}", responseString));
            Loom.QueueOnMainThread(() => callback(responseString));
        }
        catch (Exception e)
        {
            if (wresp != null)
            {
                wresp.Close();
                wresp = null;
            }

            Loom.QueueOnMainThread(() =>
            {
                Utilities.Log.Error(e.ToString());
                callback(null);
            });
        }
        finally
        {
            // Clears the tracked thread on every exit path from this point, so a later
            // CancelUploadFile does not abort a finished thread.
            wr = null;
            this.uploadThread = null;
        }
    }

	/// <summary>
	/// Only http and https URLs are looked up in the cache, which may return null for a file that
	/// is not cached. Anything else is taken as a local path already and returned unchanged; null
	/// or empty input gives null.
	/// </summary>
	public string GetLocalPath(string url)
    {
        if (string.IsNullOrEmpty(url))
        {
            return null;
        }

        if (url.StartsWith(GlobalDataKeys.IO.Protocols.HTTP) || url.StartsWith(GlobalDataKeys.IO.Protocols.HTTPS))
        {
            return this.fileCacheManager.GetLocalPath(url);
        }
        
        return url;
    }

    public IEnumerator GetText(string url, IOManager.AssetReturned<string> callback)
    {
        using (WWW www = SetUpWWW(url)) 
        {
            yield return www;
            callback(www.text, url, www.error);
        }
    }

    public IEnumerator GetBytes(string url, IOManager.AssetReturned<byte[]> callback)
    {
        using (WWW www = SetUpWWW(url))
        {
            yield return www;
            callback(www.bytes, url, www.error);
        }
    }

    /// <summary>
    /// Textures larger than maxTextureDimension on either side are scaled to keep the aspect ratio
    /// with the longer side at the limit. For example, 4096x2048 with a limit of 1024 becomes 1024
    /// by round(1024*2048/4096) = 512.
    /// </summary>
    public IEnumerator GetTexture(string url, IOManager.AssetReturned<Texture2D> callback, int maxTextureDimension)
    {
        using (WWW www = SetUpWWW(url)) 
        {
            yield return www;
            Texture2D response = www.texture;

            if (response.width > maxTextureDimension || response.height > maxTextureDimension)
            {
                Utilities.Log.Warning(string.Format("DownloadManager::GetTexture resizing large texture ({0}, {1})px from '{2}'... ", response.width, response.height, url));
                // A square texture falls into the else branch, where the height is set to the
                // limit and the width is computed from it, giving the same size on both sides.
                if (response.width > response.height)
                {
                    TextureScale.Bilinear(response, maxTextureDimension, Mathf.RoundToInt((float)maxTextureDimension * response.height / response.width));
                }
                else
                {
                    TextureScale.Bilinear(response, Mathf.RoundToInt((float)maxTextureDimension * response.width / response.height), maxTextureDimension);
                }
                Utilities.Log.Warning(string.Format("...to ({0}, {1})px", response.width, response.height));
            }

            callback(response, url, www.error);
        }
    }

    public IEnumerator GetAudioClip(string url, IOManager.AssetReturned<AudioClip> callback)
    {
        using (WWW www = SetUpWWW(url))
        {
            yield return www;
            AudioClip response = www.audioClip;
            callback(response, url, www.error);
        }
    }

    /// <summary>
    /// patterns and requests are parallel arrays matched by index, so requests needs at least as
    /// many entries as patterns. Every pattern that matches SystemInfo.deviceModel starts its own
    /// chain of downloads; two matches give two chains running side by side.
    /// </summary>
    public void EvaluateInitialCacheRequests(string[] patterns, string[][] requests)
    {
        Utilities.Log.Debug("DownloadManager::EvaluateInitialCacheRequests()");
        Utilities.Log.Verbose(string.Format("temporaryCachePath = '{0}'", Application.temporaryCachePath));

        var currentPattern = 0;

        foreach (var pattern in patterns)
        {
            Utilities.Log.Debug(string.Format("evaluating '{0}'", pattern));

            var regex = new System.Text.RegularExpressions.Regex(pattern);

            if (regex.IsMatch(SystemInfo.deviceModel))
            {
                this.LoadRequests(new Queue<string>(requests[currentPattern]));
            }

            currentPattern++;
        }
    }

    /// <summary>
    /// Downloads the queue one URL at a time. Each completion queues the bundle for decompression
    /// only on success and then recurses on the same queue, so the next download starts only after
    /// the previous one completed. An empty queue ends the chain.
    /// </summary>
    private void LoadRequests(Queue<string> requests)
    {
        var request = requests.Count > 0 ? requests.Dequeue() : null;

        if (request != null)
        {
            ProfileReport.Report(ProfileReport.ProfileType.PreDownload, ProfileReport.ProfileFlag.Begin, request);
            Download(request, (urlRequested, error) =>
            {
                ProfileReport.Report(ProfileReport.ProfileType.PreDownload, ProfileReport.ProfileFlag.End, request);

                if (string.IsNullOrEmpty(error))
                {
                    // No callback and no coroutine starter are passed, so this only decompresses
                    // the file and records it in the cache; getNext false puts it at the back of
                    // the queue.
                    this.GetAssetBundle(request, null, null, false);
                }

                this.LoadRequests(requests);
            });
        }
    }

    /// <summary>
    /// Throws FileNotFoundException when the URL has no local path, for example an http URL that is
    /// not in the cache. The file protocol prefix is added only when the path does not already
    /// contain it.
    /// </summary>
    public WWW SetUpWWW(string url)
	{
        var filePath = this.GetLocalPath(url);

        if (string.IsNullOrEmpty(filePath))
        {
            throw new FileNotFoundException(string.Format("SetUpWWW expects file to be downloaded (GetLocalPath('{0}' is null)", url));
        }

        if (!filePath.Contains(GlobalDataKeys.IO.Protocols.FILE))
        {
            filePath = GlobalDataKeys.IO.Protocols.FILE + filePath;
        }

        var www = new WWW(filePath);
		return www;
	}

    /// <summary>
    /// When the cache flag says the bundle was already decompressed, the worker thread is skipped
    /// and the bundle is loaded on the main thread from its current local path, which HandleCaching
    /// pointed at the decompressed file. Otherwise a job is queued for the worker thread, and
    /// getNext puts it at the front.
    /// </summary>
    public void GetAssetBundle(string wwwUrl, IOManager.AssetReturned<UnityEngine.Object> callback, Action<IEnumerator> startCoroutine, bool getNext)
    {
        string decompressedFlag = fileCacheManager.GetCacheFlag(wwwUrl, DownloadManager.DecompressedFlag);
        // Compared case-insensitively with "True", so a missing or other flag value takes the
        // decompression path.
        if (string.Compare(decompressedFlag, bool.TrueString, StringComparison.OrdinalIgnoreCase) == 0)
        {
            var request = new AssetBundleJob(wwwUrl, this.GetLocalPath(wwwUrl), callback, startCoroutine);
            Loom.QueueOnMainThread(() =>
                {
                    if (startCoroutine != null)
                    {
                        startCoroutine(CreateTemporaryBundle(request));
                    }
                });
        }
        else
        {
            Utilities.Log.Debug(String.Format("GetAssetBundle '{0}'", wwwUrl));
            // The decompressed file goes to a separate path from the cache; the downloaded file is
            // still found through GetLocalPath by the worker thread.
            var request = new AssetBundleJob(wwwUrl, fileCacheManager.GetSafeLocalFileLocation(wwwUrl), callback, startCoroutine);

            lock (this.assetRequests)
            {
                if (getNext)
                {
                    this.assetRequests.Insert(0, request);
                }
                else
                {
                    this.assetRequests.Add(request);
                }
            }
        }
    }

    /// <summary>
    /// Registers the quit handler that ends the worker loop, then starts the worker thread at the
    /// highest thread priority.
    /// </summary>
    private void StartDownloadManagerAssetBundles()
    {
        ApplicationManager.DoOnApplicationQuit += KillDecompressionThread;

        // Start warmup thread -- kicks off decompression & conversion to temporary asset bundles
        Thread thread = new Thread(AssetBundleThread);
        thread.Priority = System.Threading.ThreadPriority.Highest;
        thread.Start();
    }

    private void StopDownloadManagerAssetBundles()
    {
        ApplicationManager.DoOnApplicationQuit -= KillDecompressionThread;
    }

    private void KillDecompressionThread()
    {
        this.decompressionThreadAlive = false;
    }

    /// <summary>
    /// Takes the oldest job, or a job inserted at the front by getNext; returns null when the queue
    /// is empty.
    /// </summary>
    private AssetBundleJob GetJob()
    {
        AssetBundleJob request = null;
        lock (this.assetRequests)
        {
            if (this.assetRequests.Count > 0)
            {
                request = this.assetRequests[0];
                this.assetRequests.RemoveAt(0);
            }
        }

        return request;
    }

    /// <summary>
    /// Worker loop that runs off the main thread. Every callback and cache update it causes is
    /// queued to the main thread through Loom. When the queue is empty it sleeps 10 ms and polls
    /// again.
    /// </summary>
    private void AssetBundleThread()
    {
        while (this.decompressionThreadAlive)
        {
            AssetBundleJob request = this.GetJob();
            if (request != null)
            {
                // The downloaded file must already be cached; if it is not, the job fails with an
                // error passed to its callback and no decompression is attempted.
                var localPath = this.GetLocalPath(request.WwwUrl);

                ProfileReport.Report(ProfileReport.ProfileType.Decompress, ProfileReport.ProfileFlag.Begin, request.WwwUrl);
                if (string.IsNullOrEmpty(localPath))
                {
                    string localURL = request.WwwUrl;
                    if (request.ReturnAssetCallback != null)
                    {
                        Loom.QueueOnMainThread(() => request.ReturnAssetCallback(null, localURL, string.Format("GetAssetBundle expects file to be downloaded (GetLocalPath('{0}' is null)", request.WwwUrl)));
                    }
                    continue;
                }

                string error = null;
                // if the decompressed file already exists, use that, otherwise create it
                if (!File.Exists(request.destPath))
                {
                    // A failed decompression (a code other than 0) may leave a partial output
                    // file: it is removed, so the check below reports the failure and a later
                    // request does not take it for the decompressed file. The error string passed
                    // in is never written back here.
                    if (DecompressFile(localPath, request.destPath, error) != 0 && File.Exists(request.destPath))
                    {
                        File.Delete(request.destPath);
                    }

                    // Checking existence after the step above covers both a missing output file
                    // and one deleted after a failed decompression; the measured length becomes
                    // the size recorded in the cache.
                    FileInfo info = new FileInfo(request.destPath);
                    if (!info.Exists)
                    {
                        error = "Failed to access decompressed file to get the new file size.";
                    }
                    else
                    {
                        request.destSize = info.Length;
                    }
                }
                ProfileReport.Report(ProfileReport.ProfileType.Decompress, ProfileReport.ProfileFlag.End, request.WwwUrl);

                // An error only ever comes from the existence check above, so a job whose file
                // already existed at destPath always goes on to HandleCaching.
                if (!string.IsNullOrEmpty(error))
                {
                    string localURL = request.WwwUrl;
                    if (request.ReturnAssetCallback != null)
                    {
                        Loom.QueueOnMainThread(() => request.ReturnAssetCallback(null, localURL, error));
                    }
                    continue;
                }

                // mark as decompressed and handle continue to making a temporary unity asset bundle
                Loom.QueueOnMainThread(() => HandleCaching(request));
            }
            else
            {
                Thread.Sleep(10);
            }
        }
    }

    /// <summary>
    /// Returns the decompressor's result code unchanged, with 0 treated as success by the worker
    /// loop. The decompressor comes from PluginFactory, and the log records whether it is the C#
    /// implementation.
    /// </summary>
    private int DecompressFile(string inPath, string outPath, string error)
    {
        IDecompressor decompressor = PluginFactory.AssetBundleDecompressor;

        bool c = decompressor is AssetBundleDecompressor_CSharp;
        Utilities.Log.Debug("DownloadManagerAssetBundle::DecompressFile -- InPath: " + inPath + ", OutPath: " + outPath + ", UsingCSharpImpl: " + c);
        int result = decompressor.Decompress(inPath, outPath, error);
        Utilities.Log.Debug("DownloadManagerAssetBundle::DecompressFile -- Result: " + result);
        return result;
    }

    /// <summary>
    /// Runs on the main thread. It sets the decompressed flag and points the cache entry at the
    /// decompressed file and its size, which is what lets a later GetAssetBundle take the direct
    /// path. With a coroutine starter the bundle is loaded; with only a callback, the callback gets
    /// a null asset and null error once decompression is done.
    /// </summary>
    private void HandleCaching(AssetBundleJob request)
    {
        fileCacheManager.SetCacheFlag(request.WwwUrl, DownloadManager.DecompressedFlag, bool.TrueString);
        fileCacheManager.UpdateCacheLocalPathAndSize(request.WwwUrl, request.destPath, request.destSize);

        if (request.StartCoroutineAction != null)
        {
            request.StartCoroutineAction(CreateTemporaryBundle(request));
        }
        else if (request.ReturnAssetCallback != null)
        {
            request.ReturnAssetCallback(null, request.WwwUrl, null);
        }
    }

    /// <summary>
    /// Opens the bundle from the decompressed file and loads the asset named "mainAsset", falling
    /// back to the bundle's main asset. Unload(false) then releases the bundle but keeps the loaded
    /// asset the callback received. A bundle that fails to open gives a null asset with a null
    /// error, and an empty destPath calls nothing.
    /// </summary>
    private IEnumerator CreateTemporaryBundle(AssetBundleJob request)
    {
        if (!string.IsNullOrEmpty(request.destPath))
        {
            AssetBundle bundle = AssetBundle.CreateFromFile(request.destPath);
            if (bundle != null)
            {
                ProfileReport.Report(ProfileReport.ProfileType.ExtractAssetFromBundle, ProfileReport.ProfileFlag.Begin, request.WwwUrl);
                AssetBundleRequest loadRequest = bundle.LoadAsync(@"mainAsset", typeof(UnityEngine.Object));
                yield return loadRequest;
                var asset = loadRequest.asset;
                if (asset == null)
                {
                    asset = bundle.mainAsset;
                }
                ProfileReport.Report(ProfileReport.ProfileType.ExtractAssetFromBundle, ProfileReport.ProfileFlag.End, request.WwwUrl);
                if (request.ReturnAssetCallback != null)
                {
                    request.ReturnAssetCallback(asset, request.WwwUrl, null);
                }

                bundle.Unload(false);
            }
            else
            {
                if (request.ReturnAssetCallback != null)
                {
                    request.ReturnAssetCallback(null, request.WwwUrl, null);
                }
            }
        }
    }
#endregion
#region Error Helpers

    /// <summary>
    /// Passes the exception to ErrorSystem as a soft error.
    /// </summary>
    private void RaiseSoftError(Exception e)
    {
        ErrorSystem.RaiseSoftError(e);
    }

#endregion
#region Logging

    /// <summary>
    /// All of this class's own log messages go out at Debug level.
    /// </summary>
    private void Log(string log)
    {
        Utilities.Log.Debug(log);
    }

#endregion
#region Cards and Identity and Config Methods

    /// <summary>
    /// The file text is parsed with ProcessCard, so a parse failure gives the callback null, with a
    /// hard error already raised.
    /// </summary>
    public IEnumerator GetCard(string url, IOManager.AssetReturned<CardBase> callback)
    {
        using (WWW www = SetUpWWW(url)) 
        {
            yield return www;
            var card = this.ProcessCard(www.text);
            callback(card, url, www.error);
        }
    }

    /// <summary>
    /// maxCards limits how many cards are returned; see ProcessCardStream.
    /// </summary>
    public IEnumerator GetCardStream(string url, int maxCards, IOManager.AssetReturned<CardBase[]> callback)
    {
        using (WWW www = SetUpWWW(url)) 
        {
            yield return www;
            var cards = this.ProcessCardStream(www.text, maxCards);
            callback(cards, url, www.error);
        }
    }

    /// <summary>
    /// The cached file is removed only after the callback has run, and it is removed even when the
    /// read or parse failed.
    /// </summary>
    public IEnumerator GetTarget(string url, IOManager.AssetReturned<Target> callback, bool removeFromCache)
    {
        using (WWW www = SetUpWWW(url))
        {
            yield return www;
            var target = this.ProcessTarget(www.text);
            callback(target, url, www.error);

            if (removeFromCache)
            {
                fileCacheManager.RemoveFile(url);
            }
        }
    }

    /// <summary>
    /// ProcessConfiguration returns null for null text without raising an error.
    /// </summary>
    public IEnumerator GetConfiguration(string url, IOManager.AssetReturned<Configuration> callback)
    {
        using (WWW www = SetUpWWW(url))
        {
            yield return www;
            var config = this.ProcessConfiguration(www.text);
            callback(config, url, www.error);
        }
    }

    /// <summary>
    /// The identity file is read from the streaming assets folder. Its path is not http or https,
    /// so GetLocalPath returns it unchanged and SetUpWWW only adds the file prefix when the path
    /// lacks it.
    /// </summary>
    public IEnumerator GetIdentity(IOManager.AssetReturned<Identity> callback)
    {
        string url = Path.Combine( Utilities.DeviceData.StreamingAssetsPath, GlobalDataKeys.IO.FileNames.IDENTITY_JSON_FILE_NAME );
        Utilities.Log.Debug("Getting identity.json from '" + url + "'");
        using (WWW www = SetUpWWW( url ))
        {
            yield return www;
            Utilities.Log.Verbose("GetIdentity got 'something' :) ");
            Utilities.Log.Verbose(www.text);
            var identity = this.ProcessIdentity(www.text);
            callback(identity, url, www.error);
        }
    }

    /// <summary>
    /// Any deserialization failure raises a hard internal error and returns null; the other Process
    /// methods below follow the same pattern.
    /// </summary>
    private Identity ProcessIdentity(string data)
    {
        Identity identity = null;
        try
        {
            identity = serializationHandler.Deserialize<Identity>(data);
        }
        catch (Exception e)
        {
            ErrorSystem.RaiseHardError(e, GlobalDataKeys.ErrorKeys.INTERNAL_ERROR);
        }

        return identity;
    }

    /// <summary>
    /// The pair's key is the URL and its value is the callback; a null or empty key falls back to
    /// the localization file in the streaming assets folder.
    /// </summary>
    public IEnumerator GetLocalization(KeyValuePair<string, IOManager.AssetReturned<LocalizationConfig.Data>> args)
    {
        string url = !string.IsNullOrEmpty(args.Key) ? args.Key : Path.Combine( (Utilities.DeviceData.StreamingAssetsPath ), GlobalDataKeys.IO.FileNames.JSON_LOCAL_TEXT_FILE_NAME);
        IOManager.AssetReturned<LocalizationConfig.Data> callback = args.Value;
        using (WWW www = SetUpWWW(url))
        {
            yield return www;
            var localization = this.ProcessLocalization(www.text);
            callback(localization, url, www.error);
        }
    }

    private LocalizationConfig.Data ProcessLocalization(string data)
    {
        LocalizationConfig.Data localization = null;
        try
        {
            localization = serializationHandler.Deserialize<LocalizationConfig.Data>(data);
        }
        catch (Exception e)
        {
            ErrorSystem.RaiseHardError(e, GlobalDataKeys.ErrorKeys.INTERNAL_ERROR);
        }

        return localization;
    }

    public Target ProcessTarget(string data)
    {
        Target target = null;
        try
        {
            target = serializationHandler.Deserialize<Target>(data);
        }
        catch (Exception e)
        {
            ErrorSystem.RaiseHardError(e, GlobalDataKeys.ErrorKeys.INTERNAL_ERROR);
        }

        return target;
    }

    /// <summary>
    /// Null data skips deserialization and returns null without raising an error.
    /// </summary>
    public Configuration ProcessConfiguration(string data)
    {
        Configuration config = null;
        try
        {
            if (data != null)
            {
                config = serializationHandler.Deserialize<Configuration>(data);
            }
        }
        catch (Exception e)
        {
            config = null;
            ErrorSystem.RaiseHardError(e, GlobalDataKeys.ErrorKeys.INTERNAL_ERROR);
        }

        return config;
    }

    /// <summary>
    /// Text is deserialized into a CardDataBinding and then turned into a card with GetCard(null).
    /// A failure in either step raises a hard error and returns null.
    /// </summary>
    public CardBase ProcessCard(string data)
    {
        CardBase card = null;
        try
        {
            CardDataBinding dataBinding = serializationHandler.Deserialize<CardDataBinding>(data);
            card = dataBinding.GetCard(null);
        }
        catch (Exception e)
        {
            ErrorSystem.RaiseHardError(e, GlobalDataKeys.ErrorKeys.INTERNAL_ERROR);
        }

        return card;
    }

    /// <summary>
    /// With maxCards above 0, only the first maxCards bindings are kept, and because Select is lazy
    /// GetCard runs only for those; for example 10 entries with maxCards 3 give 3 cards. Zero or a
    /// negative value keeps all of them. A null array makes Select throw, which raises a hard error
    /// and returns null.
    /// </summary>
    public CardBase[] ProcessCardStream( string data, int maxCards )
    {
        CardBase[] result = null;
        try
        {
            CardDataBinding[] rawResult = serializationHandler.Deserialize<CardDataBinding[]>( data );
            if (maxCards > 0)
            {
                result = rawResult.Select(card => card.GetCard(null)).Take(maxCards).ToArray();
            }
            else
            {
                result = rawResult.Select(card => card.GetCard(null)).ToArray();    
            }
        }
        catch ( Exception e )
        {
            ErrorSystem.RaiseHardError(e, GlobalDataKeys.ErrorKeys.INTERNAL_ERROR);
        }

        return result;
    }

    /// <summary>
    /// Serializes with the flag set to true, unlike WriteToKey which passes false; on failure it
    /// raises a hard error and returns null.
    /// </summary>
    public string ProcessAnalyticProperties(object data)
    {
        string result = null;
        try
        {
            result = serializationHandler.Serialize( data, true );
        }
        catch (Exception e)
        {
            ErrorSystem.RaiseHardError(e, GlobalDataKeys.ErrorKeys.INTERNAL_ERROR);
        }

        return result;
    }

    /// <summary>
    /// Returns the deserialized response, or null when deserialization failed or produced nothing.
    /// </summary>
    public ScreenshotResponse ProcessScreenshotResponse(string response)
    {
        ScreenshotResponse screenshotResponse = null;

        try
        {
            screenshotResponse = serializationHandler.Deserialize<ScreenshotResponse>(response);
        }
        catch (Exception e)
        {
            ErrorSystem.RaiseHardError(e, GlobalDataKeys.ErrorKeys.INTERNAL_ERROR);
        }

        if (screenshotResponse != null)
        {
            return screenshotResponse;
        }

        return null;
    }

    /// <summary>
    /// Stores the serialized object in PlayerPrefs under key. An empty key or null data raises a
    /// soft error. A failed or empty serialization writes nothing, so any value already stored
    /// under the key is left in place.
    /// </summary>
    public void WriteToKey( string key, object data)
    {
        if(!string.IsNullOrEmpty(key))
        {
            if(data != null)
            {
                string json = string.Empty;
                try
                {
                    json = serializationHandler.Serialize(data, false);
                }
                catch (Exception e)
                {
                    ErrorSystem.RaiseHardError(e, GlobalDataKeys.ErrorKeys.INTERNAL_ERROR);
                }

                if(!string.IsNullOrEmpty(json))
                {
                    PlayerPrefs.SetString(key, json);
                }
            }
            else
            {
                ErrorSystem.RaiseSoftError(new System.Exception("Download Manager: Write to Key: Data Null: " + key));
            }
        }
        else
        {
            ErrorSystem.RaiseSoftError(new System.Exception("Download Manager: Write to Key: Key Null or Empty: " + (data != null ? data.GetType().FullName : "null")));
        }
    }

    /// <summary>
    /// PlayerPrefs.GetString returns an empty string for a missing key, and that string is still
    /// passed to the deserializer. Deserialization errors raise a hard error; in that case, or for
    /// an empty key, default(T) is returned.
    /// </summary>
    public T ReadFromKey<T>(string key)
    {
        if(!string.IsNullOrEmpty(key))
        {
            var json = PlayerPrefs.GetString(key);

            try
            {
                return serializationHandler.Deserialize<T>(json);
            }
            catch(Exception e)
            {
                ErrorSystem.RaiseHardError(e, GlobalDataKeys.ErrorKeys.INTERNAL_ERROR);
            }
        }
        else
        {
            ErrorSystem.RaiseSoftError(new System.Exception("Download Manager: Read from Key: Key Null or Empty: " + typeof(T).FullName));
        }

        return default(T);
    }

#endregion

    /// <summary>
    /// Plain data holder filled by the deserializer in ProcessScreenshotResponse; fields not
    /// present in the response stay null.
    /// </summary>
    public class ScreenshotResponse
    {
        public string id = null;
        public string shareUrl = null;
        public string imageUrl = null;
    }
}
