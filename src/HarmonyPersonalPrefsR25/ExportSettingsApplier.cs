/*
 * Copies a chosen set of values from the active AutoCAD user profile in HKCU into a per-version
 * Prefs key under the Harmony registry path. It builds that path from the profile path that
 * ProfileHelper returns. It asks before replacing an existing export and deletes the old tree when
 * the answer is Yes. It then runs CopyRegistryItem for every entry of
 * RegistryKeysList.ItemsToExport. Each outcome, including a caught exception, is reported on the
 * command line.
 */
using Autodesk.AutoCAD.ApplicationServices.Core;
using Autodesk.AutoCAD.EditorInput;
using Microsoft.Win32;
using SOLNOTIX.Harmony.OpenPluginCommon.R25;
using System;

namespace PersonalPreferencesPluginR25
{
    public static class ExportSettingsApplier
    {
        public static void Export()
        {
            var ed = Application.DocumentManager.MdiActiveDocument.Editor;

            try
            {
                // 1. Retrieve active user profile path from HKCU
                string userRegPath = ProfileHelper.GetAdskActiveUserProfileRegistryPath();
                // An empty path means ProfileHelper could not read the product root key or the
                // active profile name, so there is nothing to copy from.
                if (string.IsNullOrEmpty(userRegPath))
                {
                    ed.WriteMessage("\nAutodesk User Profile not found.");
                    return;
                }

                // 2a. Strip the "Software\Autodesk\AutoCAD\" prefix
                string tail = userRegPath.StartsWith(@"Software\Autodesk\AutoCAD\")
                    ? userRegPath.Substring(@"Software\Autodesk\AutoCAD\".Length)
                    : userRegPath;

                // 2b. Cut off at "\Profiles\"
                int idx = tail
                    .IndexOf(@"\Profiles\", StringComparison.OrdinalIgnoreCase);

                // For "Software\Autodesk\AutoCAD\R25.0\ACAD-8101:409\Profiles\X" the tail becomes
                // "R25.0\ACAD-8101:409"; when the marker is missing or sits at index 0, the whole
                // tail is kept.
                if (idx > 0)
                {
                    tail = tail.Substring(0, idx);
                }

                // Construct our new destination path under Harmony
                string exportRegPath = $"{SolutionVariables.HARMONY_KEYPATH}\\Autodesk\\AutoCAD\\{tail}\\Prefs\\";

                // -- Check if our export path already exists --
                using (RegistryKey exports = Registry.CurrentUser.OpenSubKey(exportRegPath))
                {
                    if (exports != null)
                    {
                        // Ask: Overwrite or not
                        var pko = new PromptKeywordOptions(
                            "\nPersonal preferences already exist. Overwrite? [Yes/No] <No>: "
                        );
                        pko.Keywords.Add("Yes");
                        pko.Keywords.Add("No");
                        pko.Keywords.Default = "No";

                        // Any status other than OK, or any keyword other than Yes, stops the
                        // export before anything is deleted. This includes the default No that
                        // Enter returns.
                        var promptResult = ed.GetKeywords(pko);

                        // Check result
                        if (promptResult.Status != PromptStatus.OK || promptResult.StringResult != "Yes")
                        {
                            ed.WriteMessage("\nExport cancelled.");
                            return;
                        }

                        // The user answered "Yes" => Delete the existing
                        // subtree in HKCU so we do a full overwrite.
                        Registry.CurrentUser.DeleteSubKeyTree(exportRegPath, throwOnMissingSubKey: false);
                    }
                }

                // 3. Open the source (Autodesk user profile)
                using (RegistryKey userProfileKey = Registry.CurrentUser.OpenSubKey(userRegPath))
                // 4. Create/Open the destination exports key
                using (RegistryKey exportsKey = Registry.CurrentUser.CreateSubKey(exportRegPath))
                {
                    if (userProfileKey == null)
                    {
                        ed.WriteMessage("\nAutodesk User Profile not found.");
                        return;
                    }

                    // 5. Copy each item from RegistryKeysList
                    foreach (var item in RegistryKeysList.ItemsToExport)
                    {
                        // Items that name values copy only those values, while the "Drawing
                        // Window" item names none and is copied whole with its subkeys. Repeated
                        // subkeys such as "Toolbars" are reopened for each item, so their values
                        // accumulate in one target key.
                        RegistryHelper.CopyRegistryItem(userProfileKey, exportsKey, item);
                    }

                    ed.WriteMessage("\nPersonal preferences export complete.");
                }
            }
            catch (Exception ex)
            {
                ed.WriteMessage($"\nError: {ex.Message}");
            }
        }
    }
}
