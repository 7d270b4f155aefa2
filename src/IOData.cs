/// <summary>
/// Download, cache, connectivity and location settings. Create hands them to the IOManager, which
/// already exists, and returns null as there is no manager to build.
/// </summary>
public class IOData : ManagerDataBase
{
	/// <summary>
	/// Bytes; -1 leaves the cache unbounded.
	/// </summary>
	public int cacheMaxSize = -1;
	/// <summary>
	/// Milliseconds.
	/// </summary>
	public int downloadRefreshInterval = 400;
	/// <summary>
	/// Milliseconds between reachability polls; 0 polls every frame.
	/// </summary>
	public int checkConnectivityInterval = 0;
	/// <summary>
	/// Milliseconds.
	/// </summary>
	public int downloadTimeout = 10000;
	public int loggingLevel = 2;
	public bool postTargetRequests;
	public bool allowGPS;
	/// <summary>
	/// Device patterns, each with the URLs at the same index of initialCacheDeviceURLs, fetched
	/// into the cache on the first run.
	/// </summary>
	public string[] initialCacheDevicePatterns;
	public string[][] initialCacheDeviceURLs;

	public IOData()
	{
	}

	public IOData(int cacheMaxSize, int downloadRefreshInterval, int checkConnectivityInterval)
	{
		this.cacheMaxSize = cacheMaxSize;
		this.downloadRefreshInterval = downloadRefreshInterval;
		this.checkConnectivityInterval = checkConnectivityInterval;
	}

	public override ConfigurationBase Create(ApplicationManager container)
	{
		container.IOManager.Configure(cacheMaxSize,
			downloadRefreshInterval,
			checkConnectivityInterval,
			downloadTimeout,
			loggingLevel,
			postTargetRequests,
			allowGPS,
			initialCacheDevicePatterns,
			initialCacheDeviceURLs);

		return null;
	}

	public override bool Equals(object obj)
	{
		IOData ioData = obj as IOData;

		if (ioData == null)
		{
			return false;
		}

		if (cacheMaxSize != ioData.cacheMaxSize
			|| downloadRefreshInterval != ioData.downloadRefreshInterval
			|| checkConnectivityInterval != ioData.checkConnectivityInterval
			|| downloadTimeout != ioData.downloadTimeout
			|| loggingLevel != ioData.loggingLevel
			|| postTargetRequests != ioData.postTargetRequests
			|| allowGPS != ioData.allowGPS)
		{
			return false;
		}

		if (!ArraysEqual(initialCacheDevicePatterns, ioData.initialCacheDevicePatterns))
		{
			return false;
		}

		// Two null lists are equal; a null list and an empty one are not.
		if (initialCacheDeviceURLs == null || ioData.initialCacheDeviceURLs == null)
		{
			return initialCacheDeviceURLs == ioData.initialCacheDeviceURLs;
		}

		if (initialCacheDeviceURLs.Length != ioData.initialCacheDeviceURLs.Length)
		{
			return false;
		}

		for (int i = 0; i < initialCacheDeviceURLs.Length; i++)
		{
			if (!ArraysEqual(initialCacheDeviceURLs[i], ioData.initialCacheDeviceURLs[i]))
			{
				return false;
			}
		}

		return true;
	}

	private static bool ArraysEqual(string[] a, string[] b)
	{
		if (a == null || b == null)
		{
			return a == b;
		}

		if (a.Length != b.Length)
		{
			return false;
		}

		for (int i = 0; i < a.Length; i++)
		{
			if (a[i] != b[i])
			{
				return false;
			}
		}

		return true;
	}
}
