/*
 * Keeps a disk cache of downloaded files keyed by source URL, with a serialized manifest rewritten
 * after each change and a marker file that flags the manifest as possibly inconsistent while a
 * change is under way. Load reads the manifest back, or wipes the cache when the marker or its
 * in-memory flag is set. Callers ask CheckCache about a URL: it either confirms the cached copy by
 * comparing server headers or reserves a fresh, unique local path to download into. Once a
 * download is done, the caller records it with AddFile or UpdateCacheLocalPathAndSize. The cache
 * dictionary and the list of reserved paths are shared state guarded by cacheLock.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;

using UnityEngine;
using PrilaVexCore.Utilities;

public class FileCacheManager : IFileCacheManager
{
    /// <summary>
    /// Upper bound on the sum of the entries' size values, checked only when AddFile inserts a new
    /// URL; the default of -1 switches eviction off.
    /// </summary>
    public int cacheMaxSize
    {
        get
        {
            return _cacheMaxSize;
        }
        set
        {
            _cacheMaxSize = value;
        }
    }
    /// <summary>
    /// Fetches a URL's response headers asynchronously and hands them to the handler; CheckCache
    /// treats a non-empty "error" entry in that dictionary as a failed request.
    /// </summary>
    public delegate void HeaderRequest( string url, Action<CaseInsensitiveOrdinalDictionary<string>> handler );
    
    /// <summary>
    /// Maps each source URL to its cached file record; it is changed under cacheLock and persisted
    /// to manifestPath by WriteCache.
    /// </summary>
    private Dictionary<string, CacheData> cache = new Dictionary<string, CacheData>();
    private readonly string manifestPath;
    
    /// <summary>
    /// Local paths handed out by GenerateLocalPath that no cache entry holds yet, so two pending
    /// downloads of different URLs never get the same file name.
    /// </summary>
    private List<string> currentlyDownloading = new List<string>();
    /// <summary>
    /// In-memory half of the dirty flag; IsDirty also checks the marker file, so a write
    /// interrupted in an earlier run is still seen.
    /// </summary>
    private bool bDirty;
    
    private readonly string downloadDirectory;
    private readonly ISerializationHandler serializationHandler;
    private readonly HeaderRequest getHeaders;
    private readonly string ApplicationCachePath;
    private readonly string StreamingAssetsPath;
    
    /// <summary>
    /// Path of the marker file whose existence means the manifest may not match the files on disk.
    /// </summary>
    private readonly string DirtyBitPath;
    private int _cacheMaxSize = -1;
    
    /// <summary>
    /// writeLock serializes manifest writes, cacheLock guards the cache and the reserved-path list,
    /// and dirtyBitLock guards the flag and its marker file.
    /// </summary>
    private object writeLock = new object();
    private object cacheLock = new object();
    private object dirtyBitLock = new object();
    
    public FileCacheManager(string downloadDirectory, string manifestPath, ISerializationHandler serializationHandler)
    {
        ApplicationCachePath = Utilities.DeviceData.ApplicationCachePath;
        StreamingAssetsPath = Application.streamingAssetsPath;
        
        this.downloadDirectory = downloadDirectory;
        this.manifestPath = manifestPath;
        this.serializationHandler = serializationHandler;
        getHeaders = new HeaderRequest(Utilities.Network.AsyncGetHeaders);
        // The marker sits beside the manifest by appending the key constant to the manifest path,
        // so each manifest path has its own marker.
        DirtyBitPath = manifestPath + GlobalDataKeys.PlayerPrefKeys.FILE_CACHE_DIRTY_BIT;
    }
    
    public void Load()
    {
        LoadCache();
    }
    
    /// <summary>
    /// Registers a finished download only once; a URL that is already present is left untouched, so
    /// a refreshed file has to be removed first, which CheckCache does for stale entries.
    /// </summary>
    public void AddFile(string url, CacheData data)
    {
        lock(cacheLock)
        {
            if(!cache.ContainsKey(url))
            {
                Log("File Cache Manager: Adding: " + url);
                
                SetDirtyBit();
                // Eviction runs before the new entry is inserted, so the new file's size is not
                // counted: with a maximum of 100 and 90 already cached, adding 30 evicts nothing
                // because 90 is not above 100.
                if(cacheMaxSize != -1)
                {
                    ClearToCacheLimit(url);
                }
                // The reserved path moves from the pending list into the cache itself; the cache
                // entry now keeps GenerateLocalPath from reusing it.
                if(currentlyDownloading.Contains(data.localPath))
                {
                    currentlyDownloading.Remove(data.localPath);
                }
                
                cache.Add(url, data);
                WriteCache();
            }
            else
            {
                Log("File Cache Manager: Not Adding: " + url + " Already in cache.");
            }
        }
    }
    
    /// <summary>
    /// Deletes the local file, drops the entry and rewrites the manifest; an unknown URL does
    /// nothing.
    /// </summary>
    public void RemoveFile(string url)
    {
        Log("FileCacheManager::RemoveFile -- " + url + " -- LOCK");
        lock(cacheLock)
        {
            if(cache.ContainsKey(url))
            {
                RemoveFile(url, cache[url], true);
            }
        }
        Log("FileCacheManager::RemoveFile -- " + url + " -- UNLOCK");
    }
    
    public string GetLocalPath(string url)
    {
        // Paths already inside the app cache or streaming assets skip the cache and come back as
        // file-protocol URLs; the protocol is prefixed only if the string doesn't already contain
        // it.
        if(url.StartsWith(ApplicationCachePath) ||  url.StartsWith(StreamingAssetsPath))
        {
            return url.Contains(GlobalDataKeys.IO.Protocols.FILE) ? url : GlobalDataKeys.IO.Protocols.FILE + url;
        }
        
        string returnVal = null;
        lock(cacheLock)
        {
            if(cache.ContainsKey(url))
            {
                returnVal = cache[url].localPath;
            }
            else
            {
                // An unknown URL reports a soft error and makes the method return null rather than
                // throw.
                RaiseSoftError(new FileNotFoundException("File Cache Manager: File Not In Cache: " + url));
            }
        }
        return returnVal;
    }
    
    /// <summary>
    /// Deletes the manifest and the whole download directory and then recreates the empty
    /// directory; the marker is set first and cleared last, so an interrupted clear makes the next
    /// Load wipe again.
    /// </summary>
    public void ClearCache()
    {   
        lock(cacheLock)
        {
            SetDirtyBit();
            Log("File Cache Manager: Clearing Cache");
            
            if(File.Exists(manifestPath))
            {
                File.Delete(manifestPath);
            }
            if(Directory.Exists(downloadDirectory))
            {
                Directory.Delete(downloadDirectory, true);
            }
            Directory.CreateDirectory(downloadDirectory);
            
            if(cache != null)
            {
                cache.Clear();
            }
            ClearDirtyBit();
        }
    }

    /// <summary>
    /// Answers (true, path to use) when a usable copy exists, or (false, newly reserved path to
    /// download into) otherwise; when headers are checked, the answer arrives through the header
    /// request's handler, possibly after this method returns.
    /// </summary>
    public void CheckCache(string url, Action<bool, string> callback)
    {
        string localUrl = url;
        Action<bool, string> localCallback = callback;
        
        // Local and streaming-asset paths are always reported as cached.
        if(localUrl.StartsWith(ApplicationCachePath) ||  localUrl.StartsWith(StreamingAssetsPath))
        {
            localCallback(true, localUrl.Contains(GlobalDataKeys.IO.Protocols.FILE) ? localUrl : GlobalDataKeys.IO.Protocols.FILE + localUrl);
            return;
        }
        
        lock(cacheLock)
        {
            if(cache.ContainsKey(localUrl))
            {
                CacheData cacheData = cache[localUrl];
                
                // But doesn't actually exist.
                if(!File.Exists(cacheData.localPath))
                {
                    // The stale entry is dropped from memory only, without rewriting the manifest,
                    // and a new path is reserved for the download.
                    cache.Remove(localUrl);
                    Debug.Log("In Cache, Not On Disk");
                    localCallback(false, GenerateLocalPath(localUrl));
                    return;
                }
                
                // Validation order: a failed header request keeps the cached copy, then an equal
                // ETag wins, then an equal Last-Modified; anything else, including a differing
                // ETag with no Last-Modified header, evicts the entry.
                getHeaders(localUrl, delegate(CaseInsensitiveOrdinalDictionary<string> headers) 
                {
                    if(headers.ContainsKey("error") && !string.IsNullOrEmpty(headers["error"]))
                    {
                        // With no headers available, for example when offline, the existing copy
                        // is used rather than forcing a download.
                        localCallback(true, cacheData.localPath);
                        return;
                    }
                    
                    // Etags are better for checking changes.
                    if(headers.ContainsKey("ETag"))
                    {
                        if(cacheData.etag == headers["ETag"])
                        {
                            Log("File Cache Manager: ETags Match" + localUrl);
                            localCallback(true, cacheData.localPath);
                            return;
                        }
                    }
                
                    if(headers.ContainsKey("Last-Modified") && !string.IsNullOrEmpty(headers["Last-Modified"]))
                    {
                        DateTime serverDateTime;
                        // A failed parse leaves DateTime.MinValue, which matches only a record
                        // whose stored date is also MinValue.
                        DateTime.TryParse( headers["Last-Modified"], out serverDateTime );
                        
                        if( cacheData.serverLastAccess == serverDateTime )
                        {
                            Log("File Cache Manager: Last Modified Dates Match " + localUrl);
                            localCallback(true, cacheData.localPath);
                            return;
                        }
                        else
                        {
                            Utilities.Log.Warning(string.Format("File Cache Manager: Last Modified Mismatch: url=\"{0}\", header string value=\"{1}\", header dateTime value=\"{2}\", cacheData compared={3}", 
                                url,
                                headers["Last-Modified"],
                                serverDateTime.ToString(),
                                cacheData.ToString()));
                        }
                    }
        
                    Log("File Cache Manager: File in Cache, In Cache, Not Up to Date: " + localUrl);
                    string newPath;
                    // cacheLock is taken again here because the handler may run after the outer
                    // lock was released; if it runs synchronously, the reentrant Monitor lock is
                    // simply reacquired.
                    lock(cacheLock)
                    {
                        // The old file is deleted and the manifest rewritten before the new path
                        // is reserved, so the new path may reuse the old file name.
                        RemoveFile(localUrl, cacheData, true);
                        newPath = GenerateLocalPath(localUrl);
                    }
                    localCallback(false, newPath);
                    return;
                });
            }
            else
            {
                Log("Not In Cache");
                localCallback(false, GenerateLocalPath(localUrl));
            }
        }
    }
    
    /// <summary>
    /// Checks every URL and reports true once all of them answered as cached; each negative answer
    /// calls back false and also leaves a download path reserved by CheckCache. With an empty array
    /// the callback is never invoked.
    /// </summary>
    public void AreFilesCached(string[] urls, IOManager.CacheCheck callback)
    {
        int responded = 0;
        for(int i = 0; i < urls.Length; ++i)
        {
            CheckCache( urls[i], 
                        delegate(bool inCache, string localPath)
                        {
                            if(!inCache)
                            {
                                callback(false);
                            }
                            else
                            {
                                ++responded;
                                if(responded == urls.Length)
                                {
                                    callback(true);
                                }
                            }
                        });
        }
    }
    
    /// <summary>
    /// Reserves a unique download path under cacheLock, which GenerateLocalPath needs.
    /// </summary>
    public string GetSafeLocalFileLocation(string url)
    {
        string localFileLocation;
        lock (cacheLock)
        {
            localFileLocation = GenerateLocalPath(url);
        }
        return localFileLocation;
    }
    
    /// <summary>
    /// Repoints an existing entry at a new file and size, deleting the old file when the path
    /// changed; for an unknown URL it only logs and clears the marker.
    /// </summary>
    public void UpdateCacheLocalPathAndSize(string url, string localPath, long size)
    {
        lock(cacheLock)
        {
            SetDirtyBit();
        
            CacheData data = null;
            if(cache.TryGetValue(url, out data))
            {
                // The comparison ignores case, so a path that differs only in letter case counts
                // as the same file and is not deleted.
                if (data != null && string.Compare(data.localPath, localPath, StringComparison.OrdinalIgnoreCase) != 0)
                {
                    if (File.Exists(data.localPath))
                    {
                        File.Delete(data.localPath);
                    }
                }
                
                data.localPath = localPath;
                data.size = size;
                cache[url] = data;
                
                WriteCache();
            }
            else
            {
                Utilities.Log.Debug(string.Format("UpdateCacheLocalPath called for '{0}', which is not in cache.", url));
                ClearDirtyBit();
            }
        }
    }
    
    /// <summary>
    /// Replaces any existing value for the flag; the manifest is rewritten even when the URL is not
    /// cached.
    /// </summary>
    public void SetCacheFlag(string url, string flag, string data)
    {
        lock(cacheLock)
        {
            SetDirtyBit();
            if( cache.ContainsKey( url ) )
            {
                if(cache[url].flags.ContainsKey(flag))
                {
                    cache[url].flags.Remove(flag);
                }
                cache[url].flags.Add(flag, data);
            }
            WriteCache();
        }
    }
    
    /// <summary>
    /// Returns null when either the URL or the flag is missing.
    /// </summary>
    public string GetCacheFlag(string url, string flag)
    {
        string returnVal = null;
        lock(cacheLock){
            if(cache.ContainsKey(url) && cache[url].flags.ContainsKey(flag))
            {
                returnVal = cache[url].flags[flag];
            }
        }
        return returnVal;
    }
    
    private string GenerateLocalPath(string url)
    {
        url = (new Uri(url)).GetLeftPart(UriPartial.Path);
    
        List<string> paths = cache.Values.Select(delegate(CacheData cacheData) { return cacheData.localPath; }).ToList();
        paths = paths.Union(currentlyDownloading).ToList();

        string extension = Path.GetExtension(url);
        string filename = Path.GetFileNameWithoutExtension(url);
        
        string localLocation = Path.Combine(downloadDirectory, filename + extension);
        
        int append = 0;
        while(paths.Contains(localLocation))
        {
            localLocation = Path.Combine(downloadDirectory, filename + (++append) + extension);
        }
        
        currentlyDownloading.Add(localLocation);

        return localLocation;
    }
    
    /// <summary>
    /// Evicts entries with the oldest lastAccess until the summed size fits, without rewriting the
    /// manifest for each file, then writes it once. Example: maximum 100, with entries of 60 bytes
    /// and 50 bytes (the older one): 110 is above 100, so the 50-byte entry is evicted and 60 fits.
    /// </summary>
    private void ClearToCacheLimit(string adding)
    {
        SetDirtyBit();
        long cacheSize = GetCacheSize();
        while(cacheSize > cacheMaxSize)
        {
            Log("File Cache Manager: Making room for " + adding);
            KeyValuePair<string, CacheData> oldestInCache = GetOldestFile();
            if(oldestInCache.Key == adding)
            {
                Log("File Cache Manager: Cache at max size, but only current file present.");
                break;
            }
            CacheData cacheData = oldestInCache.Value;
            // Subtracting the evicted size locally avoids re-summing the whole cache on each pass.
            cacheSize -= cacheData.size;
            Log("FileCacheManager::ClearToCacheLimit -- cacheSize=" + cacheSize + ",  cacheMaxSize=" + cacheMaxSize);
            RemoveFile(oldestInCache.Key, cacheData, false);
        }
        
        WriteCache();
    }
    
    /// <summary>
    /// The manifest is trusted only when no write was left unfinished; otherwise cache and files
    /// are wiped so the two can't disagree.
    /// </summary>
    private void LoadCache()
    {
        if (File.Exists(manifestPath) && !IsDirty())
        {            
            cache = serializationHandler.Deserialize<Dictionary<string, CacheData>>(File.ReadAllText(manifestPath));
        }
        else
        {
            ClearCache();
        }
    }
    
    /// <summary>
    /// The marker is set before serializing and cleared after the file is written, so a crash
    /// mid-write leaves it for the next Load; an empty cache deletes the manifest instead of
    /// writing one.
    /// </summary>
    private void WriteCache()
    {
        Log("FileCacheManager::WriteCache  -- LOCK");
        lock(writeLock)
        {
            SetDirtyBit();
            
            // If the cache contains files, write them.
            if (cache.Count > 0)
            {
                Log("File Cache Manager: Writing Cache: Serializing");
                
                string json = serializationHandler.Serialize(cache, false);
                
                Log("File Cache Manager: Writing Cache: Writing");
                File.WriteAllText(manifestPath, json);
            }
            // If the cache contains no files and a manifest exists, then delete it.
            else if (File.Exists(manifestPath))
            {
                Log("File Cache Manager: Writing Cache: Deleting Manifest");
                File.Delete(manifestPath);
            }
            
            ClearDirtyBit();
        }
        Log("FileCacheManager::WriteCache  -- UNLOCK");
    }
    
    
    /// <summary>
    /// Only calls WriteCache when asked to, because it is called by functions that usually call WriteCache as part of their logic.
    /// </summary>
    /// <param name="url">URL.</param>
    /// <param name="data">Data.</param>
    /// <param name="writeCache">Whether to write the cache afterwards.</param>
    private void RemoveFile(string url, CacheData data, bool writeCache)
    {
        Log("FileCacheManager::RemoveFile -- " + url);
        SetDirtyBit();
        // A null record deletes no file and leaves the URL in the dictionary.
        if(data == null)
        {
            Log("FileCacheManager::RemoveFile -- data null!");
            return;
        }
        Log("FileCacheManager::RemoveFile -- " + url + " -- TryGetValueSuccess");
        if(File.Exists(data.localPath))
        {
            File.Delete(data.localPath);
        }
        
        cache.Remove(url);
        
        if(writeCache)
        {
            WriteCache();
        }
    }
    
    /// <summary>
    /// Sums the size of each entry in the cache, skipping null records.
    /// </summary>
    private long GetCacheSize()
    {
        long bytes = 0;
        foreach(KeyValuePair<string, CacheData> elem in cache)
        {
            if(elem.Value != null)
            {
                bytes += elem.Value.size;
            }
        }
        return bytes;
    }
    
    /// <summary>
    /// The marker file outlives the process, which is how an interrupted write is noticed on the
    /// next launch.
    /// </summary>
    private bool IsDirty()
    {
        lock(dirtyBitLock)
        {
            return bDirty || File.Exists(DirtyBitPath);
        }
    }
    
    private void SetDirtyBit()
    {
        lock(dirtyBitLock)
        {
            bDirty = true;
            // File.Create creates or truncates the marker; only its existence matters, not its
            // content.
            using(FileStream dirtyFile = File.Create(DirtyBitPath))
            {
                dirtyFile.Flush();
                dirtyFile.Close();
            }
        }
    }
    
    private void ClearDirtyBit()
    {
        lock(dirtyBitLock)
        {
            if(File.Exists(DirtyBitPath))
            {
                File.Delete(DirtyBitPath);
            }
        }
    }
    
    /// <summary>
    /// Linear scan for the smallest lastAccess; the first element seeds the result because the
    /// empty starting pair equals the default pair. An empty cache returns the default pair.
    /// </summary>
    private KeyValuePair<string, CacheData> GetOldestFile()
    {
        KeyValuePair<string, CacheData> oldest = new KeyValuePair<string, CacheData>();

        foreach(KeyValuePair<string, CacheData> elem in cache)
        {
            if(oldest.Equals(default(KeyValuePair<string, CacheData>)) || oldest.Value.lastAccess >  elem.Value.lastAccess)
            {
                oldest = elem;
            }
        }
        
        return oldest;
    }
    
    /// <summary>
    /// Writes the response headers and the cached ETag and server date to the debug log, along with
    /// the dictionary's comparer and whether both ETag spellings are found.
    /// </summary>
    private static void PrintHeadersAndCacheDataValues( CaseInsensitiveOrdinalDictionary<string> headers, 
                                                        string localUrl, 
                                                        CacheData cacheData )
    {
        System.Text.StringBuilder sb = new System.Text.StringBuilder( "FileCacheManager: PrintHeadersAndCacheDataValues:" );
        sb.AppendFormat("\n<localUrl=\"{0}\"/>\n<header>", localUrl);
        foreach(string headerKey in headers.Keys)
        {
            sb.AppendFormat("\n\t<{0}=\"{1}\"/>", headerKey, headers[headerKey]);
        }
        sb.AppendFormat("\n</header>");
        sb.AppendFormat("\n<cacheData>\n\t<etag=\"{0}\"/>\n\t<serverLastAccess=\"{1}\"/>\n</cacheData>", cacheData.etag, cacheData.serverLastAccess);
        sb.AppendFormat("\n<Comparer=\"{0}\"/>", headers.Comparer.ToString());
        sb.AppendFormat("\n<Type=\"{0}\"/>", headers.GetType().ToString());
        sb.AppendFormat("\n<Contains ETag=\"{0}\"/>", headers.ContainsKey("ETag"));
        sb.AppendFormat("\n<Contains Etag=\"{0}\"/>", headers.ContainsKey("Etag"));
        
        Utilities.Log.Debug(sb.ToString());
    }
    
    private void RaiseSoftError(Exception e)
    {
        ErrorSystem.RaiseSoftError(e);
    }
    
    private void Log(string log)
    {
        Utilities.Log.Debug(log);
    }
}
