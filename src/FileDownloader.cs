/*
 * Runs file downloads keyed by URL, each started from its own thread through a web client, and
 * reports combined progress across all of them. A FileDownload begins in its constructor and
 * pushes byte counts to GetTotalDownloadedPercent through Loom's main-thread queue. On completion
 * it builds a CacheData record and invokes HandleFinishedDownloads once. HandleFinishedDownloads
 * finalizes finished downloads, which delivers each user callback on the main thread, and resets
 * the whole set when every tracked download has finished. The downloads dictionary, Count and the
 * running totals are shared and guarded by modifyingDownloadsLock.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;

using UnityEngine;

using PrilaVexCore.Utilities;

public class FileDownloader : IFileDownloader
{    
    /// <summary>
    /// Raised with totalDownloaded divided by downloadsTotalSize whenever a progress update arrives
    /// and the known total is above zero.
    /// </summary>
    public event Action<float> DownloadProgressChanged;
    
    public int checkFinishedRefresh
    {
        get;
        set;
    }

    /// <summary>
    /// Handed to each new FileDownload, which passes it to its web client as a timeout in
    /// milliseconds.
    /// </summary>
    public int downloadTimeout
    {
        get;
        set;
    }
    
    /// <summary>
    /// Mirrors downloads.Count and is updated under modifyingDownloadsLock whenever the dictionary
    /// changes.
    /// </summary>
    public int Count
    {
        get;
        private set;
    }
    
    /// <summary>
    /// A single transfer to a destination file. Its finished state is derived: an error string or a
    /// built CacheData marks it finished, and a cancel is an error equal to the CANCELED key.
    /// </summary>
    private class FileDownload
    {
        /// <summary>
        /// Carries both the current and the previous received and total byte counts, so the
        /// aggregator can apply only the difference.
        /// </summary>
        public delegate void DownloadUpdated(string url,long bytesReceived, long bytesTotal, long lastBytesRecieved, long lastBytesTotal);
        
        public bool IsCancelled
        {
            get
            {
                return GlobalDataKeys.IO.CANCELED.Equals(error);
            }
        }
        
        public bool IsFinished
        {
            get
            {
                return !string.IsNullOrEmpty(error) || cacheData != null;
            }
        }
        
        public long DownloadedAmount 
        { 
            get
            {
                return downloadedAmount;
            }
        }
        
        public long TotalAmount
        { 
            get
            {
                return totalAmount;
            }
        }
        
        private readonly string url;
        private readonly string dest;
        
        private readonly DownloadCompleted requestComplete;
        private readonly DownloadUpdated requestUpdated;
        
        // No Updating outside constructor.
        private Action completedNotifier;
        
        /// <summary>
        /// Grows only; both counters are overwritten just when a larger value arrives, from the
        /// progress event or the header lookup.
        /// </summary>
        private long downloadedAmount;
        
        private long totalAmount;
        
        /// <summary>
        /// Guards FinalizeDownload so the user callback is queued at most once.
        /// </summary>
        private bool sent;
        
        private string error;
        
        private CacheData cacheData;
        
        private Thread downloadThread;
        
        private CoreWebClient client;
        
        private readonly object completeNotifierLock = new object();

        /// <summary>
        /// The thread starts right away, so the transfer begins before CreateDownload has added
        /// this object to the dictionary.
        /// </summary>
        public FileDownload(string urlFrom, string destTo, DownloadCompleted complete, DownloadUpdated updated, Action completedAction, int downloadTimeout, CoreWebClient.HTTPMethod httpMethod, byte[] postData)
        {
            Log("File Download: Instantiating: " + urlFrom + " downloadTimeout: " + downloadTimeout);
            requestComplete = complete;
            requestUpdated = updated;
            completedNotifier = completedAction;
            url = urlFrom;
            dest = destTo;
            downloadThread = new Thread(() => Download(downloadTimeout, httpMethod, postData));
            downloadThread.Name = "Downlaod Thread - URL: " + urlFrom;
            downloadThread.Start();
        }

        /// <summary>
        /// Called by HandleFinishedDownloads. It joins the starter thread, snapshots url, cacheData
        /// and error, and queues requestComplete on the main thread; exceptions from the callback
        /// are caught and logged.
        /// </summary>
        public void FinalizeDownload()
        {
            // To run exactly once.
            if(!sent)
            {
                sent = true;
                ClearFileDownload();
                
                if(requestComplete == null)
                {
                    Utilities.Log.Warning("FileDownload: FinalizeDownload: requestComplete in null.");
                    return;
                }
                
                // To make sure it's not the next download's info if it ends in the coming line.
                
                string localUrl = this.url;
                CacheData localCacheData = this.cacheData;
                string localError = this.error;
                
                // Ensure the complete flag is called on the main thread.
                Loom.QueueOnMainThread(()=>
                                            {
                                                try
                                                {
                                                    if(requestComplete != null)
                                                    {
                                                        requestComplete(localUrl, localCacheData, localError);
                                                    }
                                                    else
                                                    {
                                                        Utilities.Log.Warning("FileDownload: FinalizeDownload: Lost the action to do once we got to the main thread.");
                                                    }
                                                }
                                                catch(Exception e)
                                                {
                                                    Utilities.Log.Error(string.Format("FileDownload: FinalizeDownload: URL of \"{0}\" caught exception of \"{1}\".", localUrl, e.ToString()));
                                                }
                                            });
            }
        }
        
        /// <summary>
        /// Acts only while completedNotifier is still set, so a download whose completion was
        /// already handled isn't marked cancelled. Setting error to CANCELED also makes IsFinished
        /// true. If the client hasn't been created yet, the resulting exception is caught and
        /// logged. The partial file is deleted.
        /// </summary>
        public void CancelDownload()
        {
            Utilities.Log.DeadLock("FileDownload::CancelDownload before lock");
            lock(completeNotifierLock)
            {
                if(completedNotifier != null)
                {
                    completedNotifier = null;
                    error = GlobalDataKeys.IO.CANCELED;
                    Log(string.Format("File Download: Cancelling {0}", url));
                    try
                    {
                        client.CancelAsync();
                    }
                    catch(Exception e)
                    {
                        Log(string.Format("FileDownload: CancelDownload: Caught exception when calling CancelAsync on the web client \"{0}\"", e.ToString()));
                    }
                
                    // Cleanup.
                    if(File.Exists(dest))
                    {
                        File.Delete(dest);
                    }
                }
            }
            Utilities.Log.DeadLock("FileDownload::CancelDownload after lock");
        }
        
        /// <summary>
        /// Runs on downloadThread. Requests other than POST also fetch headers in parallel to learn
        /// Content-Length early; the thread ends once the asynchronous download to dest has been
        /// issued.
        /// </summary>
        private void Download(int downloadTimeoutMilliseconds, CoreWebClient.HTTPMethod httpMethod, byte[] postData)
        {
            Uri uriSource = new Uri(url);
            
            if(httpMethod != CoreWebClient.HTTPMethod.POST)
            {
                Utilities.Network.AsyncGetHeaders(url, delegate(CaseInsensitiveOrdinalDictionary<string> headers) 
                {
                    // Set the content length for non-php scripts.
                    string contentLength;
                    if (headers.TryGetValue("Content-Length", out contentLength))
                    {
                        long contentLengthLong;
                        // A non-numeric length parses to 0 and leaves totalAmount unchanged,
                        // because the total only grows.
                        long.TryParse(headers["Content-Length"], out contentLengthLong);
                        
                        long lastTotal = totalAmount;
                        if (totalAmount < contentLengthLong)
                        {
                            totalAmount = contentLengthLong;
                        }
                        long newTotal = totalAmount;
                        // Reports the known size with 0 received. The aggregator uses the previous
                        // total to apply only the change to the combined size.
                        Loom.QueueOnMainThread(()=>requestUpdated(url, 0, newTotal, 0, lastTotal));
                    }
                });
            }
            
            Log("File Download: Downloading: " + url);
            client = new CoreWebClient(downloadTimeoutMilliseconds, httpMethod, postData);
            client.Credentials = CredentialCache.DefaultNetworkCredentials;
            client.DownloadFileCompleted += new AsyncCompletedEventHandler(HandleClientDownloadFileCompleted);
            client.DownloadProgressChanged += new DownloadProgressChangedEventHandler(HandleClientDownloadProgressChanged);
            client.DownloadFileAsync(uriSource, dest);
        }
        
        
        /// <summary>
        /// Records either an error or a CacheData, which decides the finished state, then on the
        /// main thread takes completedNotifier once and calls it, which triggers
        /// HandleFinishedDownloads.
        /// </summary>
        private void HandleClientDownloadFileCompleted(object sender, AsyncCompletedEventArgs e)
        {
            if(client != null)
            {
                client.Dispose();
            }
            
            if(e.Cancelled)
            {
                Log(string.Format("File Download: Handle Client Download File Completed: Cancelled: {0}", url));
                error = GlobalDataKeys.IO.CANCELED;
            }
            else if( e.Error != null )
            {
                Log(string.Format("File Download: Handle Client Download File Completed: Error: {0} url={1} ", e.Error.Message, url));
                error = e.Error.Message;
            }
            else
            {
                // Last updated and etag may not both be available.
                
                FileInfo fileinfo = new FileInfo( dest );
                
                // Make sure the file downloaded correctly.
                if(totalAmount != 0 && fileinfo.Length != totalAmount)
                {
                    // Reached when a known, nonzero total differs from the file length, for
                    // example 1000 bytes expected and 800 on disk; a total of 0 skips the check.
                    Log(String.Format("{0} - {1}", "Content length mismatch! File download aborted early?", url));
                    error = "Content length mismatch! File download aborted early?";
                }
                else
                {
                    Log(string.Format("File Download: Handle Client Download File Completed: Complete: {0}", url));
                    
                    DateTime lastModified;
                    // A failed parse leaves DateTime.MinValue, the same value CheckCache gets from
                    // an unparsable header, so the two can still compare equal.
                    if( !DateTime.TryParse( client.ResponseHeaders[HttpResponseHeader.LastModified],
                                            out lastModified ) )
                    {
                        Utilities.Log.Warning(string.Format("File Download: Handle Client Download File Completed: Could not get the last modified date from the file \"{0}\".", url));
                    }
                    
                    string etag = client.ResponseHeaders.Get("ETag");
                    
                    if( string.IsNullOrEmpty(etag))
                    {
                        Utilities.Log.Warning(string.Format("File Download: Handle Client Download File Completed: Could not get the ETag from the file \"{0}\".", url));
                    }
                    
                    // A non-null cacheData is what IsFinished treats as success; etag may be null
                    // when the server sent none.
                    cacheData = new CacheData(  etag,
                                                fileinfo.Length,
                                                fileinfo.LastAccessTimeUtc,
                                                lastModified,
                                                dest,
                                                null);
                }
            }
            
            // Make sure the field is called back on the main thread, but make sure we don't do it twice.
            Loom.QueueOnMainThread(()=>
                                        {
                                           Utilities.Log.DeadLock("FileDownload::HandleClientDownloadFileCompleted before lock");
                                           // Copying and nulling the notifier under the lock, then
                                           // calling it outside the lock, keeps the callback from
                                           // running twice or after a cancel, and keeps
                                           // HandleFinishedDownloads from running while
                                           // completeNotifierLock is held.
                                           Action tempCallback = null;
                                           lock(completeNotifierLock)
                                            {
                                                if(completedNotifier != null)
                                                {
                                                    // Not cancelled or unknown error
                                                    if(!e.Cancelled && !string.IsNullOrEmpty(error))
                                                    {
                                                        RaiseSoftError(new IOException(string.Format("File Download: Handle Client Download File Completed: {0} with error\"{1}\"", url, error)));
                                                    }
                                                    
                                                    tempCallback = completedNotifier;
                                                    completedNotifier = null;
                                                }
                                            }
                                            Utilities.Log.DeadLock("FileDownload::HandleClientDownloadFileCompleted before lock");
                                            if(tempCallback != null)
                                            {
                                                tempCallback();
                                            }
                                        });
        }
        
        /// <summary>
        /// Snapshots the previous values before raising them, so the update carries both. Example:
        /// previously 400 received, now 600, so the aggregator adds 200.
        /// </summary>
        private void HandleClientDownloadProgressChanged(object sender, DownloadProgressChangedEventArgs e)
        {
            long lastBytesRecieved = downloadedAmount;
            
            if(downloadedAmount < e.BytesReceived)
            {
                downloadedAmount = e.BytesReceived;
            }
            
            long lastTotalBytesToRecieve = totalAmount;
            if(totalAmount < e.TotalBytesToReceive)
            {
                totalAmount = e.TotalBytesToReceive;
            }
            
            long currentBytesRecieved = downloadedAmount;
            long currentTotalBytesToRecieve = totalAmount;
            Loom.QueueOnMainThread(()=> requestUpdated(url, currentBytesRecieved, currentTotalBytesToRecieve, lastBytesRecieved, lastTotalBytesToRecieve));
        }
        
        /// <summary>
        /// Blocks until the starter thread has returned, then drops the reference so a second call
        /// does nothing.
        /// </summary>
        private void ClearFileDownload()
        {
            Log("File Download: Cleaning Up Objects: " + url);
            if(downloadThread != null)
            {
                try
                {
                    downloadThread.Join();
                }
                catch(ThreadInterruptedException ex)
                {
                    Utilities.Log.Error("Caught a thread interrupted exception joining download thread: " + ex.ToString());
                }
                catch(Exception ex)
                {
                    Utilities.Log.Error("Caught a general exception joining download thread: " + ex.ToString());
                }
                
                downloadThread = null;
            }
        }
        
        private void Log(string log)
        {
            Utilities.Log.Debug(log);
        }
        
        private void RaiseSoftError(Exception e)
        {
            ErrorSystem.RaiseSoftError(e);
        }
    }
    
    /// <summary>
    /// One entry per URL; a download stays here after finishing until it is cancelled or until
    /// every tracked download has finished.
    /// </summary>
    private Dictionary<string, FileDownload> downloads = new Dictionary<string, FileDownload>();
    /// <summary>
    /// When set, the next progress update rebuilds both totals from every download's counters
    /// instead of applying a delta.
    /// </summary>
    private bool recalculateDownload;
    private long totalDownloaded;
    private long downloadsTotalSize;
    private readonly object modifyingDownloadsLock = new object();
    private readonly object calculatingDownloadLock = new object();
    private bool reportedConnectivityError;
    
    /// <summary>
    /// DefaultConnectionLimit is process-wide, so raising it to 8 affects every web request in the
    /// application, not only these downloads.
    /// </summary>
    public FileDownloader(int downloadTimeout, int checkFinishedRefresh)
    {
        Count = 0;
        ServicePointManager.DefaultConnectionLimit = 8;
        
        this.downloadTimeout = downloadTimeout;
        this.checkFinishedRefresh = checkFinishedRefresh;
    }
    
    /// <summary>
    /// A URL that is already downloading is ignored, and the new callback is never invoked.
    /// </summary>
    public void CreateDownload(string url, string dest, DownloadCompleted callback, CoreWebClient.HTTPMethod httpMethod, byte[] postData)
    {
        string localUrl = url;
        string localDest = dest;
        
        DownloadCompleted localCallback = callback;
        CoreWebClient.HTTPMethod localHttpMethod = httpMethod;
        byte[] localPostData = postData;
        
        Utilities.Log.DeadLock("FileDownload::CreateDownload before lock");
        lock(modifyingDownloadsLock)
        {
            if(!downloads.ContainsKey(localUrl))
            {
                Debug.Log("FILE_DOWNLOAD: ADD: " + localUrl);
                // GetTotalDownloadedPercent becomes the progress sink and HandleFinishedDownloads
                // the completion notifier for this download.
                downloads.Add(url, new FileDownload(localUrl, localDest, localCallback, GetTotalDownloadedPercent, HandleFinishedDownloads, downloadTimeout, localHttpMethod, localPostData));
                Count = downloads.Count;
            }
        }
        Utilities.Log.DeadLock("FileDownload::CreateDownload after lock");
    }
    
    
    public void CancelDownload(string url)
    {
        string localUrl = url;
        Utilities.Log.DeadLock("FileDownload::CancelDownload(URL) before lock");
        lock(modifyingDownloadsLock)
        {
            if(downloads.ContainsKey(localUrl))
            {
                downloads[localUrl].CancelDownload();
                // A cancel nulls the notifier, so no completion event will trigger the sweep; it
                // runs here instead to finalize and remove the cancelled download.
                HandleFinishedDownloads();
            }
            else
            {
                RaiseSoftError(new IOException("File Download: Cancel Download: Not Downloading File: " + localUrl));
            }
        }
        Utilities.Log.DeadLock("FileDownload::CancelDownload(URL) after lock");
    }
    
    public void CancelDownloads()
    {
        Utilities.Log.DeadLock("FileDownload::CancelDownloads before lock");
        lock(modifyingDownloadsLock)
        {
            string[] urls = downloads.Keys.ToArray();
            for(int i = 0; i < urls.Length; i++)
            {
                // Every download is cancelled first and then swept once; cancelled ones are
                // removed, and the set is cleared if all are finished.
                downloads[urls[i]].CancelDownload();
            }
            HandleFinishedDownloads();
        }
        Utilities.Log.DeadLock("FileDownload::CancelDownloads after lock");
    }
    
    /// <summary>
    /// Returns at once when nothing is tracked. Each finished download is finalized, and cancelled
    /// ones are removed at once with the totals marked for a rebuild. Completed and failed ones
    /// stay until every tracked download is finished, then the set is cleared and the totals
    /// zeroed. Example: with 3 tracked and 2 done, both are finalized and kept; once the third
    /// finishes, all 3 are cleared.
    /// </summary>
    private void HandleFinishedDownloads()
    {
        Utilities.Log.DeadLock("FileDownload::HandleFinishedDownloads before lock");
        lock(modifyingDownloadsLock)
        {
            if (Count == 0)
            {
                return;
            }
            
            // Get finished downloads.
            string[] finishedDownloads = downloads.Where(delegate(KeyValuePair<string, FileDownload> download) 
                                                { return download.Value.IsFinished; } 
                            ).Select(delegate(KeyValuePair<string, FileDownload> download) { return download.Key; }).ToArray();
            
            // Computed before cancelled entries are removed, against Count as it is at this point.
            bool over = finishedDownloads.Length == Count && finishedDownloads.Length != 0;
            
            if (finishedDownloads.Length > 0)
            {
                // Handle increment that way it's thread safe.
                foreach (string finishedUrl in finishedDownloads)
                {
                    if(downloads.ContainsKey(finishedUrl))
                    {
                        // FinalizeDownload may be reached again on later sweeps for the same
                        // download; its sent flag keeps the callback from repeating.
                        downloads[finishedUrl].FinalizeDownload();
                    
                        if (downloads[finishedUrl].IsCancelled)
                        {
                            Debug.Log(string.Format("FILE_DOWNLOAD: REMOVE: {0}", finishedUrl));
                            downloads.Remove(finishedUrl);
                            Count = downloads.Count;
                            recalculateDownload = true;
                        }
                    }
                    else
                    {
                        LogError(string.Format("ATTEMPTING REMOVAL OF {0} TOO MUCH", finishedUrl));
                    }
                }
            }

            if (over)
            {
                Log("File Download: All Downloads Finished");
                foreach(KeyValuePair<string, FileDownload> kvp in downloads)
                {
                    Debug.Log(string.Format("FILE_DOWNLOAD: CLEARING: {0}", kvp.Key));
                }
                downloads.Clear();
                Count = downloads.Count;
                totalDownloaded = 0;
                downloadsTotalSize = 0;
            }
        }
        Utilities.Log.DeadLock("FileDownload::HandleFinishedDownloads after lock");
    }
    
    /// <summary>
    /// Runs on the main thread through the Loom queue. Updates for URLs no longer tracked are
    /// dropped. Otherwise only the change is applied: with previously 400 received and now 600,
    /// totalDownloaded grows by 200. A value that shrinks can't be applied as a delta, so it flags
    /// a full rebuild for the next update.
    /// </summary>
    private void GetTotalDownloadedPercent( string url,
                                            long bytesReceived,
                                            long bytesTotal,
                                            long lastBytesRecieved,
                                            long lastBytesTotal)
    {
        string localUrl = url;
        
        Utilities.Log.DeadLock("FileDownload::GetDownloadPercent before lock");
        // Locks are always taken in this order, calculating then modifying, while
        // HandleFinishedDownloads takes only the modifying lock.
        lock(calculatingDownloadLock)
        {
            lock(modifyingDownloadsLock)
            {
                if(!downloads.ContainsKey(localUrl))
                {
                    return;
                }
                
                if(recalculateDownload)
                {
                    totalDownloaded = 0;
                    downloadsTotalSize = 0;
                    foreach(KeyValuePair<string, FileDownload> kvp in downloads)
                    {
                        totalDownloaded += kvp.Value.DownloadedAmount;
                        downloadsTotalSize += kvp.Value.TotalAmount;
                    }
                    recalculateDownload = false;
                }
                else
                {
                    if(lastBytesRecieved < bytesReceived)
                    {
                        totalDownloaded -= lastBytesRecieved;
                        totalDownloaded += bytesReceived;
                    }
                    else if( lastBytesRecieved > bytesReceived)
                    {
                        recalculateDownload = true;
                    }
                    
                    if(lastBytesTotal < bytesTotal)
                    {
                        downloadsTotalSize -= lastBytesTotal;
                        downloadsTotalSize += bytesTotal;
                    }
                    else if( lastBytesTotal > bytesTotal)
                    {
                        recalculateDownload = true;
                    }
                }
                
                
                // Skips reporting until some size is known, which also avoids dividing by zero.
                if(downloadsTotalSize > 0)
                {
                    float percent = totalDownloaded / (float)downloadsTotalSize;
                    
                    DownloadProgressChanged(percent);
                }
            }
        }
        Utilities.Log.DeadLock("FileDownload::GetDownloadPercent after lock");
    }
    
    private void Log(string log)
    {
        Utilities.Log.Debug(log);
    }
    
    private void LogError(string log)
    {
        Utilities.Log.Error(log);
    }
    
    private void RaiseSoftError(Exception e)
    {
        ErrorSystem.RaiseSoftError(e);
    }
}
