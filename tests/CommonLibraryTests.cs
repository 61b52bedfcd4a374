/*
 * Checks the R24 common library helpers in isolation. It covers the mapping from Autodesk product
 * codes to releases, registry keys and product codes, the Harmony version and profile checks, the
 * playlist search and the copy into staging. Each test gets a fresh temporary folder from
 * HostTest, builds the files or HKCU keys it needs, and removes those keys in finally blocks. One
 * test assigns a static SolutionVariables path, which stays set for any later test in the run.
 */
using System.IO;
using Microsoft.Win32;
using SOLNOTIX.Harmony.OpenPluginCommon.R24;
using Xunit;

namespace SOLNOTIX.Harmony.Tests
{
    public class CommonLibraryTests : HostTest
    {
        [Theory]
        [InlineData(SolutionVariables.AUTOCAD_2025_PRODUCT_CODE, "AutoCAD", SolutionVariables.AUTOCAD_2025_PROFILES_REGKEY)]
        [InlineData(SolutionVariables.CIVIL3D_2025_PRODUCT_CODE, "Civil3D", SolutionVariables.CIVIL3D_2025_PROFILES_REGKEY)]
        [InlineData(SolutionVariables.AUTOCAD_2024_PRODUCT_CODE, "AutoCAD", SolutionVariables.AUTOCAD_2024_PROFILES_REGKEY)]
        [InlineData(SolutionVariables.CIVIL3D_2024_PRODUCT_CODE, "Civil3D", SolutionVariables.CIVIL3D_2024_PROFILES_REGKEY)]
        [InlineData(SolutionVariables.AUTOCAD_2023_PRODUCT_CODE, "AutoCAD", SolutionVariables.AUTOCAD_2023_PROFILES_REGKEY)]
        [InlineData(SolutionVariables.CIVIL3D_2023_PRODUCT_CODE, "Civil3D", SolutionVariables.CIVIL3D_2023_PROFILES_REGKEY)]
        [InlineData(SolutionVariables.AUTOCAD_2022_PRODUCT_CODE, "AutoCAD", SolutionVariables.AUTOCAD_2022_PROFILES_REGKEY)]
        [InlineData(SolutionVariables.CIVIL3D_2022_PRODUCT_CODE, "Civil3D", SolutionVariables.CIVIL3D_2022_PROFILES_REGKEY)]
        public void RegistryToolsMapEachReleaseAndProduct(string productCode, string product, string profilesKey)
        {
            // The expected release is the first five characters of each product code, checked for
            // 2022 to 2025 of both products.
            Assert.Equal(productCode.Substring(0, 5), RegistryTools.DetermineAutodeskVersion(productCode));
            // The PROFILES_REGKEY constants end in a backslash that
            // DetermineAutodeskVersionAndProduct does not return, so one is appended before
            // comparing.
            Assert.Equal(profilesKey, RegistryTools.DetermineAutodeskVersionAndProduct(productCode, product) + "\\");
            // For both product names the registry product code is expected to be the product code
            // passed in, unchanged.
            Assert.Equal(productCode, RegistryTools.DetermineAutodeskRegistryProductCode(productCode, product));
        }

        [Fact]
        public void RegistryToolsGiveEmptyForAnUnknownRelease()
        {
            // R23.1 is not a known release, so each of the three lookups answers with an empty
            // string rather than throwing.
            Assert.Equal(string.Empty, RegistryTools.DetermineAutodeskVersion("R23.1"));
            Assert.Equal(string.Empty, RegistryTools.DetermineAutodeskVersionAndProduct("R23.1\\ACAD-4101:409", "AutoCAD"));
            Assert.Equal(string.Empty, RegistryTools.DetermineAutodeskRegistryProductCode("R23.1\\ACAD-4101:409", "Civil3D"));
        }

        [Theory]
        [InlineData(SolutionVariables.AUTOCAD_2025_PRODUCT_CODE, "ACAD-")]
        [InlineData("R25.0\\Civil3D", "ACAD-8100:409")]
        [InlineData("R24.3\\Civil3D-7100:409", "ACAD-7100:409")]
        [InlineData("R24.2\\Civil3D-6100:409", "ACAD-6100:409")]
        [InlineData("R24.1\\Civil3D-5100:409", "ACAD-5100:409")]
        [InlineData(SolutionVariables.AUTOCAD_2022_PRODUCT_CODE, "ACAD-5101:409")]
        [InlineData("R23.1\\ACAD-4101:409", "")]
        public void DetermineAutodeskProductGivesEachProductItsOwnCode(string versionAndProduct, string product)
        {
            // The second argument is the expected result. Civil3D inputs map to the ACAD code with
            // the same digits: R24.2\Civil3D-6100:409 gives ACAD-6100:409, and R25.0\Civil3D,
            // which names no digits, gives ACAD-8100:409.
            Assert.Equal(product, RegistryTools.DetermineAutodeskProduct(versionAndProduct));
        }

