/*
 * Helpers that run an AutoCAD executable once under a named profile with a script, and can hide a
 * started process's main window. PrimeProfile finds the executable through GetAutodeskExePath,
 * which maps the registry version and product to a product code and reads the install folder from
 * the 64-bit machine registry. It then starts the process and waits a bounded time.
 */
using System;
using System.Runtime.InteropServices;
using System.Diagnostics;
using System.IO;
using System.Threading;
using SOLNOTIX.Harmony.OpenPluginCommon.R25;
using SOLNOTIX.Harmony.OpenPluginCommon.R24;

namespace SOLNOTIX.Harmony.OpenPlugin.R25
{
    public static class ProfilePrimer
    {
        public static void HideMainWindow(Process process, int maxWaitMs = 5000)
        {

            if (process == null) return;


            process.WaitForInputIdle();

            IntPtr hWnd = IntPtr.Zero;
            // The window handle is polled every 200 ms, so the default 5000 ms gives 25 attempts;
            // a value below 200 gives none and nothing is hidden.
            int tries = maxWaitMs / 200;

            while (tries-- > 0)
            {
                hWnd = process.MainWindowHandle;

                if (hWnd != IntPtr.Zero)
                    break;

                Thread.Sleep(200);
            }

            if (hWnd != IntPtr.Zero)
            {
                ShowWindow(hWnd, 0); /* SW_HIDE */
            }
        }


        public static void PrimeProfile(string version, string product, string profileName, string scriptPath)
        {
            Logger.LogInfo($"Priming {product} profile: {version}");
            string exePath = GetAutodeskExePath(version, product);
            Logger.LogInfo("Exe search result: " + exePath);
            if (string.IsNullOrEmpty(exePath)) return;


            // Profile name and script path are quoted so values containing spaces stay single
            // arguments.
            string args = $@"/p ""{profileName}"" /r ""{scriptPath}""";
            Logger.LogInfo("Exe arguments: " + args);
            Logger.LogInfo("Executing with args...");
            var psi = new ProcessStartInfo
            {
                FileName = exePath,
                Arguments = args,
                UseShellExecute = false,
                CreateNoWindow = true,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
                WindowStyle = ProcessWindowStyle.Hidden
            };

            using (var proc = Process.Start(psi))
            {
                // Waits at most 15 seconds; if the process is still running the method returns
                // anyway, and disposing the Process object does not end it.
                proc.WaitForExit(15000);
            }
        }


        public static string GetAutodeskExePath(string registryVersion, string product)
        {
            Logger.LogInfo($"Locating Autodesk Exe for Registry version {registryVersion} product code {product} ...");
            string productCode = RegistryTools.DetermineAutodeskRegistryProductCode(registryVersion, product);
            Logger.LogInfo("Determined product code " + productCode + " ...");
            string subkey = $@"SOFTWARE\Autodesk\AutoCAD\{productCode}";

            using (var key = Microsoft.Win32.RegistryKey.OpenBaseKey(Microsoft.Win32.RegistryHive.LocalMachine, Microsoft.Win32.RegistryView.Registry64).OpenSubKey(subkey))
            {
                if (key != null)
                {
                    Logger.LogInfo("Found subkey ...");

                    // Returns null when the subkey or AcadLocation value is missing or empty, or
                    // when acad.exe is not in that folder, and PrimeProfile then starts nothing.
                    if (key.GetValue("AcadLocation") is string basePath && !string.IsNullOrEmpty(basePath))
                    {
                        var acadExe = Path.Combine(basePath, "acad.exe");
                        Logger.LogInfo("Acad exe path is " + acadExe);
                        return File.Exists(acadExe) ? acadExe : null;
                    }

                }
            }

            return null;
        }

        [DllImport("user32.dll")]
        private static extern bool ShowWindow(IntPtr hWnd, int nCmd);
    }
}
