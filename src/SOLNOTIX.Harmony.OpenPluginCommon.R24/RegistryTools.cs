/*
 * String helpers that turn a combined version-and-product string into registry paths and codes,
 * plus a reader for a key's default value.
 */
using Microsoft.Win32;
using System;

#nullable enable
namespace SOLNOTIX.Harmony.OpenPluginCommon.R24;

public class RegistryTools
{
  public RegistryTools()
  {
  }

  /// <summary>
  /// Reads the unnamed default value of an HKCU key as text; a missing key, a missing value or an
  /// exception all give an empty string.
  /// </summary>
  public static string ReadDefaultProfileFromRegistry(string keyPath)
  {
    try
    {
      using (RegistryKey registryKey = Registry.CurrentUser.OpenSubKey(keyPath))
        return registryKey != null ? registryKey.GetValue(null)?.ToString() ?? string.Empty : string.Empty;
    }
    catch
    {
      return string.Empty;
    }
  }

  /// <summary>
  /// Order matters: "ACAD-8101:409" is tested first, then the specific Civil3D codes, and any other
  /// "Civil3D" falls back to "ACAD-8100:409". For example, "R24.2\Civil3D-6100:409" gives
  /// "ACAD-6100:409". Only the 8101 case returns the bare "ACAD-", which HarmonyProfileChecker
  /// treats as an exact key name.
  /// </summary>
  public static string DetermineAutodeskProduct(string versionAndProduct)
  {
    if (versionAndProduct.Contains("ACAD-8101:409"))
      return "ACAD-";
    if (versionAndProduct.Contains("Civil3D-7100:409"))
      return "ACAD-7100:409";
    if (versionAndProduct.Contains("Civil3D-6100:409"))
      return "ACAD-6100:409";
    if (versionAndProduct.Contains("Civil3D-5100:409"))
      return "ACAD-5100:409";
    if (versionAndProduct.Contains("Civil3D"))
      return "ACAD-8100:409";
    return versionAndProduct.Contains("ACAD-5101:409") ? "ACAD-5101:409" : string.Empty;
  }

  public static string DetermineAutodeskVersion(string versionAndProduct)
  {
    // For example, "R24.3\ACAD-7101:409" splits into two parts and gives "R24.3"; no backslash, or
    // more than one, gives empty.
    string[] parts = versionAndProduct.Split('\\');
    return parts.Length != 2 ? string.Empty : parts[0];
  }

  /// <summary>
  /// Returns the HKCU Profiles path for the release in the version string. It picks the ...100 key
  /// when the product mentions Civil3D and the ...101 key otherwise, and unknown releases give
  /// empty. These paths equal the PROFILES_REGKEY constants without their trailing backslash.
  /// </summary>
  public static string DetermineAutodeskVersionAndProduct(string version, string product)
  {
    if (version.Contains("R25.0\\ACAD-"))
    {
      if (product.Contains("Civil3D"))
        return "Software\\Autodesk\\AutoCAD\\R25.0\\ACAD-8100:409\\Profiles";
      return "Software\\Autodesk\\AutoCAD\\R25.0\\ACAD-8101:409\\Profiles";
    }
    if (version.Contains("R24.3\\ACAD-"))
    {
      if (product.Contains("Civil3D"))
        return "Software\\Autodesk\\AutoCAD\\R24.3\\ACAD-7100:409\\Profiles";
      return "Software\\Autodesk\\AutoCAD\\R24.3\\ACAD-7101:409\\Profiles";
    }
    if (version.Contains("R24.2\\ACAD-"))
    {
      if (product.Contains("Civil3D"))
        return "Software\\Autodesk\\AutoCAD\\R24.2\\ACAD-6100:409\\Profiles";
      return "Software\\Autodesk\\AutoCAD\\R24.2\\ACAD-6101:409\\Profiles";
    }
    if (!version.Contains("R24.1\\ACAD-"))
      return string.Empty;
    return product.Contains("Civil3D") ? "Software\\Autodesk\\AutoCAD\\R24.1\\ACAD-5100:409\\Profiles" : "Software\\Autodesk\\AutoCAD\\R24.1\\ACAD-5101:409\\Profiles";
  }

  /// <summary>
  /// Uses the same release and Civil3D branching as above but returns the matching PRODUCT_CODE
  /// constant. For example, R24.2 with a non-Civil3D product gives "R24.2\ACAD-6101:409".
  /// </summary>
  public static string DetermineAutodeskRegistryProductCode(string version, string product)
  {
    if (version.Contains("R25.0\\ACAD-"))
    {
      if (product.Contains("Civil3D"))
        return SolutionVariables.CIVIL3D_2025_PRODUCT_CODE;
      return SolutionVariables.AUTOCAD_2025_PRODUCT_CODE;
    }
    if (version.Contains("R24.3\\ACAD-"))
    {
      if (product.Contains("Civil3D"))
        return SolutionVariables.CIVIL3D_2024_PRODUCT_CODE;
      return SolutionVariables.AUTOCAD_2024_PRODUCT_CODE;
    }
    if (version.Contains("R24.2\\ACAD-"))
    {
      if (product.Contains("Civil3D"))
        return SolutionVariables.CIVIL3D_2023_PRODUCT_CODE;
      return SolutionVariables.AUTOCAD_2023_PRODUCT_CODE;
    }
    if (!version.Contains("R24.1\\ACAD-"))
      return string.Empty;
    return product.Contains("Civil3D") ? SolutionVariables.CIVIL3D_2022_PRODUCT_CODE : SolutionVariables.AUTOCAD_2022_PRODUCT_CODE;
  }
}
