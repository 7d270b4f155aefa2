using UnityEngine;

/// <summary>
/// An interface for the primary plugin manager.
/// </summary>
public abstract class NativePluginBindingsBase {
	
	/// <summary>
	/// Gets or sets the Unity message target.
	/// </summary>
	/// <value>The Unity message target.</value>
	public abstract GameObject UnityMessageTarget {
		// Implementations receive native plugin callbacks through this object.
		get;
		set;
	}

    /// <summary>
    /// Gets the path to the streaming assets.
    /// </summary>
    /// <value>The streaming assets path.</value>
    public virtual string StreamingAssetsPath
    {
        // On Android this path points inside the APK, so it is not a plain file-system directory.
        get { return Application.streamingAssetsPath; }
    }

    /// <summary>
    /// Gets the path to the application cache (i.e. ~/Library on iOS).
    /// </summary>
    /// <value>The application cache path.</value>
    public virtual string ApplicationCachePath
    {
        // On Android the persistent data path is used as the cache location.
        get { return Application.persistentDataPath; }
    }

    /// <summary>
    /// Determines whether or not camera permissions are granted. 
    /// </summary>
    /// <returns><c>true</c>, if camera video permission was gotten, <c>false</c> otherwise.</returns>
    /// <param name="ask">If set to <c>true</c> ask.</param>
    public virtual bool GetCameraVideoPermission(bool ask)
    {
        // The base implementation always reports the permission as granted and ignores ask.
        return true;
    }

    /// <summary>
    /// Requests the location permission which is needed for fetching the location.
    /// </summary>
    /// <param name="alwaysOn">If set to <c>true</c> always on. E.g. in background.</param>
    public virtual void RequestLocationPermission (bool alwaysOn) {}

    /// <summary>
    /// Performs platform-specific shutdown process. 
    /// </summary>
    public virtual void Shutdown() {}
}
