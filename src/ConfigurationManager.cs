using System;
using System.Collections.Generic;
using System.IO;

using Utilities;

/// <summary>
/// Loads the app's Identity and Configuration and tells the ApplicationManager, through the
/// callbacks it was built with, when analytics can start, when the configuration changed (so the
/// managers are rebuilt from it) and when the localized texts should be loaded again.
/// </summary>
/// <remarks>
/// Start: Identity (StreamingAssets/identity.json), then initAnalytics, then the configuration
/// (StreamingAssets/appconfig.json when useLocalConfig, else the server's), then
/// configurationUpdated when it differs from the one in use, then localizationUpdated. Later
/// loads repeat the last three steps.
/// </remarks>
public class ConfigurationManager
{
	private static Identity currentIdentity;

	private static string currentConfiguration;

	private readonly Action initAnalytics;

	private readonly Action localizationUpdated;

	private readonly Action configurationUpdated;

	private Configuration configuration;

	/// <summary>
	/// The local file the configuration in use came from; null for the server's configuration.
	/// </summary>
	private string configurationPath;

	public static Identity CurrentIdentity
	{
		get { return currentIdentity; }
	}

	/// <summary>
	/// Where the configuration in use came from: the local file's path or the server's URL. Null
	/// until one has been loaded.
	/// </summary>
	public static string CurrentConfiguration
	{
		get { return currentConfiguration; }
	}

	public ConfigurationManager(Action initAnalytics, Action localizationUpdated, Action configurationUpdated, bool useLocalConfig)
	{
		this.initAnalytics = initAnalytics;
		this.localizationUpdated = localizationUpdated;
		this.configurationUpdated = configurationUpdated;

		string localPath = useLocalConfig ? Path.Combine(Utilities.DeviceData.StreamingAssetsPath, GlobalDataKeys.IO.FileNames.JSON_APP_CONFIG_FILE_NAME) : null;

		IOManager.GetIdentity((identity, url, error) => GotIdentity(identity, url, error, localPath));
	}

	/// <summary>
	/// Downloads the server's configuration and uses it when it differs from the one in use.
	/// </summary>
	public void SetConfigurationToServer()
	{
		if (!HasIdentity("SetConfigurationToServer"))
			return;

		Log.Debug("Configuration Manager: Loading the server configuration.");

		IOManager.DownloadConfiguration((config, url, error) => GotConfiguration(config, url, error, null, false));
	}

	/// <summary>
	/// Uses the configuration in a local file when it differs from the one in use; a null or
	/// empty path means the server's configuration.
	/// </summary>
	public void ApplyConfiguration(string localPath)
	{
		if (string.IsNullOrEmpty(localPath))
		{
			SetConfigurationToServer();
			return;
		}

		if (!HasIdentity("ApplyConfiguration"))
			return;

		Log.Debug("Configuration Manager: Loading the local configuration " + localPath);

		IOManager.GetConfiguration(localPath, (config, url, error) => GotConfiguration(config, url, error, localPath, false));
	}

	/// <summary>
	/// Reads the configuration in use again from where it came from (the server's from the
	/// download cache, without downloading it again) and rebuilds the managers from it even when
	/// it has not changed.
	/// </summary>
	public void ReloadConfiguration()
	{
		if (configuration == null)
		{
			Log.Error("Configuration Manager: ReloadConfiguration: No configuration has been loaded yet.");
			return;
		}

		string localPath = configurationPath;

		Log.Debug("Configuration Manager: Reloading the configuration " + (localPath ?? "from the server"));

		if (localPath == null)
			IOManager.GetServerConfiguration((config, url, error) => GotConfiguration(config, url, error, null, true));
		else
			IOManager.GetConfiguration(localPath, (config, url, error) => GotConfiguration(config, url, error, localPath, true));
	}

	public List<ConfigurationBase> GetManagers(ApplicationManager container)
	{
		return configuration.GetManagers(container);
	}

	public bool UserSystemSleepTimeout()
	{
		return configuration.UseSystemSleepTimeout();
	}

	public ApplicationManager.ApplicationState GetDefaultState()
	{
		return configuration.defaultState;
	}

	private void GotIdentity(Identity identity, string url, string error, string localPath)
	{
		if (!string.IsNullOrEmpty(error) || identity == null)
		{
			ErrorSystem.RaiseHardError(new IOException(string.Format("Configuration Manager: Got Identity: {0}: {1}", url, error ?? "no identity")), GlobalDataKeys.ErrorKeys.LOCAL_CONTENT_ERROR);
			return;
		}

		currentIdentity = identity;

		Log.Debug(string.Format("Configuration Manager: Identity: App {0}, version {1}, server {2}", identity.AppID, identity.AppVersion, identity.BaseRequestURL));

		initAnalytics();

		ApplyConfiguration(localPath);
	}

	private void GotConfiguration(Configuration config, string url, string error, string localPath, bool force)
	{
		// Without managersData a configuration can be neither compared nor built.
		if (!string.IsNullOrEmpty(error) || config == null || config.managersData == null)
		{
			string errorKey = localPath == null ? GlobalDataKeys.ErrorKeys.CLOUD_CONTENT_ERROR : GlobalDataKeys.ErrorKeys.LOCAL_CONTENT_ERROR;
			ErrorSystem.RaiseHardError(new IOException(string.Format("Configuration Manager: Got Configuration: {0}: {1}", url, error ?? "no configuration")), errorKey);
			return;
		}

		configurationPath = localPath;
		currentConfiguration = url;

		// The managers keep being built from the configuration in use while an equal one arrives.
		if (force || !config.Equals(configuration))
		{
			Log.Debug("Configuration Manager: Configuration updated from " + url);

			configuration = config;

			configurationUpdated();
		}
		else
		{
			Log.Debug("Configuration Manager: Configuration unchanged from " + url);
		}

		localizationUpdated();
	}

	private bool HasIdentity(string caller)
	{
		if (currentIdentity == null)
		{
			Log.Error("Configuration Manager: " + caller + ": The identity has not been loaded.");
			return false;
		}

		return true;
	}
}
