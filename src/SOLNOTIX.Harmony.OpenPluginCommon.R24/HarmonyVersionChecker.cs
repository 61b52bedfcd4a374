/*
 * Reads the installed Harmony version from the registry and compares it with the minimum held in
 * SolutionVariables.
 */
using Microsoft.Win32;
using System;

#nullable enable
namespace SOLNOTIX.Harmony.OpenPluginCommon.R24;

public class HarmonyVersionChecker
{
  public HarmonyVersionChecker()
  {
  }

  public bool IsHarmonyDesktopInstalled()
  {
    // False when no version is readable, and also when the minimum string fails to parse. For
    // example, installed 1.4.9 against 1.5.0 gives false, and 1.5.0 gives true.
    if (!this.TryGetInstalledVersion(out Version? version))
      return false;
    return Version.TryParse(SolutionVariables.HARMONY_MINIMUM_VERSION, out Version minimumVersion) && version >= minimumVersion;
  }

  public bool TryGetInstalledVersion(out Version? version)
  {
    version = null;
    // The lookup order is machine 64-bit, machine 32-bit, user 64-bit, then user 32-bit. The first
    // non-null value wins even if it then fails to parse.
    string registryValue = HarmonyVersionChecker.GetRegistryValue(RegistryHive.LocalMachine, RegistryView.Registry64, "Software\\Pencil 9\\Harmony\\Update", "CurrentVersion") ?? HarmonyVersionChecker.GetRegistryValue(RegistryHive.LocalMachine, RegistryView.Registry32, "Software\\Pencil 9\\Harmony\\Update", "CurrentVersion") ?? HarmonyVersionChecker.GetRegistryValue(RegistryHive.CurrentUser, RegistryView.Registry64, "Software\\Pencil 9\\Harmony\\Update", "CurrentVersion") ?? HarmonyVersionChecker.GetRegistryValue(RegistryHive.CurrentUser, RegistryView.Registry32, "Software\\Pencil 9\\Harmony\\Update", "CurrentVersion");
    return Version.TryParse(registryValue, out version);
  }

  private static string? GetRegistryValue(
    RegistryHive hive,
    RegistryView view,
    string subKeyPath,
    string valueName)
  {
    try
    {
      using (RegistryKey baseKey = RegistryKey.OpenBaseKey(hive, view))
      {
        using (RegistryKey subKey = baseKey.OpenSubKey(subKeyPath, false))
        {
          // A missing subkey leaves subKey null, and a value of any type is turned into text by
          // ToString.
          object value = subKey?.GetValue(valueName);
          if (value != null)
            return value.ToString();
        }
      }
      return null;
    }
    catch
    {
      return null;
    }
  }
}