        [Theory]
        [InlineData("1.4.9", false)]
        [InlineData("1.5.0", true)]
        [InlineData("2.0.1", true)]
        [InlineData(null, false)]
        public void HarmonyVersionCheckerWantsAtLeast150(string installed, bool expected)
        {
            // MarkHarmony stores the version in the registry, or deletes it for null, so the null
            // row checks the not-installed case. 1.5.0 is the lowest version accepted: 1.4.9 fails
            // and 2.0.1 passes.
            MarkHarmony(installed);
            try
            {
                Assert.Equal(expected, new HarmonyVersionChecker().IsHarmonyDesktopInstalled());
            }
            finally
            {
                MarkHarmony(null);
            }
        }

        [Fact]
        public void HarmonyPlaylistCheckerLooksInTheFolderThenItsParents()
        {
            string project = Directory.CreateDirectory(Path.Combine(Folder, "project")).FullName;
            string drawings = Directory.CreateDirectory(Path.Combine(project, "drawings")).FullName;
            string paused = Directory.CreateDirectory(Path.Combine(Folder, "paused")).FullName;
            string playlist = Path.Combine(project, SolutionVariables.HARMONY_PLAYLIST);
            File.WriteAllText(playlist, "<playlist />");
            File.WriteAllText(Path.Combine(paused, SolutionVariables.HARMONY_PLAYLIST_PAUSE), "<playlist />");

            Assert.Equal(playlist, HarmonyPlaylistChecker.CheckForPlaylist(project));
            // drawings has no playlist of its own, so the search climbs to its parent and returns
            // the full path found in project.
            Assert.Equal(playlist, HarmonyPlaylistChecker.CheckForPlaylist(drawings));
            // A folder holding only the pause file gives back that file's name, not its full path.
            Assert.Equal(SolutionVariables.HARMONY_PLAYLIST_PAUSE, HarmonyPlaylistChecker.CheckForPlaylist(paused));
            // Neither Folder nor anything above it holds a playlist, so the result is empty; the
            // project folder below Folder is never searched.
            Assert.Equal(string.Empty, HarmonyPlaylistChecker.CheckForPlaylist(Folder));
        }

        [Fact]
        public void PlaylistStagerCopiesThePlaylistIntoTheStagingFolder()
        {
            string playlist = Path.Combine(Folder, SolutionVariables.HARMONY_PLAYLIST);
            File.WriteAllText(playlist, "<playlist />");
            // The staging folder does not exist yet, so the copy has to create it.
            SolutionVariables.PLAYLIST_STAGING_LOCATION = Path.Combine(Folder, "staging");

            Assert.True(PlaylistStager.CopyPlaylistToStaging(playlist));
            Assert.Equal("<playlist />", File.ReadAllText(Path.Combine(SolutionVariables.PLAYLIST_STAGING_LOCATION, SolutionVariables.HARMONY_PLAYLIST)));
            // A missing source file gives false instead of an exception.
            Assert.False(PlaylistStager.CopyPlaylistToStaging(Path.Combine(Folder, "missing.xml")));
        }

        [Theory]
        [InlineData("harmony", "Drafting", true)]
        [InlineData("harmony", "Other", false)]
        [InlineData(null, "Drafting", false)]
        public void HarmonyProfileCheckerWantsAMarkedProfileKnownToTheProduct(string mark, string profileName, bool expected)
        {
            const string marked = @"Software\SOLNOTIX Tests\NET\Harmony\Drafting";
            const string product = @"Software\Autodesk\SOLNOTIX Tests";
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(marked))
                if (mark != null)
                    key.SetValue("harmony", mark);
            // Mono lists key names in lower case: the product is matched on its digits.
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(product + @"\R25.0\ACAD-8101:409"))
                key.SetValue("ProfileName", "drafting");
            try
            {
                // The rows show the checker answers true only when the mark value is present and
                // the profile is Drafting; Other fails even with the mark.
                var checker = new HarmonyProfileChecker(marked, SolutionVariables.AUTOCAD_2025_PRODUCT_CODE, "8101:409", profileName);
                Assert.Equal(expected, checker.IsHarmonyProfile());
            }
            finally
            {
                // Both test trees are deleted in finally, so neither the mark nor the fake product
                // key reaches the next row.
                Registry.CurrentUser.DeleteSubKeyTree(@"Software\SOLNOTIX Tests");
                Registry.CurrentUser.DeleteSubKeyTree(product);
            }
        }
    }
}
