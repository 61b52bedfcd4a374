// Example: open a drawing with its Harmony playlist through the libraries, on the stand-ins (stubs/AutoCAD, stubs/Harmony).
// Usage: mono bin/OpenWithPlaylist.exe <drawing.dwg>
using System;
using System.IO;
using System.Linq;
using SOLNOTIX.Harmony.OpenPlugin.R25;
using SOLNOTIX.Harmony.OpenPluginCommon.R24;
using Application = Autodesk.AutoCAD.ApplicationServices.Application;

public static class Program
{
    public static int Main(string[] args)
    {
        // Settings: the log, the staging folder and the Harmony desktop stand-ins, "installed" in a work folder.
        string bin = AppDomain.CurrentDomain.BaseDirectory;
        // Every run shares this fixed folder under the system temp path, so files from an earlier
        // run stay in place.
        string work = Path.Combine(Path.GetTempPath(), "harmony-example");
        SolutionVariables.HARMONY_AUTODESK_PLUGINS_LOGFILE = Path.Combine(work, "harmony.log");
        SolutionVariables.PLAYLIST_STAGING_LOCATION = Path.Combine(work, "staging");
        SolutionVariables.HARMONY_BACKSTAGE_EXE = Path.Combine(bin, "backstage.exe");
        // The Program Files path is pointed at the work folder, so the client folder built below
        // sits under it.
        SolutionVariables.programFilesX86Path = work;
        string client = Directory.CreateDirectory(Path.Combine(work, "Pencil 9\\Harmony", "client")).FullName;
        // The final true overwrites a Harmony.dll left by an earlier run instead of throwing.
        File.Copy(Path.Combine(bin, "Harmony.dll"), Path.Combine(client, "client\\bin\\Harmony.dll"), true);

        // The drawing path is the first argument, made absolute so that its folder can be searched
        // for a playlist.
        string drawing = Path.GetFullPath(args[0]);
        string playlist = HarmonyPlaylistChecker.CheckForPlaylist(Path.GetDirectoryName(drawing));
        Console.WriteLine("Playlist: " + (playlist == string.Empty ? "none" : playlist));
        // An empty result means no playlist was found, and the program then exits with 1 before
        // staging or starting anything.
        if (playlist == string.Empty)
            return 1;
        Console.WriteLine("Staged in " + SolutionVariables.PLAYLIST_STAGING_LOCATION + ": " + PlaylistStager.CopyPlaylistToStaging(playlist));
        Console.WriteLine("Backstage started: " + HarmonyDesktopProcessor.StartHarmonyBackstage());
        new HarmonyDesktopApp().LoadAndExecute(playlist);
        new HarmonyOpenHandler().DrawingOpener(drawing);
        Console.WriteLine("Drawings open on the stand-in AutoCAD: " + Application.DocumentManager.Cast<object>().Count() + " (Drawing1.dwg and " + Path.GetFileName(drawing) + ")");
        return 0;
    }
}
