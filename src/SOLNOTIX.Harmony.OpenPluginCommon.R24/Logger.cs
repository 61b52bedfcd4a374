/*
 * Appends timestamped lines to one fixed log file, serialised by a single lock so concurrent
 * callers don't interleave. The directory is created on each write, and any I/O failure is
 * swallowed, so a call never throws.
 */
using System;
using System.IO;

#nullable enable
namespace SOLNOTIX.Harmony.OpenPluginCommon.R24;

public static class Logger
{
  private static readonly object _lock = new object();
  private static readonly string _path = SolutionVariables.HARMONY_AUTODESK_PLUGINS_LOGFILE;

  public static void LogError(Exception ex)
  {
    Logger.WriteLog("   LogError: " + ex.Message + "  " + ex.StackTrace);
  }

  public static void LogInfo(string message)
  {
    Logger.WriteLog("   LogInfo: " + message);
  }

  private static void WriteLog(string message)
  {
    lock (Logger._lock)
    {
      try
      {
        Directory.CreateDirectory(Path.GetDirectoryName(Logger._path));
        File.AppendAllText(Logger._path, string.Format("[{0:yyyy-MM-dd HH:mm:ss}] {1}{2}", DateTime.Now, message, Environment.NewLine));
      }
      catch (Exception)
      {
      }
    }
  }
}
