/*
 * Reports whether the named type resolves by assembly-qualified name; any exception during the
 * lookup yields false.
 */
using System;

#nullable enable
namespace SOLNOTIX.Harmony.OpenPluginCommon.R24;

public static class AutodeskProductChecker
{
  public static bool IsCivil3D()
  {
    try
    {
      return Type.GetType("Autodesk.Civil.ApplicationServices.Core, AeccPressurePipes, Version=20.0.0.0, Culture=neutral, PublicKeyToken=null") != null;
    }
    catch
    {
      return false;
    }
  }
}
