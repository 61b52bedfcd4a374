using System.Collections.Generic;

namespace PersonalPreferencesPluginR25
{
    public class RegistryItem
    {
        public string SubKeyPath { get; set; }
        public List<string> ValueNames { get; set; }

        /// <summary>
        /// Constructor:
        ///  - subKeyPath: The subkey path to open
        ///  - valueNames: If present, only those values are copied.
        ///                If empty, the entire subkey is copied recursively.
        /// </summary>
        public RegistryItem(string subKeyPath, params string[] valueNames)
        {
            SubKeyPath = subKeyPath;
            // Null and empty both store null, so the constructor never leaves an empty list.
            // CopyRegistryItem treats null as copy the whole subkey.
            ValueNames = (valueNames != null && valueNames.Length > 0)
                ? new List<string>(valueNames)
                : null;  // null => copy entire subkey
        }
    }
}
