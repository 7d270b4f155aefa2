/// <summary>
/// Plain record for one cached item: its etag, size, local and server access times, local path and
/// a map of string flags.
/// </summary>
public class CacheData
{
	public string etag;
	public long size;
	public System.DateTime lastAccess;
	public System.DateTime serverLastAccess;
	public string localPath;
	/// <summary>
	/// Starts as an empty map, so the flags are not null unless set otherwise; the constructor
	/// keeps this empty map when it gets null.
	/// </summary>
	public System.Collections.Generic.Dictionary<string, string> flags = new System.Collections.Generic.Dictionary<string, string>();

	public CacheData() {}

	public CacheData( string etag, long size, System.DateTime lastAccess, System.DateTime serverLastAccess, string localPath, System.Collections.Generic.Dictionary<string, string> flags = null )
	{
		this.etag = etag;
		this.size = size;
		this.lastAccess = lastAccess;
		this.serverLastAccess = serverLastAccess;
		this.localPath = localPath;

		if (flags != null)
		{
			this.flags = flags;
		}
	}

	public override string ToString()
	{
		// Flags are left out of the text.
		return string.Format( "[CacheData: etag={0}, size={1}, lastAccess={2}, serverLastAccess={3}, localPath={4}]", etag, size, lastAccess, serverLastAccess, localPath );
	}
}
