/*
 * Paths and registry strings shared by the other classes. The first six fields are computed from
 * the special folders when the class is first used. Because they are static fields rather than
 * constants, assigning one at run time changes it for every later reader. Logger, however, copies
 * the log file path into its own field when Logger is first used.
 */
using System;
using System.IO;

#nullable enable
namespace SOLNOTIX.Harmony.OpenPluginCommon.R24;

public static class SolutionVariables
{
  /// <summary>
  /// The 32-bit Program Files folder holds the client DLL and the backstage executable, while
  /// program data holds the logs and the staging folder.
  /// </summary>
  public static string programFilesX86Path = Environment.GetFolderPath(Environment.SpecialFolder.ProgramFilesX86);
  public static string programData = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
  public static string HARMONY_AUTODESK_PLUGINS_LOGPATH = Path.Combine(SolutionVariables.programData, "Pencil 9\\Harmony\\Logs");
  public static string HARMONY_AUTODESK_PLUGINS_LOGFILE = Path.Combine(SolutionVariables.HARMONY_AUTODESK_PLUGINS_LOGPATH, "log-openplugincommon-autodesk.txt");
  public static string HARMONY_BACKSTAGE_EXE = Path.Combine(SolutionVariables.programFilesX86Path, "Pencil 9\\Harmony", "client", "backstage.exe");
  public static string PLAYLIST_STAGING_LOCATION = Path.Combine(SolutionVariables.programData, "Pencil 9\\Harmony", "client", "staging");
  /// <summary>
  /// These profile keys end in a backslash, unlike the paths built by
  /// RegistryTools.DetermineAutodeskVersionAndProduct.
  /// </summary>
  public const string AUTOCAD_2025_PROFILES_REGKEY = "Software\\Autodesk\\AutoCAD\\R25.0\\ACAD-8101:409\\Profiles\\";
  public const string CIVIL3D_2025_PROFILES_REGKEY = "Software\\Autodesk\\AutoCAD\\R25.0\\ACAD-8100:409\\Profiles\\";
  public const string AUTOCAD_2024_PROFILES_REGKEY = "Software\\Autodesk\\AutoCAD\\R24.3\\ACAD-7101:409\\Profiles\\";
  public const string CIVIL3D_2024_PROFILES_REGKEY = "Software\\Autodesk\\AutoCAD\\R24.3\\ACAD-7100:409\\Profiles\\";
  public const string AUTOCAD_2023_PROFILES_REGKEY = "Software\\Autodesk\\AutoCAD\\R24.2\\ACAD-6101:409\\Profiles\\";
  public const string CIVIL3D_2023_PROFILES_REGKEY = "Software\\Autodesk\\AutoCAD\\R24.2\\ACAD-6100:409\\Profiles\\";
  public const string AUTOCAD_2022_PROFILES_REGKEY = "Software\\Autodesk\\AutoCAD\\R24.1\\ACAD-5101:409\\Profiles\\";
  public const string CIVIL3D_2022_PROFILES_REGKEY = "Software\\Autodesk\\AutoCAD\\R24.1\\ACAD-5100:409\\Profiles\\";
  /// <summary>
  /// Each product code pairs a release key with a product key; HarmonyProfileChecker keeps only the
  /// release part, for example R24.1.
  /// </summary>
  public const string AUTOCAD_2025_PRODUCT_CODE = "R25.0\\ACAD-8101:409";
  public const string CIVIL3D_2025_PRODUCT_CODE = "R25.0\\ACAD-8100:409";
  public const string AUTOCAD_2024_PRODUCT_CODE = "R24.3\\ACAD-7101:409";
  public const string CIVIL3D_2024_PRODUCT_CODE = "R24.3\\ACAD-7100:409";
  public const string AUTOCAD_2023_PRODUCT_CODE = "R24.2\\ACAD-6101:409";
  public const string CIVIL3D_2023_PRODUCT_CODE = "R24.2\\ACAD-6100:409";
  public const string AUTOCAD_2022_PRODUCT_CODE = "R24.1\\ACAD-5101:409";
  public const string CIVIL3D_2022_PRODUCT_CODE = "R24.1\\ACAD-5100:409";
  public const string HARMONY_KEYPATH = "Software\\Pencil 9\\Harmony";
  /// <summary>
  /// HarmonyPlaylistChecker passes these as search patterns, and having no wildcards they match the
  /// exact file names in each folder.
  /// </summary>
  public const string HARMONY_PLAYLIST = "Harmony-playlist.xml";
  public const string HARMONY_PLAYLIST_PAUSE = "Harmony-playlist-pause.xml";
  public const string HARMONY_MINIMUM_VERSION = "1.5.0";
}
