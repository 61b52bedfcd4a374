/*
 * Holds shared names, registry paths and file locations as compile-time constants, plus static
 * fields resolved once from the machine's special folders. The static fields are filled in
 * declaration order on first use of the class, so later paths build on earlier ones.
 */
using System;
using System.IO;

namespace SOLNOTIX.Harmony.OpenPluginCommon.R25;

public static  class SolutionVariables
{
    public const    string      HARMONY_PLAYLIST                  = $"Harmony-playlist.xml";
    public const    string      HARMONY_PLAYLIST_PAUSE            = $"Harmony-playlist-pause.xml";
    /// <summary>
    /// The path has no hive root, so callers open it beneath whichever root key they choose.
    /// </summary>
    public const    string      HARMONY_KEYPATH                   = $"Software\\Cyledor\\Harmony";
      
    public const    string      HARMONY_MINIMUM_VERSION           = $"1.5.0";

    /// <summary>
    /// Each profiles key ends in a backslash, so a profile name can be appended directly to reach
    /// that profile's subkey; like the key above, these are relative to a root key.
    /// </summary>
    public const    string      AUTOCAD_2026_PROFILES_REGKEY      = $"Software\\Autodesk\\AutoCAD\\R25.1\\ACAD-9101:409\\Profiles\\";
    public const    string      CIVIL3D_2026_PROFILES_REGKEY      = $"Software\\Autodesk\\AutoCAD\\R25.1\\ACAD-9100:409\\Profiles\\";
    public const    string      AUTOCAD_2025_PROFILES_REGKEY      = $"Software\\Autodesk\\AutoCAD\\R25.0\\ACAD-8101:409\\Profiles\\";
    public const    string      CIVIL3D_2025_PROFILES_REGKEY      = $"Software\\Autodesk\\AutoCAD\\R25.0\\ACAD-8100:409\\Profiles\\";
    public const    string      AUTOCAD_2024_PROFILES_REGKEY      = $"Software\\Autodesk\\AutoCAD\\R24.3\\ACAD-7101:409\\Profiles\\";
    public const    string      CIVIL3D_2024_PROFILES_REGKEY      = $"Software\\Autodesk\\AutoCAD\\R24.3\\ACAD-7100:409\\Profiles\\";
    public const    string      AUTOCAD_2023_PROFILES_REGKEY      = $"Software\\Autodesk\\AutoCAD\\R24.2\\ACAD-6101:409\\Profiles\\";
    public const    string      CIVIL3D_2023_PROFILES_REGKEY      = $"Software\\Autodesk\\AutoCAD\\R24.2\\ACAD-6100:409\\Profiles\\";
    public const    string      AUTOCAD_2022_PROFILES_REGKEY      = $"Software\\Autodesk\\AutoCAD\\R24.1\\ACAD-5101:409\\Profiles\\";
    public const    string      CIVIL3D_2022_PROFILES_REGKEY      = $"Software\\Autodesk\\AutoCAD\\R24.1\\ACAD-5100:409\\Profiles\\";
    
    /// <summary>
    /// Each product code equals the middle segment of the profiles key for the same product and
    /// year, so the two lists must change together.
    /// </summary>
    public const    string      AUTOCAD_2025_PRODUCT_CODE         = $"R25.0\\ACAD-8101:409";
    public const    string      CIVIL3D_2025_PRODUCT_CODE         = $"R25.0\\ACAD-8100:409";  
    public const    string      AUTOCAD_2024_PRODUCT_CODE         = $"R24.3\\ACAD-7101:409";
    public const    string      CIVIL3D_2024_PRODUCT_CODE         = $"R24.3\\ACAD-7100:409";  
    public const    string      AUTOCAD_2023_PRODUCT_CODE         = $"R24.2\\ACAD-6101:409";
    public const    string      CIVIL3D_2023_PRODUCT_CODE         = $"R24.2\\ACAD-6100:409";  
    public const    string      AUTOCAD_2022_PRODUCT_CODE         = $"R24.1\\ACAD-5101:409";
    public const    string      CIVIL3D_2022_PRODUCT_CODE         = $"R24.1\\ACAD-5100:409";  

    public const    string      SOLNOTIX_DUMMY_PROFILE_NAME           = $"SOLNOTIX_TempProfile_PrefsSync";

    /// <summary>
    /// Static initializers run in textual order, so these two must stay above the fields that
    /// combine them; otherwise Path.Combine would receive null and the type initializer would fail.
    /// </summary>
    public static   string      programFilesX86Path               = Environment.GetFolderPath(Environment.SpecialFolder.ProgramFilesX86);
    public static   string      programData                       = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);

    public static   string      HARMONY_AUTODESK_PLUGINS_LOGPATH  = Path.Combine(programData, "Cyledor\\Harmony");
    /// <summary>
    /// This path is computed once from the log folder; assigning a new folder later leaves it
    /// unchanged.
    /// </summary>
    public static   string      HARMONY_AUTODESK_PLUGINS_LOGFILE  = Path.Combine(HARMONY_AUTODESK_PLUGINS_LOGPATH, "Harmony.Autodesk.Plugins.Log");

    public static   string      HARMONY_BACKSTAGE_EXE             = Path.Combine(programFilesX86Path, "Cyledor\\Harmony\\Backstage Service\\Harmony.Backstage.exe");  
    /// <summary>
    /// The file name repeats the value of HARMONY_PLAYLIST rather than referencing it, so renaming
    /// the playlist needs both edits.
    /// </summary>
    public static   string      PLAYLIST_STAGING_LOCATION         = Path.Combine(programData, "Cyledor\\Harmony\\Staging Area\\Harmony-playlist.xml"); 
}
