using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Interop;
using Autodesk.AutoCAD.Runtime;
using Microsoft.Win32;
using SOLNOTIX.Harmony.OpenPluginCommon.R25;
using System;
using System.Linq;

namespace PersonalPreferencesPluginR25
{
    /// <summary>
    /// Profile-switching and registry-path helpers over the AutoCAD COM preferences. The boolean
    /// methods report failure by returning false rather than throwing.
    /// </summary>
    public static class ProfileHelper
    {
        // --------------------------------------------------
        // 1) Creates/Switches to a dummy profile in the
        //    user profile legacy registry tree.
        // --------------------------------------------------
        public static bool SwitchToDummyProfile(string dummyProfileName = SolutionVariables.SOLNOTIX_DUMMY_PROFILE_NAME)
        {
            try
            {
                var profileManager = ((AcadPreferences)Autodesk.AutoCAD.ApplicationServices.Application.Preferences).Profiles;
                profileManager.GetAllProfileNames(out object profileNamesObj);
                string[] allProfiles = (string[])profileNamesObj;

                // The check is case-insensitive, so an existing dummy of any casing is reused. The
                // copy is made only when none exists, so a leftover dummy keeps its old contents.
                if (!allProfiles.Contains(dummyProfileName, StringComparer.OrdinalIgnoreCase))
                {
                    // Copy from *current* active profile
                    string currentProfile = profileManager.ActiveProfile;
                    profileManager.CopyProfile(currentProfile, dummyProfileName);
                }

                // Assigning ActiveProfile makes AutoCAD load that profile.
                profileManager.ActiveProfile = dummyProfileName;
                return true;
            }
            catch (System.Exception)
            {
                return false;
            }
        }

        // --------------------------------------------------
        // 2) Switches *back* to a specified profile name.
        // --------------------------------------------------
        public static bool SwitchBackToProfile(string profileName)
        {
            try
            {
                var profileManager = ((AcadPreferences)Autodesk.AutoCAD.ApplicationServices.Application.Preferences).Profiles;
                profileManager.ActiveProfile = profileName;
                return true;
            }
            catch (System.Exception)
            {
                return false;
            }
        }

