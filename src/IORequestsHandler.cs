/*
 * Groups several downloads into one batch. The constructor starts every download, each completion
 * removes its URL from a pending list, and the batch callback fires at most once: when the list
 * empties or when Cancel is called. With an empty request array no download completes, so only
 * Cancel can fire the callback.
 */
using System.Collections.Generic;
using System.IO;


public class IORequestsHandler
{
    readonly IOManager.IORequestDownloadComplete downloadRequestCompleteCallback;
    readonly DownloadManager downloadManager;
    readonly string[] requests;
    readonly List<string> pendingRequests;
    /// <summary>
    /// Makes sure that completion and Cancel cannot both fire the batch callback.
    /// </summary>
    bool fired;
    string mostRecentError;

    public IORequestsHandler(string[] requests, IOManager.IORequestDownloadComplete downloadRequestCompleteCallback, DownloadManager downloadManager)
    {
        this.requests = requests;
        pendingRequests = new List<string>(this.requests);

        this.downloadRequestCompleteCallback = downloadRequestCompleteCallback;
        this.downloadManager = downloadManager;

        foreach (string path in requests)
        {
            this.downloadManager.Download(path, FileRequestComplete);
        }
    }

    public void Cancel()
    {
        // Fires with CANCELED before the pending callbacks are detached.
        FireIORequestComplete(GlobalDataKeys.IO.CANCELED);

        while (pendingRequests.Count > 0)
        {
            string current = pendingRequests[0];
            pendingRequests.Remove(current);
            downloadManager.CancelCallback(current, FileRequestComplete);
        }
    }

    void FileRequestComplete(string requestedURL, string error)
    {
        // Errors after firing are ignored; the batch reports the last error seen before the list
        // emptied.
        if (!fired && !string.IsNullOrEmpty(error))
        {
            RaiseSoftError(new IOException(string.Format("Error: \"{0}\" @ IO Requests Handler: IO Requests Complete", error)));
            mostRecentError = error;
        }

        // List.Remove drops a single matching entry per completion.
        pendingRequests.Remove(requestedURL);

        if (pendingRequests.Count == 0)
        {
            FireIORequestComplete(mostRecentError);
        }
    }

    void FireIORequestComplete(string error)
    {
        if (!fired)
        {
            fired = true;
            downloadRequestCompleteCallback(requests, error);
        }
    }

    void RaiseSoftError(System.Exception e)
    {
        ErrorSystem.RaiseSoftError(e);
    }
}
