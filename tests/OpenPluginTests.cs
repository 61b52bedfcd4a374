using System;
using System.IO;
using System.Linq;
using Microsoft.Win32;
using SOLNOTIX.Harmony.OpenPluginCommon.R24;
using Xunit;
using AcadApp = Autodesk.AutoCAD.ApplicationServices.Application;
using Document = Autodesk.AutoCAD.ApplicationServices.Document;
using R24 = SOLNOTIX.Harmony.OpenPlugin.R24;
using R25 = SOLNOTIX.Harmony.OpenPlugin.R25;

namespace SOLNOTIX.Harmony.Tests
{
    public class OpenPluginTests : HostTest
    {
        private static readonly string Bin = AppDomain.CurrentDomain.BaseDirectory;

        private static Document[] OpenDocuments() => AcadApp.DocumentManager.Cast<Document>().ToArray();

        [Fact]
        public void LoggerAppendsInfoAndErrorLines()
        {
            Logger.LogInfo("staging started");
            Logger.LogError(new InvalidOperationException("staging failed"));

            // Reversing the file puts the newest line first, so last[0] is the error and last[1]
            // the info line written before it. The error line must end with the message followed
            // by two spaces.
            string[] last = File.ReadAllLines(SolutionVariables.HARMONY_AUTODESK_PLUGINS_LOGFILE).Reverse().Take(2).ToArray();
            Assert.EndsWith("LogError: staging failed  ", last[0]);
            Assert.EndsWith("LogInfo: staging started", last[1]);
        }

        [Fact]
        public void BackstageStartsOnlyWhenItsExeRuns()
        {
            SolutionVariables.HARMONY_BACKSTAGE_EXE = Path.Combine(Bin, "backstage.exe");
            Assert.True(HarmonyDesktopProcessor.StartHarmonyBackstage());

            SolutionVariables.HARMONY_BACKSTAGE_EXE = Path.Combine(Folder, "backstage.exe");
            Assert.False(HarmonyDesktopProcessor.StartHarmonyBackstage());
        }

        [Fact]
        public void HarmonyClientRunsThePlaylistOrTheMissingDllIsLogged()
        {
            string playlist = Path.Combine(Folder, SolutionVariables.HARMONY_PLAYLIST);
            File.WriteAllText(playlist, "<playlist><drawing name=\"Level 1\" /><drawing name=\"Level 2\" /></playlist>");
            SolutionVariables.programFilesX86Path = Folder;

            new HarmonyDesktopApp().LoadAndExecute(playlist);
            // With programFilesX86Path at the empty test folder the client dll is absent, and
            // LoadAndExecute logs that instead of throwing.
            Assert.Contains("Required dll was not found", File.ReadAllText(SolutionVariables.HARMONY_AUTODESK_PLUGINS_LOGFILE));

            string client = Directory.CreateDirectory(Path.Combine(Folder, "Pencil 9\\Harmony", "client")).FullName;
            File.Copy(Path.Combine(Bin, "Harmony.dll"), Path.Combine(client, "client\\bin\\Harmony.dll"));
            // Once the dll is in place, Run captures what the client prints: the playlist path and
            // each entry's name attribute, Level 1 and Level 2.
            string output = Run(() => new HarmonyDesktopApp().LoadAndExecute(playlist));
            Assert.Contains(playlist, output);
            Assert.Contains("Level 2", output);
        }

        [Theory]
        [InlineData("R25")]
        [InlineData("R24")]
        public void DrawingOpenerOpensAnExistingDrawingOnly(string release)
        {
            // Casting one branch gives the conditional operator its delegate type.
            Action<string> open = release == "R25" ? new R25.HarmonyOpenHandler().DrawingOpener : (Action<string>)new R24.HarmonyOpenHandler().DrawingOpener;
            string drawing = Path.Combine(Folder, "Plan.dwg");
            File.WriteAllText(drawing, "AC1032");
            Document[] before = OpenDocuments();

            Assert.Contains("not found", Run(() => open(Path.Combine(Folder, "Missing.dwg"))));
            // A missing drawing only prints a not-found message and leaves the set of open
            // documents as it was.
            Assert.Equal(before, OpenDocuments());

            open(drawing);
            Document opened = AcadApp.DocumentManager.MdiActiveDocument;
            Assert.DoesNotContain(opened, before);
            // The opened drawing becomes the active document, and closing it without saving leaves
            // the session as the next test expects.
            opened.CloseAndDiscard();
        }

