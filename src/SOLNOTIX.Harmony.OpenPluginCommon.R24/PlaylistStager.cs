/*
 * Copies a playlist file into the staging folder under its own file name, overwriting any earlier
 * copy, and returns true. Any failure, including a missing source file, gives false.
 */
using System;
using System.IO;

#nullable enable
namespace SOLNOTIX.Harmony.OpenPluginCommon.R24;

public static class PlaylistStager
{
  public static bool CopyPlaylistToStaging(string playlist)
  {
    try
    {
      if (!Directory.Exists(SolutionVariables.PLAYLIST_STAGING_LOCATION))
        Directory.CreateDirectory(SolutionVariables.PLAYLIST_STAGING_LOCATION);
      string destFileName = Path.Combine(SolutionVariables.PLAYLIST_STAGING_LOCATION, Path.GetFileName(playlist));
      File.Copy(playlist, destFileName, true);
      return true;
    }
    catch (Exception)
    {
    }
    return false;
  }
}
