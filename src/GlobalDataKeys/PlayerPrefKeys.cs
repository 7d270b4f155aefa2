namespace GlobalDataKeys
{
    /// <summary>
    /// Strings that are used as reference points in PlayerPrefs
    /// </summary>
    public static class PlayerPrefKeys
    {
    	// Dirty bit for determining whether file cache and manifest parsing is needed
        public static readonly string FILE_CACHE_DIRTY_BIT = "fileCacheDirty";

        // Used to check if this version is the first time app has run
        public static readonly string APP_VERSION_KEY = "appVersion";

        // Used to get the list of user selected favourites
        public static readonly string FAVOURITES_KEY = "favourites";

        // Used to check whether debug menu should be enabled
        public static readonly string DEBUG_KEY = "debugmenu";

        // Used to check whether app is allowed to use gps to enhance server side image target filtering
        public static readonly string ALLOW_GPS_KEY = "allowGPS";

        // Used to check whether the app has run before
        public static readonly string FIRST_RUN_KEY = "firstRun";
    }
}
