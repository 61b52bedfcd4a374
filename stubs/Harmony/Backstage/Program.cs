// Stand-in for the Harmony desktop backstage service (backstage.exe), which these machines lack.
// "backstage.exe autodesk" launches the staged playlist for Autodesk; anything else prints the usage.
using System;

namespace HarmonyBackstage
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length == 1 && args[0] == "autodesk")
            {
                Console.WriteLine("Harmony backstage: launching the staged playlist for Autodesk.");
                return 0;
            }
            Console.WriteLine("usage: backstage.exe autodesk");
            return 1;
        }
    }
}
