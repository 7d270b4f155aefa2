/*
 * Keeps a persistent count in PlayerPrefs under a given key, loading the stored value on first
 * read and saving every increment.
 */
using UnityEngine;
using Utilities;

namespace Utilities {
    public class PlayerPrefCounter
    {
        private readonly string prefKey;
        private int? count;

        public const int INVALID_COUNT_VALUE = -1;

        public PlayerPrefCounter(string prefKey)
        {
            this.prefKey = prefKey;
        }

        public int Count
        {
            get
            {
                // NOTE: this is effectively "lazy instantiation"-type thing.
                if (!count.HasValue)
                {
                    // PlayerPrefs is read only on the thread with this exact name. On other
                    // threads an unloaded count returns INVALID_COUNT_VALUE and stays unloaded, so
                    // a later read on that thread can still load it.
                    if(System.Threading.Thread.CurrentThread.Name == "Galdarix Main Thread")
                    {
                        count = PlayerPrefs.GetInt(prefKey, 0);
                    }
                    else
                    {
                        Log.Error("Utilities.PlayerPrefCounter: Count_get: Count has not been set and we are not on the main thread.");
                        return INVALID_COUNT_VALUE;
                    }
                }

                return count.Value;
            }
        }

        public virtual int IncrementCount()
        {
            // With 4 stored, the first call loads 4, caches and saves 5, and returns 5.
            count = Count + 1;
            PlayerPrefs.SetInt(prefKey, count.Value);
            return count.Value;
        }
    }
}
