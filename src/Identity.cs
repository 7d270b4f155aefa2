/// <summary>
/// Who this build of the app is and where its server lives; read once at start from
/// StreamingAssets/identity.json (IOManager.GetIdentity) and kept in ConfigurationManager.CurrentIdentity.
/// </summary>
public class Identity
{
	public int AppID;
	public string AppVersion;
	/// <summary>
	/// Prefixes the app's brand-specific PlayerPrefs keys (e.g. the GPS permission).
	/// </summary>
	public string AppBrand;
	/// <summary>
	/// Absolute URL without a trailing separator; the server requests are built under it.
	/// </summary>
	public string BaseRequestURL;
	/// <summary>
	/// Optional: replaces the configuration URL built from BaseRequestURL and AppID.
	/// </summary>
	public string AppConfigURL;
	/// <summary>
	/// Optional: replaces the card stream URL built from BaseRequestURL and AppID.
	/// </summary>
	public string CardStreamURL;
	/// <summary>
	/// Where the server's localized texts are; without it the shipped localText.json is used.
	/// </summary>
	public string LocalizationURL;
	public int ServerAPILevel;
}
