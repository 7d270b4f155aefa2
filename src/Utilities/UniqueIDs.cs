namespace Utilities
{
    /// <summary>
    /// File that contains information about the unique ids of the device
    /// </summary>
    public class UniqueIDs
    {
        /// <summary>
        /// Both ids are read from the native plugin on every access. Nothing is cached in this
        /// class.
        /// </summary>
        private static INativePluginBindings plugins = PluginFactory.UtilityPlugins;

        /// <summary>
        /// Unique id that is same across all apps from the same vendor
        /// </summary>
        public static string VendorID { get { return plugins.VendorID; } }

        /// <summary>
        /// Advertising id of the device.
        /// </summary>
        public static string AdvertiserID { get { return plugins.AdvertiserID; } }
    }
}
