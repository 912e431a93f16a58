/*
 * Supplies an identifier for this install. It is kept in RuntimePreferences, and on a read that
 * finds no stored value it is created as a random GUID in 32-hex-digit form and saved at once. The
 * cached copy is tied to the storage namespace it came from, so changing
 * RuntimePreferences.StorageNamespace makes the next read load or create the value there.
 */
using System;
using UnityEngine;

namespace CallaDex.Core
{
    public static class InstallId
    {
        public const string PreferencesKey = "dravivan.install_id";

        private static string cached;
        private static string cachedNamespace;

        public static string Value
        {
            get
            {
                if (!string.IsNullOrEmpty(cached) && cachedNamespace == RuntimePreferences.StorageNamespace)
                    return cached;
                var value = RuntimePreferences.GetString(PreferencesKey, "").Trim();
                if (value.Length == 0)
                {
                    value = Guid.NewGuid().ToString("N");
                    RuntimePreferences.SetString(PreferencesKey, value);
                    RuntimePreferences.Save();
                }
                cached = value;
                cachedNamespace = RuntimePreferences.StorageNamespace;
                return cached;
            }
        }

        // Calling Reset(keepStored: false) deliberately creates a fresh install.
        public static void Reset(bool keepStored = false)
        {
            // Dropping the cache alone forces a reread; with keepStored true, that reread returns
            // the same stored value.
            cached = null;
            if (keepStored) return;
            RuntimePreferences.DeleteKey(PreferencesKey);
            RuntimePreferences.Save();
        }

        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
        private static void ClearCache() => cached = cachedNamespace = null;
    }
}
