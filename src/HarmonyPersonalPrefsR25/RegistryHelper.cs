using Microsoft.Win32;
using System;

namespace PersonalPreferencesPluginR25
{
    /// <summary>
    /// Copies values and subkeys between registry roots. Copies merge into the target: same-named
    /// values are overwritten, and anything present only in the target is left alone.
    /// </summary>
    public static class RegistryHelper
    {
        /// <summary>
        /// Copies one registry item from source to target.
        /// If item.ValueNames is null => entire subkey is copied recursively.
        /// Otherwise => only copy the named values (skips subkeys).
        /// </summary>
        public static void CopyRegistryItem(
            RegistryKey sourceRoot,
            RegistryKey targetRoot,
            RegistryItem item
        )
        {
            // A missing source subkey copies nothing and creates no target key.
            using (RegistryKey sourceKey = sourceRoot.OpenSubKey(item.SubKeyPath))
            {
                if (sourceKey == null)
                {
                    return;
                }

                // CreateSubKey opens the key if it already exists, so unlisted target values
                // survive.
                using (RegistryKey targetKey = targetRoot.CreateSubKey(item.SubKeyPath))
                {
                    // If ValueNames is null => copy entire subkey
                    if (item.ValueNames == null || item.ValueNames.Count == 0)
                    {
                        CopyEntireKey(sourceKey, targetKey);
                        return;
                    }

                    // Otherwise => copy only listed values
                    foreach (string valueName in item.ValueNames)
                    {
                        // GetValue returns null for an absent name, so a listed value missing in
                        // the source is skipped and any target copy is kept.
                        object valueData = sourceKey.GetValue(valueName);
                        if (valueData != null)
                        {
                            // Passing the source kind keeps types such as ExpandString or Binary,
                            // which SetValue would otherwise infer from the object's type.
                            RegistryValueKind kind = sourceKey.GetValueKind(valueName);
                            targetKey.SetValue(valueName, valueData, kind);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Recursively copies ALL values & subkeys from sourceKey to targetKey.
        /// </summary>
        private static void CopyEntireKey(RegistryKey sourceKey, RegistryKey targetKey)
        {
            // Copy all values in sourceKey
            foreach (string name in sourceKey.GetValueNames())
            {
                object data = sourceKey.GetValue(name);
                RegistryValueKind kind = sourceKey.GetValueKind(name);
                targetKey.SetValue(name, data, kind);
            }

            // Recursively copy subkeys
            foreach (string subName in sourceKey.GetSubKeyNames())
            {
                using (RegistryKey sourceSub = sourceKey.OpenSubKey(subName))
                {
                    // A subkey that opens as null is skipped, and its siblings are still copied.
                    if (sourceSub == null)
                        continue;

                    using (RegistryKey targetSub = targetKey.CreateSubKey(subName))
                    {
                        if (targetSub == null)
                            continue;

                        CopyEntireKey(sourceSub, targetSub);
                    }
                }
            }
        }

        /// <summary>
        /// Copies *everything* under the exported root
        /// to the target profile location.
        /// </summary>
        public static bool CopyKeysFromOriginalExport(
            string exportedRoot,
            string targetProfileRoot)
        {
            // Any exception, including one partway through the copy, returns false. Keys already
            // written stay in place.
            try
            {
                // Both paths are relative to HKEY_CURRENT_USER.
                using (RegistryKey source = Registry.CurrentUser.OpenSubKey(exportedRoot))
                {
                    if (source == null)
                    {
                        return false;
                    }

                    // Create (or open) the target path
                    using (RegistryKey targetKey = Registry.CurrentUser.CreateSubKey(targetProfileRoot))
                    {
                        if (targetKey == null)
                        {
                            return false;
                        }

                        CopyKeyRecursive(source, targetKey);
                        return true;
                    }
                }
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Recursively copies sub‑keys and values from a source registry key to a destination registry key.
        /// </summary>
        /// <param name="source">The source registry key from which to copy.</param>
        /// <param name="destination">The destination registry key to which values will be copied.</param>
        private static void CopyKeyRecursive(RegistryKey source, RegistryKey destination)
        {
            // Copy all values in the current key
            foreach (string valueName in source.GetValueNames())
            {
                object valueData = source.GetValue(valueName);
                RegistryValueKind kind = source.GetValueKind(valueName);
                destination.SetValue(valueName, valueData, kind);
            }

            // Recursively copy subkeys
            foreach (string subKeyName in source.GetSubKeyNames())
            {
                // The destination subkey is created before the source check, so it can exist empty
                // when the source fails to open.
                using (RegistryKey sourceSubKey = source.OpenSubKey(subKeyName))
                using (RegistryKey destinationSubKey = destination.CreateSubKey(subKeyName))
                {
                    if (sourceSubKey != null && destinationSubKey != null)
                    {
                        CopyKeyRecursive(sourceSubKey, destinationSubKey);
                    }
                }
            }
        }

    }
}
