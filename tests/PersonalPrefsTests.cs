using System.IO;
using System.Linq;
using Autodesk.AutoCAD.Interop;
using Autodesk.AutoCAD.Runtime;
using Microsoft.Win32;
using PersonalPreferencesPluginR25;
using Xunit;
using AcadApp = Autodesk.AutoCAD.ApplicationServices.Application;
using CoreApp = Autodesk.AutoCAD.ApplicationServices.Core.Application;

namespace SOLNOTIX.Harmony.Tests
{
    public class PersonalPrefsTests : HostTest
    {
        private const string Profiles = @"Software\Autodesk\AutoCAD\R25.0\ACAD-8101:409\Profiles";
        private const string Profile = Profiles + @"\Harmony Test";
        /// <summary>
        /// The export keeps the profile's subkey layout under this key: General, Toolbars, Drawing
        /// Window and Drawing Window\Layout.
        /// </summary>
        private const string Export = @"Software\Cyledor\Harmony\Autodesk\AutoCAD\R25.0\ACAD-8101:409\Prefs";
        private const string ExportCommand = "SOLNOTIX_PERSONALPREFSEXPORT";
        private const string ImportCommand = "SOLNOTIX_PERSONALPREFSIMPORT";

        /// <summary>
        /// Holds the Profiles key's default value from before the test, or null when none was set.
        /// </summary>
        private readonly object previousProfile;

        public PersonalPrefsTests()
        {
            MarkHarmony("1.5.0");
            using (RegistryKey profiles = Registry.CurrentUser.CreateSubKey(Profiles))
            {
                previousProfile = profiles.GetValue(null);
                profiles.SetValue(null, "Harmony Test");
            }
            Set(Profile + @"\General", "Scrollbars", 1);
            // Unlisted is not among the exported names, so the export test can show that only a
            // fixed list of values is copied.
            Set(Profile + @"\General", "Unlisted", 5);
            Set(Profile + @"\Toolbars", "LargeButtons", 0);
            Set(Profile + @"\Drawing Window", "ScrollBars", 1);
            Set(Profile + @"\Drawing Window\Layout", "Tabs", 1);
        }

        public override void Dispose()
        {
            MarkHarmony(null);
            Registry.CurrentUser.DeleteSubKeyTree(Profile, false);
            Registry.CurrentUser.DeleteSubKeyTree(@"Software\Cyledor", false);
            // A null previous value means no profile was active, so the default value is removed;
            // false keeps that from throwing if it is already gone.
            using (RegistryKey profiles = Registry.CurrentUser.CreateSubKey(Profiles))
                if (previousProfile == null)
                    profiles.DeleteValue("", false);
                else
                    profiles.SetValue(null, previousProfile);
            base.Dispose();
        }

        private static void Set(string key, string name, object value)
        {
            using (RegistryKey registryKey = Registry.CurrentUser.CreateSubKey(key))
                registryKey.SetValue(name, value);
        }

        private static object Get(string key, string name)
        {
            // Gives null for a missing key or value, which the tests use to see that nothing was
            // written.
            using (RegistryKey registryKey = Registry.CurrentUser.OpenSubKey(key))
                return registryKey?.GetValue(name);
        }

        /// <summary>
        /// Host.Main receives the plugin assembly's path and the command name; input supplies the
        /// answers to its prompts.
        /// </summary>
        private static string RunCommand(string command, string input = "") =>
            Run(() => Host.Main(new[] { typeof(PersonalPrefsHandler).Assembly.Location, command }), input);

        [Theory]
        [InlineData("No\n", "Export cancelled.", 1)]
        [InlineData("", "Export cancelled.", 1)]
        [InlineData("yes\n", "Personal preferences export complete.", 2)]
        public void ExportCopiesTheListedValuesAndAsksBeforeReplacingThem(string answer, string message, int exported)
        {
            // The first export finds no earlier export and completes without asking.
            Assert.Contains("Personal preferences export complete.", RunCommand(ExportCommand));
            Assert.Equal(1, Get(Export + @"\General", "Scrollbars"));
            Assert.Null(Get(Export + @"\General", "Unlisted"));
            Assert.Null(Get(Export + @"\General", "ToolTips"));
            Assert.Equal(0, Get(Export + @"\Toolbars", "LargeButtons"));
            Assert.Equal(1, Get(Export + @"\Drawing Window", "ScrollBars"));
            Assert.Equal(1, Get(Export + @"\Drawing Window\Layout", "Tabs"));

            Set(Profile + @"\General", "Scrollbars", 2);
            // Changing the source from 1 to 2 makes the second export ask first. No, or an empty
            // answer taking the default No, cancels and leaves 1; a lower-case yes overwrites it
            // with 2.
            string output = RunCommand(ExportCommand, answer);

            Assert.Contains("Overwrite? [Yes/No] <No>:", output);
            Assert.Contains(message, output);
            Assert.Equal(exported, Get(Export + @"\General", "Scrollbars"));
        }

