using System;

// Called once per download, with the cache data on success or an error string.
public delegate void DownloadCompleted(string url, CacheData data, string error);

public interface IFileDownloader
{
	event Action<float> DownloadProgressChanged;

	int downloadTimeout { get; set; }

	int checkFinishedRefresh { get; set; }

	void CreateDownload(string url, string dest, DownloadCompleted callback, CoreWebClient.HTTPMethod httpMethod, byte[] postData);

	void CancelDownload(string url);

	void CancelDownloads();
}
