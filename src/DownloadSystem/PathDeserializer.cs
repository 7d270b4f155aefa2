/*
 * Expands placeholders in a URL by replacing each key with the device path its function returns.
 * The functions run on every call, so the current path is always used.
 */
using System;
using System.Collections.Generic;
using Utilities;

namespace DownloadSystem
{
    public static class PathDeserializer
    {
        private static readonly Dictionary<string, Func<string>> pathReplacementDictionary = new Dictionary
            <string, Func<string>>
            {
                {"#Sideloaded", () => Utilities.DeviceData.ApplicationCachePath},
                {"#StreamingAssets", () => Utilities.DeviceData.StreamingAssetsPath},
            };

        public static string Deserialize(string url)
        {
            foreach (KeyValuePair<string, Func<string>> kvp in pathReplacementDictionary)
            {
                url = url.Replace(kvp.Key, kvp.Value());
            }
            return url;
        }
    }
}