        [Fact]
        public void ImportWritesTheExportBackThroughTheDummyProfile()
        {
            // An import with no export to read from reports a failure.
            Assert.Contains("Personal preferences import failed.", RunCommand(ImportCommand));
            RunCommand(ExportCommand);
            Set(Profile + @"\General", "Scrollbars", 2);
            Set(Profile + @"\Drawing Window\Layout", "Tabs", 0);

            Assert.Contains("Personal preferences import complete.", RunCommand(ImportCommand));

            Assert.Equal(1, Get(Profile + @"\General", "Scrollbars"));
            Assert.Equal(1, Get(Profile + @"\Drawing Window\Layout", "Tabs"));
            Assert.Equal("Harmony Test", Get(Profiles, null));
            Assert.Null(Registry.CurrentUser.OpenSubKey(Profiles + @"\SOLNOTIX_TempProfile_PrefsSync"));
            // Afterwards Harmony Test is active again, SOLNOTIX_TempProfile_PrefsSync no longer
            // exists, and CMDECHO, FILEDIA and CMDDIA are each 1.
            Assert.Equal(new object[] { 1, 1, 1 }, new[] { "CMDECHO", "FILEDIA", "CMDDIA" }.Select(CoreApp.GetSystemVariable));
        }

        [Theory]
        [InlineData(ExportCommand)]
        [InlineData(ImportCommand)]
        public void WithoutHarmonyTheCommandsOnlyShowTheirAlert(string command)
        {
            Set(Export + @"\General", "Scrollbars", 9);
            MarkHarmony("1.4.0");

            // Version 1.4.0 is below the minimum, so the command prints only the alert and writes
            // to neither the profile nor the export, whose 9 stays.
            Assert.Equal("Please ensure Harmony 1.5.0 (or newer) is installed.", RunCommand(command).Trim());
            Assert.Equal(1, Get(Profile + @"\General", "Scrollbars"));
            Assert.Equal(9, Get(Export + @"\General", "Scrollbars"));
        }

        [Fact]
        public void DisplaySettingsHelperSetsTheFiveColours()
        {
            AcadPreferencesDisplay display = ((AcadApplication)AcadApp.AcadApplication).Preferences.Display;

            DisplaySettingsHelper.SetTextWindowBackgroundColor(16777215u);
            DisplaySettingsHelper.SetBackgroundColor(3355443);
            DisplaySettingsHelper.SetLayoutBackgroundColor(8421504L);
            DisplaySettingsHelper.SetXhairPickboxEtcColor("65280");
            // The helpers take a uint, an int, a long and strings: the numeric string 65280 is
            // applied, while red leaves the layout crosshair colour at 0.
            DisplaySettingsHelper.SetLayoutXhairPickBoxEtcColor("red");

            Assert.Equal(new uint[] { 16777215, 3355443, 8421504, 65280, 0 }, new[] {
                display.TextWinBackgrndColor, display.GraphicsWinModelBackgrndColor, display.GraphicsWinLayoutBackgrndColor,
                display.ModelCrosshairColor, display.LayoutCrosshairColor });
        }

        [Fact]
        public void ProfileMenusAreLoadedAndUnloadedByName()
        {
            string menu = Path.Combine(Folder, "Harmony.cuix");
            File.WriteAllText(menu, "<menu />");
            Set(Profile + @"\General Configuration", "MenuFile", menu);
            Set(Profile + @"\General Configuration", "EnterpriseMenuFile", Path.Combine(Folder, "Missing.cuix"));
            AcadMenuGroups groups = ((AcadApplication)AcadApp.AcadApplication).MenuGroups;

            // MenuFile names an existing file, which loads as group Harmony; the missing
            // EnterpriseMenuFile adds no group and causes no failure.
            ProfileHelper.LoadMainAndEnterpriseCui("Harmony Test");
            Assert.Equal(new[] { "Harmony" }, groups.Cast<AcadMenuGroup>().Select(g => g.Name));

            // Unloading by HARMONY removes the group named Harmony, so names match regardless of
            // case; DMS, which was never loaded, also gives true.
            Assert.True(ProfileHelper.TryUnloadMenuGroup("HARMONY"));
            Assert.Empty(groups);
            Assert.True(ProfileHelper.TryUnloadMenuGroup("DMS"));
        }
    }
}