        [Fact]
        public void TempDrawingIsSavedOpenedAndClosedAgain()
        {
            Document original = AcadApp.DocumentManager.MdiActiveDocument;
            var r25 = new R25.TempDrawingHandler();
            var r24 = new R24.TempDrawingHandler();

            // Each release writes its own file in the temp folder and makes it the active
            // document.
            Assert.True(r25.CreateTemporaryDrawing());
            Assert.True(File.Exists(Path.Combine(Path.GetTempPath(), "Harmony-Temp-Drawing.dwg")));
            Assert.True(r24.CreateTemporaryDrawing());
            Assert.True(File.Exists(Path.Combine(Path.GetTempPath(), "HarmonyAutoCAD.dwg")));
            Document temp24 = AcadApp.DocumentManager.MdiActiveDocument;
            Assert.NotEqual(original, temp24);

            // Closing runs in reverse order of creation: R24's drawing goes first, then closing
            // R25's brings the original document back.
            Assert.True(r24.CloseTemporaryDrawing());
            Assert.DoesNotContain(temp24, OpenDocuments());
            Assert.True(r25.CloseTemporaryDrawing());
            Assert.Equal(original, AcadApp.DocumentManager.MdiActiveDocument);
        }

        [Theory]
        [InlineData("R25")]
        [InlineData("R24")]
        public void ProfilePrimerStartsAcadWithTheProfile(string release)
        {
            Func<string, string, string> find = release == "R25" ? R25.ProfilePrimer.GetAutodeskExePath : (Func<string, string, string>)R24.ProfilePrimer.GetAutodeskExePath;
            Action<string, string, string, string> prime = release == "R25" ? R25.ProfilePrimer.PrimeProfile : (Action<string, string, string, string>)R24.ProfilePrimer.PrimeProfile;
            const string product = @"SOFTWARE\Autodesk\AutoCAD\" + SolutionVariables.AUTOCAD_2025_PRODUCT_CODE;
            const string profiles = @"Software\Autodesk\AutoCAD\R25.0\ACAD-8101:409\Profiles";
            // The active profile is read first so finally can restore it; when the Profiles key is
            // missing, ?. yields null and nothing is restored.
            string active = (string)Registry.CurrentUser.OpenSubKey(profiles)?.GetValue(null);
            string acad = Path.Combine(Bin, "acad.exe");
            try
            {
                Registry.LocalMachine.DeleteSubKeyTree(product, false);
                // The path is null when AcadLocation is missing, and null again when it names a
                // folder without acad.exe. Only Bin, which holds acad.exe, gives the full path.
                Assert.Null(find(SolutionVariables.AUTOCAD_2025_PRODUCT_CODE, "AutoCAD"));
                using (RegistryKey key = Registry.LocalMachine.CreateSubKey(product))
                    key.SetValue("AcadLocation", Folder);
                Assert.Null(find(SolutionVariables.AUTOCAD_2025_PRODUCT_CODE, "AutoCAD"));
                using (RegistryKey key = Registry.LocalMachine.CreateSubKey(product))
                    key.SetValue("AcadLocation", Bin);
                Assert.Equal(acad, find(SolutionVariables.AUTOCAD_2025_PRODUCT_CODE, "AutoCAD"));

                // Each row primes a profile named after its release, so the R25 and R24 rows write
                // and delete different keys.
                prime(SolutionVariables.AUTOCAD_2025_PRODUCT_CODE, "AutoCAD", "Primed " + release, Path.Combine(Folder, "prime.scr"));

                // This process keeps the key it read: look at what acad.exe wrote, as a fresh process would.
                string written = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal),
                    ".mono/registry/CurrentUser/software/autodesk/autocad/r25.0/acad-8101:409/profiles/values.xml");
                Assert.Contains(">Primed " + release + "<", File.ReadAllText(written));
            }
            finally
            {
                Registry.LocalMachine.DeleteSubKeyTree(product, false);
                Registry.CurrentUser.DeleteSubKeyTree(profiles + @"\Primed " + release, false);
                if (active != null)
                    using (RegistryKey key = Registry.CurrentUser.CreateSubKey(profiles))
                        key.SetValue(null, active);
            }
        }
    }
}
