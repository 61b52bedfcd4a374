using Microsoft.Win32;
using System;

#nullable enable
namespace SOLNOTIX.Harmony.OpenPluginCommon.R24;

public class HarmonyVersionChecker
{
  public HarmonyVersionChecker()
    : base()
  {
  }

  public bool IsHarmonyDesktopInstalled()
  {
    Version? version;
    if (!this.TryGetInstalledVersion(out version))
      return false;
    Version result;
    return Version.TryParse("1.5.0", out result) && version >= result;
  }

  public bool TryGetInstalledVersion(out Version? version)
  {
    version = (Version) null;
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
          object obj = subKey?.GetValue(valueName);
          if (obj != null)
            return obj.ToString();
        }
      }
      return (string) null;
    }
    catch
    {
      return (string) null;
    }
  }
}
