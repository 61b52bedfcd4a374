/*
 * Holds the fixed list of profile subkeys and value names that the export copies, one RegistryItem
 * per entry, which ExportSettingsApplier reads in order.
 */
using System.Collections.Generic;

namespace PersonalPreferencesPluginR25
{
    /// <summary>
    /// Entries with value names copy just those values. "Drawing Window" has none, so its
    /// ValueNames is null and the whole subkey is copied.
    /// </summary>
    public static class RegistryKeysList
    {
        /// <summary>
        /// Provides a list of user-profile subkeys/values 
        /// to copy for export, purely as static data.
        /// </summary>
        public static readonly List<RegistryItem> ItemsToExport = new List<RegistryItem>
        {
            new RegistryItem("General",         "Scrollbars"),
            new RegistryItem("Toolbars",        "LargeButtons"),
            new RegistryItem("General",         "ToolTips"),
            new RegistryItem("Toolbars",        "ToolTips"),
            new RegistryItem("Toolbars",        "ShowShortcuts"),
            new RegistryItem("Toolbars",        "ShowExtended"),
            new RegistryItem("Toolbars",        "ExtendAfter"),
            new RegistryItem("General Configuration", "ROLLOVERTIPS"),
            new RegistryItem("Command Line Windows",  "TextWindow.BackColor"),
            new RegistryItem("Drawing Window")
        };
    }
}
