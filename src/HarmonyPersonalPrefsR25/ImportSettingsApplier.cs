/*
 * Writes a previously exported Prefs tree back into the active AutoCAD user profile. It saves
 * CMDECHO, FILEDIA and CMDDIA and sets them to 0. It then switches to a temporary profile, so the
 * real profile is inactive while its registry keys are overwritten, and copies the whole export
 * tree over it. Afterwards it unloads the DMS menu group, returns to the original profile and
 * deletes the temporary one. The finally block restores the three system variables.
 */
using Autodesk.AutoCAD.ApplicationServices.Core;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Interop;
using Microsoft.Win32;
using SOLNOTIX.Harmony.OpenPluginCommon.R25;
using System;

namespace PersonalPreferencesPluginR25
{
    public static class ImportSettingsApplier
    {
        public static void Import()
        {
            var ed = Application.DocumentManager.MdiActiveDocument.Editor;

            // These are read before the try so that the finally block can restore them even if a
            // later step throws.
            object originalCmdEcho = Application.GetSystemVariable("CMDECHO");
            object originalFileDia = Application.GetSystemVariable("FILEDIA");
            object originalCmdDia = Application.GetSystemVariable("CMDDIA");
            try
            {
                string originalProfile = ((AcadPreferences)Autodesk.AutoCAD.ApplicationServices.Application.Preferences).Profiles.ActiveProfile;
                // 1. Retrieve active user profile path from HKCU
                string userRegPath = ProfileHelper.GetAdskActiveUserProfileRegistryPath();

                // 2a. Strip the "Software\Autodesk\AutoCAD\" prefix
                string tail = userRegPath.StartsWith(@"Software\Autodesk\AutoCAD\")
                    ? userRegPath.Substring(@"Software\Autodesk\AutoCAD\".Length)
                    : userRegPath;

                // 2b. Cut off at "\Profiles\"
                string versionAndLocalization = string.Empty;
                int idx = tail
                    .IndexOf(@"\Profiles\", StringComparison.OrdinalIgnoreCase);

                // The path rule is the same as in the export, but if the marker is absent or at
                // index 0 this segment stays empty.
                if (idx > 0)
                {
                    versionAndLocalization = tail.Substring(0, idx);
                }

                // Builds: Software\Cyledor\Harmony\Autodesk\AutoCAD\R25.0\ACAD-8101:409\Prefs\
                string subKeyPath = $"{SolutionVariables.HARMONY_KEYPATH}\\Autodesk\\AutoCAD\\{versionAndLocalization}\\Prefs\\";
                Application.SetSystemVariable("CMDECHO", 0);
                Application.SetSystemVariable("FILEDIA", 0);
                Application.SetSystemVariable("CMDDIA", 0);
                ProfileHelper.SwitchToDummyProfile(SolutionVariables.SOLNOTIX_DUMMY_PROFILE_NAME);
                // Everything under the export key is copied, not only the listed items. The call
                // returns false when that key does not exist or the copy throws.
                bool imported = RegistryHelper.CopyKeysFromOriginalExport(subKeyPath, userRegPath);

                // Unload the 'behind the scenes' DMS menu group.
                ProfileHelper.TryUnloadMenuGroup("DMS");

                ProfileHelper.SwitchBackToProfile(originalProfile);
                ProfileHelper.DeleteDummyProfile(SolutionVariables.SOLNOTIX_DUMMY_PROFILE_NAME);
                ed.WriteMessage(imported ? "\nPersonal preferences import complete." : "\nPersonal preferences import failed.");
            }
            catch (Exception)
            {
            }
            finally
            {
                Application.SetSystemVariable("CMDECHO", originalCmdEcho);
                Application.SetSystemVariable("FILEDIA", originalFileDia);
                Application.SetSystemVariable("CMDDIA", originalCmdDia);
            }

        }
    }
}
