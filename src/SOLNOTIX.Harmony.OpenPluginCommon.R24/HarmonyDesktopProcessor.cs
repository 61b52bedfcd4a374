/*
 * Runs the backstage executable with the argument "autodesk", hidden and from its own folder, and
 * blocks until it exits. It returns true only for exit code 0, and a failure to start gives false.
 */
using System;
using System.Diagnostics;
using System.IO;

#nullable enable
namespace SOLNOTIX.Harmony.OpenPluginCommon.R24;

public static class HarmonyDesktopProcessor
{
  public static bool StartHarmonyBackstage()
  {
    try
    {
      Process process = new Process()
      {
        StartInfo = {
          FileName = SolutionVariables.HARMONY_BACKSTAGE_EXE,
          WorkingDirectory = Path.GetDirectoryName(SolutionVariables.HARMONY_BACKSTAGE_EXE),
          Arguments = "autodesk",
          UseShellExecute = false,
          CreateNoWindow = true
        }
      };
      process.Start();
      process.WaitForExit();
      return process.ExitCode == 0;
    }
    catch (Exception)
    {
      return false;
    }
  }
}
