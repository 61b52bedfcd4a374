/*
 * Registers two AutoCAD commands that first confirm the Harmony desktop is installed and then hand
 * off to the export or import routine. With CommandFlags.Session they run in the application
 * context rather than in a single document's.
 */
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.Runtime;
using SOLNOTIX.Harmony.OpenPluginCommon.R25;
using SOLNOTIX.Harmony.OpenPluginCommon.R24;

namespace PersonalPreferencesPluginR25
{
    public class PersonalPrefsHandler
    {
        // --------------------------------------------------------------------
        // COMMAND: SOLNOTIX_PERSONALPREFSEXPORT
        // --------------------------------------------------------------------
        [CommandMethod("SOLNOTIX_PERSONALPREFSEXPORT", CommandFlags.Session)]
        public void SOLNOTIX_PersonalPrefsExport()
        {
            // Ensure Harmony is installed
            var checker = new HarmonyVersionChecker();
            // When the check fails, an alert dialog is shown and nothing is read from or written
            // to the registry.
            if (!checker.IsHarmonyDesktopInstalled())
            {
                Application.ShowAlertDialog("Please ensure Harmony 1.5.0 (or newer) is installed.");
                return;
            }
            ExportSettingsApplier.Export();
        }

        // --------------------------------------------------------------------
        // COMMAND: SOLNOTIX_PERSONALPREFSIMPORT
        // --------------------------------------------------------------------
        [CommandMethod("SOLNOTIX_PERSONALPREFSIMPORT", CommandFlags.Session)]
        public void SOLNOTIX_PersonalPrefsImport()
        {
            // Ensure Harmony is installed
            var checker = new HarmonyVersionChecker();
            // The same check guards the import, so this command never switches profiles unless
            // Harmony is present.
            if (!checker.IsHarmonyDesktopInstalled())
            {
                Application.ShowAlertDialog("Please ensure Harmony 1.5.0 (or newer) is installed.");
                return;
            }
            ImportSettingsApplier.Import();
        }
    }
}
