/*
 * Decides whether a user profile is marked for Harmony. IsHarmonyProfile first checks a "harmony"
 * marker value under the given HKCU key, then ConfirmProductProfile walks HKCU Software\Autodesk
 * for a version and product subkey whose ProfileName matches. The constructor reduces the version
 * argument to a bare release key such as R24.3, and the walk compares against that.
 */
using Microsoft.Win32;
using System;

#nullable enable
namespace SOLNOTIX.Harmony.OpenPluginCommon.R24;

public class HarmonyProfileChecker
{
  public string _keyPath;
  public string _version;
  public string _product;
  public string _profileName;

  public HarmonyProfileChecker(string keyPath, string version, string product, string profileName)
  {
    this._keyPath = keyPath;
    this._version = this.GetRegistryVersion(version);
    this._product = product;
    this._profileName = profileName;
  }

  /// <summary>
  /// Maps a string such as "R24.3\ACAD-7101:409" to "R24.3". A string without one of the four known
  /// release prefixes yields empty, which matches no version subkey, so the profile check then
  /// returns false.
  /// </summary>
  private string GetRegistryVersion(string version)
  {
    if (version.Contains("R25.0\\ACAD-"))
      return "R25.0";
    if (version.Contains("R24.3\\ACAD-"))
      return "R24.3";
    if (version.Contains("R24.2\\ACAD-"))
      return "R24.2";
    return version.Contains("R24.1\\ACAD-") ? "R24.1" : string.Empty;
  }

  public bool IsHarmonyProfile()
  {
    bool isMarked = false;
    using (RegistryKey registryKey = Registry.CurrentUser.OpenSubKey(this._keyPath))
    {
      if (registryKey != null)
      {
        // The value must be a string exactly equal to "harmony"; a missing or non-string value
        // leaves the profile unmarked.
        if (registryKey.GetValue("harmony") is string profileValue)
          isMarked = profileValue == "harmony";
        if (isMarked)
          return this.ConfirmProductProfile();
      }
    }
    return false;
  }

  private bool ConfirmProductProfile()
  {
    try
    {
      using (RegistryKey autodeskKey = Registry.CurrentUser.OpenSubKey("Software\\Autodesk"))
      {
        if (autodeskKey == null)
          return false;
        foreach (string productName in autodeskKey.GetSubKeyNames())
        {
          using (RegistryKey productKey = autodeskKey.OpenSubKey(productName))
          {
            if (productKey == null)
              continue;
            foreach (string versionName in productKey.GetSubKeyNames())
            {
              if (versionName.Equals(this._version, StringComparison.OrdinalIgnoreCase))
              {
                using (RegistryKey versionKey = productKey.OpenSubKey(versionName))
                {
                  if (versionKey == null)
                    continue;
                  foreach (string profileKeyName in versionKey.GetSubKeyNames())
                  {
                    bool isProductKey = false;
                    // The bare "ACAD-" product needs an exactly matching key name, while any other
                    // product code matches by substring.
                    if (this._product == "ACAD-")
                    {
                      if (profileKeyName == this._product)
                        isProductKey = true;
                    }
                    else if (profileKeyName.Contains(this._product))
                      isProductKey = true;
                    if (isProductKey)
                    {
                      using (RegistryKey profileKey = versionKey.OpenSubKey(profileKeyName))
                      {
                        if (profileKey == null)
                          continue;
                        // A profile key without a string ProfileName throws here, and the catch
                        // turns that into false for the whole search.
                        if ((profileKey.GetValue("ProfileName") as string).Equals(this._profileName, StringComparison.OrdinalIgnoreCase))
                          return true;
                      }
                    }
                  }
                }
              }
            }
          }
        }
        return false;
      }
    }
    catch
    {
      return false;
    }
  }
}