        // --------------------------------------------------
        // 3) Deletes the dummy profile, if it exists.
        // --------------------------------------------------
        public static bool DeleteDummyProfile(string dummyProfileName = SolutionVariables.SOLNOTIX_DUMMY_PROFILE_NAME)
        {
            // Fetched outside the try, so a failure here throws instead of returning false.
            var profileManager = ((AcadPreferences)Autodesk.AutoCAD.ApplicationServices.Application.Preferences).Profiles;

            try
            {
                // Delete via the COM interface
                profileManager.GetAllProfileNames(out object profileNamesObj);
                string[] allProfiles = (string[])profileNamesObj;

                if (allProfiles.Contains(dummyProfileName, StringComparer.OrdinalIgnoreCase))
                {
                    profileManager.DeleteProfile(dummyProfileName);
                }
                
                // A dummy that was already absent also counts as success.
                return true;
            }
            catch (System.Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Reads the 'General Configuration' key for the specified profile and loads
        /// its MenuFile and EnterpriseMenuFile values, if present.
        /// </summary>
        /// <param name="profileName">
        /// The name of the profile to inspect/for which menus will be loaded.
        /// </param>
        public static void LoadMainAndEnterpriseCui(string profileName)
        {
            // Obtain the current AutoCAD application
            AcadApplication app = (AcadApplication)Autodesk.AutoCAD.ApplicationServices.Application.AcadApplication;

            // Construct the user-profile registry path
            string keyPath = $@"{SolutionVariables.AUTOCAD_2025_PROFILES_REGKEY}{profileName}\General Configuration";

            // The constant and the profile name are joined with no separator, so the constant must
            // end with a backslash. A missing key loads nothing.
            using (RegistryKey generalConfigKey = Registry.CurrentUser.OpenSubKey(keyPath))
            {
                if (generalConfigKey == null)
                {
                    // No General Configuration key found at this path
                    return;
                }

                // Retrieve MenuFile and EnterpriseMenuFile values
                string enterpriseMenuFile = generalConfigKey.GetValue("EnterpriseMenuFile") as string;
                string menuFile = generalConfigKey.GetValue("MenuFile") as string;

                // Load MenuFile if available
                if (!string.IsNullOrWhiteSpace(menuFile))
                {
                    // Each load fails on its own, so a bad main menu file does not stop the
                    // enterprise one. The main file always loads first.
                    try
                    {
                        app.MenuGroups.Load(menuFile);
                    }
                    catch (System.Exception)
                    {
                    }
                }

                // Load EnterpriseMenuFile if available
                if (!string.IsNullOrWhiteSpace(enterpriseMenuFile))
                {
                    try
                    {
                        app.MenuGroups.Load(enterpriseMenuFile);
                    }
                    catch (System.Exception)
                    {
                    }
                }
            }
        }

        /// <summary>
        /// Unloads only the first group whose name matches case-insensitively. It returns true when
        /// none matches, and false only if a COM call throws.
        /// </summary>
        public static bool TryUnloadMenuGroup(string groupName)
        {
            try
            {
                var acadApp = (AcadApplication)Autodesk.AutoCAD.ApplicationServices.Application.AcadApplication;
                foreach (AcadMenuGroup grp in acadApp.MenuGroups)
                {
                    if (string.Equals(grp.Name, groupName, StringComparison.OrdinalIgnoreCase))
                    {
                        grp.Unload();
                        break;
                    }
                }

                return true; // Not found, or no error => treat as success
            }
            catch
            {
                return false; // Could not unload
            }
        }

        /// <summary>
        /// Returns the path of the active user profile in HKCU,
        /// based on HostApplicationServices.Current.UserRegistryProductRootKey.
        /// </summary>
        /// <returns>
        /// A string like "Software\Autodesk\AutoCAD\R25.0\ACAD-8101:409\Profiles\<ActiveProfileName>",
        /// or empty string if none could be determined.
        /// </returns>
        public static string GetAdskActiveUserProfileRegistryPath()
        {
            // Every failure yields an empty string, never null, so callers can use IsNullOrEmpty
            // or StartsWith directly.
            try
            {
                // 1) Determine the product root key from HostApplicationServices.
                string rootKeyPath = HostApplicationServices.Current.UserRegistryProductRootKey;
                // e.g. "HKEY_CURRENT_USER\Software\Autodesk\AutoCAD\R25.0\ACAD-8101:409"
                if (string.IsNullOrEmpty(rootKeyPath))
                {
                    return string.Empty;
                }

                // Convert .NET registry style path -> "Software\Autodesk\..."
                string baseKeyPath = rootKeyPath.Replace(@"HKEY_CURRENT_USER\", "");

                // 2) Open "Profiles" subkey
                using (RegistryKey profilesKey = Registry.CurrentUser.OpenSubKey($"{baseKeyPath}\\Profiles"))
                {
                    // baseKeyPath has "HKEY_CURRENT_USER\" removed, so it opens relative to HKCU.
                    // A root without that prefix is used unchanged.
                    if (profilesKey == null)
                        return string.Empty;

                    // (Autodesk) The unnamed (default) value in "Profiles" => active profile name
                    string activeProfileName = profilesKey.GetValue(null) as string;
                    // The unnamed value of "Profiles" names the active profile. A missing or
                    // non-string value gives an empty result.
                    if (string.IsNullOrEmpty(activeProfileName))
                        return string.Empty;

                    // Construct the final subkey path
                    return $@"{baseKeyPath}\Profiles\{activeProfileName}";
                }
            }
            catch
            {
                return string.Empty;
            }
        }
    }
}
