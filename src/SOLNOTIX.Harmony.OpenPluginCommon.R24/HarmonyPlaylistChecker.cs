/*
 * Searches a folder and then each ancestor in turn for a playlist file. It returns the first
 * match's full path, or only the bare pause file name when a level has the pause file but no
 * playlist.
 */
using System.IO;

#nullable enable
namespace SOLNOTIX.Harmony.OpenPluginCommon.R24;

public static class HarmonyPlaylistChecker
{
  public static string CheckForPlaylist(string path)
  {
    try
    {
      DirectoryInfo directoryInfo = new DirectoryInfo(path);
      FileInfo[] playlistFiles = directoryInfo.GetFiles(SolutionVariables.HARMONY_PLAYLIST);
      if (playlistFiles.Length != 0)
        return playlistFiles[0].FullName;
      if (directoryInfo.GetFiles(SolutionVariables.HARMONY_PLAYLIST_PAUSE).Length != 0)
        return SolutionVariables.HARMONY_PLAYLIST_PAUSE;
      // At a drive root Directory.GetParent returns null, so ToString throws and the outer catch
      // ends the climb with an empty string.
      string parentPath = Directory.GetParent(path).ToString();
      if (!string.IsNullOrEmpty(parentPath))
      {
        try
        {
          string playlist = HarmonyPlaylistChecker.CheckForPlaylist(parentPath);
          if (!string.IsNullOrEmpty(playlist))
            return playlist;
        }
        catch
        {
          return string.Empty;
        }
      }
      return string.Empty;
    }
    catch
    {
      return string.Empty;
    }
  }
}
