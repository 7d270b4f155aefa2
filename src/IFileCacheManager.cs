using System;

// The download cache: which url is stored in which local file, with its flags.
public interface IFileCacheManager
{
	int cacheMaxSize { get; set; }

	void Load();

	void AddFile(string url, CacheData data);

	void RemoveFile(string url);

	string GetLocalPath(string url);

	void ClearCache();

	void CheckCache(string url, Action<bool, string> callback);

	void AreFilesCached(string[] urls, IOManager.CacheCheck callback);

	string GetSafeLocalFileLocation(string url);

	void UpdateCacheLocalPathAndSize(string url, string localPath, long size);

	void SetCacheFlag(string url, string flag, string data);

	string GetCacheFlag(string url, string flag);
}
