/*
 * Runs an AutoCAD command that lets the user pick a drawing, looks for a Harmony playlist in that
 * drawing's folder, stages it while a progress window runs on its own STA thread, and then opens
 * the drawing. When staging succeeds, the command reads the user's AutoCAD registry root to find a
 * default Harmony profile. If AutoCAD knows that profile and the checker accepts it, a blank
 * temporary drawing is opened, the profile is made active, the chosen drawing is opened and the
 * temporary one is discarded. Every open of the chosen drawing goes through DrawingOpener.
 * ProfilePrimer can start a separate acad.exe, found through the machine registry, with a profile
 * and script and minimize its window; ProgressBar is the staging window's code-behind.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.Windows;
using DialogResult = System.Windows.Forms.DialogResult;
using Autodesk.AutoCAD.Interop;
using Microsoft.Win32;
using Application = Autodesk.AutoCAD.ApplicationServices.Application;
using Exception = System.Exception;
using OpenFileDialog = Autodesk.AutoCAD.Windows.OpenFileDialog;


namespace SOLNOTIX.Harmony.OpenPlugin.R24
{
    /// <summary>
    /// Main class for handling SOLNOTIX_HARMONYOPEN command in AutoCAD.
    /// Provides functionality to open DWG files and associated Harmony playlists.
    /// </summary>
    public partial class HarmonyOpenHandler
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="HarmonyOpenHandler"/> class.
        /// </summary>
        public HarmonyOpenHandler() { }

        /// <summary>
        /// The Session flag runs the command in the application context rather than in one
        /// document's, which is what lets it open documents and change the active document below.
        /// </summary>
        [CommandMethod("SOLNOTIX_HARMONYOPEN",  CommandFlags.Session)]
        public void SOLNOTIX_HarmonyOpen()
        {
            SOLNOTIX.Harmony.OpenPluginCommon.R24.HarmonyVersionChecker versionChecker = new SOLNOTIX.Harmony.OpenPluginCommon.R24.HarmonyVersionChecker();

            // If the check fails, nothing else runs: no dialog is shown and no drawing is opened.
            if (!versionChecker.IsHarmonyDesktopInstalled())
            {
                Application.ShowAlertDialog("Harmony app is not installed.");
                return;
            }

            Document doc = Application.DocumentManager.MdiActiveDocument;
            Editor ed = doc?.Editor;

            try
            {
                
                // Create and configure the file dialog to select .dwg files
                OpenFileDialog ofd = new Autodesk.AutoCAD.Windows.OpenFileDialog("Select drawing (and associated playlist file)", null, "dwg; dst; stx", "AnyNameYouWant", OpenFileDialog.OpenFileDialogFlags.SearchPath);

                // Show the dialog and check if the user selected a file
                if (ofd.ShowDialog() != DialogResult.OK)
                {
                    return; // Exit if no file is selected
                }



                // Only the folder of the chosen file is passed on, so the playlist search looks in
                // that directory, not at the file itself.
                string dwgDirectory = Path.GetDirectoryName(ofd.Filename);

                // Check for a playlist within the directory
                string playlistFile = SOLNOTIX.Harmony.OpenPluginCommon.R24.HarmonyPlaylistChecker.CheckForPlaylist(dwgDirectory);


                // Check if the playlist file is not empty and has the correct extension
                if (!string.IsNullOrEmpty(playlistFile) && playlistFile != "NULL")
                {
                    StagingContext staging = new StagingContext();
                    // Starts false so staging counts as failed unless a worker explicitly marks it
                    // as succeeded.
                    staging.Succeeded = false;
                    //GENERATING AND OPENING WAIT WINDOW
                    SOLNOTIX.Harmony.OpenPluginCommon.R24.PlaylistStager.CopyPlaylistToStaging(playlistFile);
                    // Create a ManualResetEvent
                    staging.ReadyEvent = new ManualResetEvent(false);

                    // The window is created by the branch thread
                    staging.Dialog = null;

                    //Start the branch thread
                    Thread branchWorkThread = new Thread(staging.RunStagingWindow);
                    // The window thread must be STA because WPF windows and their dispatcher
                    // require a single-threaded apartment.
                    branchWorkThread.SetApartmentState(ApartmentState.STA);
                    branchWorkThread.Start();

                    //Start the main thread
                    ThreadPool.QueueUserWorkItem(new WaitCallback(staging.RunProcessStarter));

                    // The event was created unsignalled and this wait has no timeout, so the
                    // command continues only once a worker sets ReadyEvent.
                    staging.ReadyEvent.WaitOne(); // Wait here till the stager reports that it is ready

                    // Dialog is assigned on the window thread, so it can still be null here if no
                    // window was created; the hide is then skipped.
                    if (staging.Dialog != null)
                    {
                        // Dispatcher.Invoke runs the hide on the window's own thread and waits for
                        // it, since a WPF window may only be touched from the thread that created
                        // it.
                        staging.Dialog.Dispatcher.Invoke(new Action(staging.HideDialog)); // Close the window
                    }
                    
                    // Joining after the hide keeps the command from reading Succeeded or going on
                    // while the window thread is still running.
                    branchWorkThread.Join(); // Wait for the branch thread to finish
                    if (!staging.Succeeded)
                    {
                        // A failed stage stops the command here, and the drawing is not opened.
                        Application.ShowAlertDialog("The Playlist launched with errors.  Please inspect the Harmony Launch Log for more information.");
                        return;
                    }

                    //ACAD AND HARMONY PROFILE CHECK
                    string acadCUPath = Autodesk.AutoCAD.DatabaseServices.HostApplicationServices.Current.UserRegistryProductRootKey;
                    // Without a user registry root no profile can be checked, and the command
                    // returns without opening the drawing.
                    if(string.IsNullOrEmpty(acadCUPath))
                    {
                        return;
                    }
                    // Removing the "\Dialogs" segment gives the product's base preferences key,
                    // and Harmony's settings are read from its "\NET\Harmony" subkey.
                    string acadBasePreferencesPath = acadCUPath.Replace(@"\Dialogs", string.Empty);
                    string harmonyBasePreferencesPath = acadBasePreferencesPath + @"\NET\Harmony";
                    // Substring(26) drops the 25-character "SOFTWARE\Autodesk\AutoCAD" prefix plus
                    // the backslash after it, so "SOFTWARE\Autodesk\AutoCAD\X\Y" becomes "X\Y";
                    // version and product are derived from that remainder.
                    string strippedAcadBasePreferencesPath = acadBasePreferencesPath.StartsWith(@"SOFTWARE\Autodesk\AutoCAD") ? acadBasePreferencesPath.Substring(26) : acadBasePreferencesPath;

                    AcadPreferencesProfiles profiles;
                    string version = SOLNOTIX.Harmony.OpenPluginCommon.R24.RegistryTools.DetermineAutodeskVersion(strippedAcadBasePreferencesPath);
                    string product = SOLNOTIX.Harmony.OpenPluginCommon.R24.RegistryTools.DetermineAutodeskProduct(strippedAcadBasePreferencesPath);
                    string loadedProfile = string.Empty;
                    if (!string.IsNullOrEmpty(harmonyBasePreferencesPath))
                    {
                        loadedProfile = SOLNOTIX.Harmony.OpenPluginCommon.R24.RegistryTools.ReadDefaultProfileFromRegistry(harmonyBasePreferencesPath);
                    }

                    // A null profile skips the profile switch and falls through to the plain open
                    // below.
                    if (loadedProfile != null)
                    {
                        try
                        {
                            // Profiles comes from AutoCAD's COM preferences object;
                            // GetAllProfileNames hands back the names as an object that is cast to
                            // string[].
                            profiles = ((IAcadPreferences)Application.Preferences).Profiles;
                            profiles.GetAllProfileNames(out object profileList);
                            // A profile name AutoCAD does not know leaves this block without an
                            // alert and falls through to the plain open.
                            if (((string[])profileList).Contains(loadedProfile))
                            {
                                var checker = new SOLNOTIX.Harmony.OpenPluginCommon.R24.HarmonyProfileChecker(harmonyBasePreferencesPath + loadedProfile + "", version, product, loadedProfile);
                                if (checker.IsHarmonyProfile())
                                {
                                    // Steps run in this order: the temporary drawing is opened and
                                    // made active, the profile is switched, the selected drawing
                                    // is opened, and only then is the temporary drawing closed.
                                    // The return keeps the open below from running a second time.
                                    TempDrawingHandler tempDrawingHandler = new TempDrawingHandler();
                                    tempDrawingHandler.CreateTemporaryDrawing();
                                    profiles.ActiveProfile = loadedProfile;
                                    DrawingOpener(ofd.Filename);
                                    tempDrawingHandler.CloseTemporaryDrawing();
                                    return;
                                }
                                else
                                {
                                    // Here AutoCAD has the profile but the checker rejected it,
                                    // and the command stops without opening the drawing.
                                    Application.ShowAlertDialog("The playlists profile does not exist.  Please using your fav search engine to find help on this problem.");
                                    return;
                                }

                            }
                        }
                        catch (Autodesk.AutoCAD.Runtime.Exception ex)
                        {
                            // Only AutoCAD runtime exceptions are caught here; after logging,
                            // control falls through to open the drawing with the current profile.
                            // Other exceptions reach the outer catch.
                            SOLNOTIX.Harmony.OpenPluginCommon.R24.Logger.LogError(ex);
                        }
                    }

                    // Reached when no profile was read, AutoCAD does not know the profile, or an
                    // AutoCAD exception was logged above.
                    DrawingOpener(ofd.Filename);



                }
                else
                {
                    // Reached when the checker returned null, empty or the literal text "NULL";
                    // the drawing is still opened once the alert is dismissed.
                    Application.ShowAlertDialog("The Playlist is missing from directory and software will not launch.\nConsult your network administrator for missing file or open the drawing directly.");
                    DrawingOpener(ofd.Filename);                                        
                }


                
            }
            catch (Exception ex)
            {
                // Catches everything, including the wrapped exception DrawingOpener throws, so
                // these failures are logged rather than shown to the user.
                SOLNOTIX.Harmony.OpenPluginCommon.R24.Logger.LogError(ex);
            }
        }
        /// <summary>
        /// Opens the drawing only if the file exists; a missing file just prints a message on the
        /// active document's command line. AutoCAD runtime exceptions from the open are wrapped,
        /// with the original as inner exception, and rethrown to the caller.
        /// </summary>
        public void DrawingOpener(string drawingFullName)
        {
            var dm = Application.DocumentManager;
            try
            {

                if (System.IO.File.Exists(drawingFullName))
                {
                    // The false argument opens the drawing read-write.
                    dm.Open(drawingFullName, false);
                }
                else
                {
                    dm.MdiActiveDocument.Editor.WriteMessage($"\nDrawing not found at {drawingFullName}");
                }
            }
            catch (Autodesk.AutoCAD.Runtime.Exception ex)
            {
                throw new System.Exception("An error occurred while opening the drawing(s).", ex);
            }
        }

        private sealed partial class StagingContext
        {
            /// <summary>
            /// Shared by the command thread, the STA window thread and the pool worker: Dialog
            /// holds the window, Succeeded the staging result, and ReadyEvent the signal the
            /// command waits on.
            /// </summary>
            public ProgressBar Dialog;
            public bool Succeeded;
            public ManualResetEvent ReadyEvent;
        }
    }
    /// <summary>
    /// Starts a separate acad.exe with a given profile and startup script, and manages its window
    /// through user32 calls.
    /// </summary>
    public static class ProfilePrimer
    {
        /// <summary>
        /// For ShowWindow, the second argument is the show command: 0 hides the window and 6
        /// minimizes it.
        /// </summary>
        [DllImport("user32.dll")] private static extern bool ShowWindow(IntPtr hWnd, int nCmd);
        [DllImport("user32.dll")] private static extern bool SetForegroundWindow(IntPtr hWnd);

        /// <summary>
        /// Waits up to <paramref name="maxWaitMs"/> for any top-level window from
        /// the already-running process to appear, then hides it.
        ///
        /// ‑ The original process is NOT terminated.
        /// ‑ If nothing appears in the timeout we just exit the method‑no harm done.
        /// </summary>
        public static void HideMainWindow(Process process, int maxWaitMs = 5000)
        {
            if (process == null) return;                // caller error ‑ bail

            // Give the CLR a beat in case someone passed in a freshly‑started object
            process.WaitForInputIdle();

            IntPtr hWnd = IntPtr.Zero;
            // Polls in 200 ms steps, so the default 5000 ms gives 25 tries. Any value below 200
            // gives zero tries, so no handle is read and nothing is hidden.
            int tries = maxWaitMs / 200;
            while (tries-- > 0)
            {
                hWnd = process.MainWindowHandle;        // grabs first top‑level HWND
                if (hWnd != IntPtr.Zero) break;
                Thread.Sleep(200);
            }

            // If no window appeared in time, the process is left as it is.
            if (hWnd != IntPtr.Zero)
                ShowWindow(hWnd, 0);                    // 0 == SW_HIDE
        }
        /// <summary>
        /// Builds an acad.exe command line in which /p selects the profile and /b runs the script,
        /// starts it, minimizes its window if one appears and waits a bounded time for it to exit.
        /// It logs and returns quietly if the executable cannot be found or the process cannot be
        /// started.
        /// </summary>
        public static void PrimeProfile(string version, string product, string profileName, string scriptPath)
        {
            SOLNOTIX.Harmony.OpenPluginCommon.R24.Logger.LogInfo($"PrimeProfile called with version={product}, registryVersion={version}");

            string autodeskExePath = GetAutodeskExePath(version, product);
            SOLNOTIX.Harmony.OpenPluginCommon.R24.Logger.LogInfo($"Resolved AutoCAD executable path: {autodeskExePath}");
            if (string.IsNullOrEmpty(autodeskExePath))
            {
                SOLNOTIX.Harmony.OpenPluginCommon.R24.Logger.LogInfo($"AutoCAD executable not found, aborting.");
                return;
            }

            // Quotes are stripped from both values so each stays inside its own quoted argument; a
            // profile named A"B becomes /p "AB".
            string args = $"/p \"{StripQuotes(profileName)}\" /b \"{StripQuotes(scriptPath)}\"";
            // Map products get extra language and menu switches, but only when the menu file sits
            // beside acad.exe.
            if (product.Contains("Map"))
            {
                string mapMenuPath = System.IO.Path.Combine(System.IO.Path.GetDirectoryName(autodeskExePath), "acadmmapen_us.mnu");
                if (System.IO.File.Exists(mapMenuPath))
                {
                    SOLNOTIX.Harmony.OpenPluginCommon.R24.Logger.LogInfo($"Map menu found: {mapMenuPath}");
                    args += $" /l en_us /language en_us /language enu /nw /menu \"{mapMenuPath}\"";
                }
                else
                {
                    SOLNOTIX.Harmony.OpenPluginCommon.R24.Logger.LogInfo("Map menu not found.");
                }
            }

            SOLNOTIX.Harmony.OpenPluginCommon.R24.Logger.LogInfo($"Final args: {args}");

            // Launch AutoCAD with our script (ShellExecute=false so we get a Process handle)
            ProcessStartInfo psi = new ProcessStartInfo
            {
                FileName = autodeskExePath,
                Arguments = args,
                UseShellExecute = false,
                CreateNoWindow = true,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
                WindowStyle = ProcessWindowStyle.Minimized
            };

            try
            {
                // The using disposes only the Process object; the AutoCAD process itself keeps
                // running after the waits.
                using (Process process = Process.Start(psi))
                {
                    // Give AutoCAD a moment to load and (optionally) show its window
                    process.WaitForInputIdle(10000);

                    // OPTIONALLY: hide its main window (if it ever gets one)
                    var hWnd = process.MainWindowHandle;
                    if (hWnd != IntPtr.Zero)
                    {
                        SOLNOTIX.Harmony.OpenPluginCommon.R24.Logger.LogInfo($"AutoCAD main window detected. Hiding it.");
                        ShowWindow(hWnd, 6);  // SW_MINIMIZE
                    }

                    // Waits at most 20 seconds, and because the result is not checked, the method
                    // returns either way.
                    process.WaitForExit(20000);
                }
            }
            catch (Exception ex)
            {
                // Covers a failed start as well as errors from the waits; nothing is rethrown.
                SOLNOTIX.Harmony.OpenPluginCommon.R24.Logger.LogInfo($"Failed to start AutoCAD process: {ex.Message}");
            }
        }

        private static string StripQuotes(string value)
        {
            // A null value passes through unchanged.
            return value == null ? value : value.Replace("\"", string.Empty);
        }

        /// <summary>
        /// Reads the AcadLocation value under the product code's key and returns the acad.exe path
        /// there if that file exists. A missing key, an empty value, a missing file or a registry
        /// error is logged and yields null, which PrimeProfile treats as not found.
        /// </summary>
        public static string GetAutodeskExePath(string registryVersion, string product)
        {
            SOLNOTIX.Harmony.OpenPluginCommon.R24.Logger.LogInfo($"GetAutodeskExePath called with registryVersion={registryVersion}, product={product}");
            string productCode = SOLNOTIX.Harmony.OpenPluginCommon.R24.RegistryTools.DetermineAutodeskRegistryProductCode(registryVersion, product);
            SOLNOTIX.Harmony.OpenPluginCommon.R24.Logger.LogInfo($"Determined registry product code: {productCode}");
            string basePath = $@"SOFTWARE\Autodesk\AutoCAD\{productCode}";

            try
            {
                // Registry64 opens the 64-bit view of HKLM, so the key is read there even from a
                // 32-bit process.
                using (RegistryKey key = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64)
                                                   .OpenSubKey(basePath))
                {
                    if (key != null)
                    {
                        SOLNOTIX.Harmony.OpenPluginCommon.R24.Logger.LogInfo($"Registry key opened successfully.");
                        var installPath = key.GetValue("AcadLocation") as string;
                        if (!string.IsNullOrEmpty(installPath))
                        {
                            string exePath = System.IO.Path.Combine(installPath, "acad.exe");
                            if (System.IO.File.Exists(exePath))
                            {
                                SOLNOTIX.Harmony.OpenPluginCommon.R24.Logger.LogInfo($"acad.exe found at: {exePath}");
                                return exePath;
                            }
                            else
                            {
                                SOLNOTIX.Harmony.OpenPluginCommon.R24.Logger.LogInfo($"acad.exe not found at: {exePath}");
                            }
                        }
                        else
                        {
                            SOLNOTIX.Harmony.OpenPluginCommon.R24.Logger.LogInfo($"AcadLocation value not found or empty.");
                        }
                    }
                    else
                    {
                        SOLNOTIX.Harmony.OpenPluginCommon.R24.Logger.LogInfo($"Registry key not found: {basePath}");
                    }
                }
            }
            catch (Exception ex)
            {
                SOLNOTIX.Harmony.OpenPluginCommon.R24.Logger.LogInfo($"Registry read error: {ex.Message}");
            }

            return null;
        }
    }

    /// <summary>
    /// Code-behind class for the <c>PlaylistPrg.xaml</c> window used during Harmony launch.
    /// </summary>
    /// <remarks>
    /// Displays an indeterminate progress bar and a status label to indicate that the
    /// app is staging a Harmony Playlist. Usually closed by the <see cref="HarmonyOpenHandler"/>.
    /// </remarks>
    public partial class ProgressBar : System.Windows.Window
    {
        public ProgressBar()
        {
            // InitializeComponent loads the window's layout from its XAML.
            InitializeComponent();
        }

    }
    /// <summary>
    /// Creates, opens and later discards a blank drawing at a fixed temp path; the command keeps it
    /// active while the profile is switched.
    /// </summary>
    public class TempDrawingHandler
    {
        private string tempDrawingPath;
        private Autodesk.AutoCAD.ApplicationServices.Document tempDrawing;
        /// <summary>
        /// Constructor, obviously and we want to make sure we have a drawing location
        /// </summary>
        public TempDrawingHandler()
        {
            // The file name is fixed, so every instance uses the same file in the user's temp
            // folder.
            tempDrawingPath = System.IO.Path.Combine(Path.GetTempPath(), "HarmonyAutoCAD.dwg");
        }

        public bool CreateTemporaryDrawing()
        {

            try
            {
                // Database(true, true) builds a default empty drawing with no document attached.
                // It is saved to disk and then opened as a real document, which has its own
                // database, so disposing db afterwards leaves that document untouched.
                using (var db = new Autodesk.AutoCAD.DatabaseServices.Database(true, true))
                {
                    db.SaveAs(tempDrawingPath, Autodesk.AutoCAD.DatabaseServices.DwgVersion.Current);
                    tempDrawing = Application.DocumentManager.Open(tempDrawingPath, false);
                    Application.DocumentManager.MdiActiveDocument = tempDrawing;

                    return true;
                }
            }
            catch (System.Exception ex)
            {
                // Any failure returns false and leaves tempDrawing unset; the command does not
                // check the result.
                return false;
            }


        }

        /// <summary>
        /// If the temporary drawing is active, the first other open document is made active before
        /// the temporary one is closed without saving. If creation had failed, tempDrawing is null,
        /// so CloseAndDiscard throws and the catch returns false.
        /// </summary>
        public bool CloseTemporaryDrawing()
        {
            try
            {
                if (Application.DocumentManager.MdiActiveDocument == tempDrawing)
                {
                    var dm = Application.DocumentManager;
                    foreach (Document doc in dm)
                    {
                        if (doc != tempDrawing)
                        {
                            dm.MdiActiveDocument = doc;
                            break;
                        }
                    }
                }
                tempDrawing.CloseAndDiscard();
                return true;
            }
            catch (System.Exception ex)
            {
                return false;
            }
        }

    
    }
}
