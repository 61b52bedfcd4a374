/*
 * Loads a client DLL from under the 32-bit Program Files folder, creates its HarmonyAppLogic.App
 * with the playlist as the constructor argument, and invokes that type's parameterless
 * LoadAndExecute. Every failure, including the file, type and method exceptions thrown here, is
 * caught and written to the log instead of reaching the caller.
 */
using System;
using System.IO;
using System.Reflection;

#nullable enable
namespace SOLNOTIX.Harmony.OpenPluginCommon.R24;

public class HarmonyDesktopApp
{
  public HarmonyDesktopApp()
  {
  }

  public void LoadAndExecute(string playlist)
  {
    try
    {
      Logger.LogInfo("LoadAndExecute()");
      // The two combines nest "client" twice, so the path ends in client\client\bin\Harmony.dll.
      string path = Path.Combine(Path.Combine(SolutionVariables.programFilesX86Path, "Pencil 9\\Harmony", "client"), "client\\bin\\Harmony.dll");
      Logger.LogInfo("   loading => ");
      if (!File.Exists(path))
      {
        Logger.LogInfo("   Trigger FileNotFoundException");
        throw new FileNotFoundException("Required dll was not found => " + path);
      }
      Logger.LogInfo("   assembly string is good");
      Assembly assembly = Assembly.LoadFrom(path);
      Logger.LogInfo("   assembly loaded");
      Type type = assembly.GetType("HarmonyAppLogic.App");
      if (type == null)
      {
        Logger.LogInfo("   trigger TypeLoadException");
        throw new TypeLoadException("Required type 'HarmonyAppLogic.App' not found in required dll.");
      }
      Logger.LogInfo("   type is good");
      // Activator picks the App constructor that takes one argument compatible with the playlist
      // string.
      object app = Activator.CreateInstance(type, playlist);
      MethodInfo method = type.GetMethod("LoadAndExecute");
      if (method == null)
        throw new MissingMethodException("'LoadAndExecute' was not found in HarmonyAppLogic.App");
      method.Invoke(app, new object[0]);
    }
    catch (Exception ex)
    {
      Logger.LogError(ex);
    }
  }
}
