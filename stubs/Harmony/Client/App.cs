// Stand-in for the Harmony desktop client (Harmony.dll), which these machines lack:
// HarmonyAppLogic.App loads a playlist and prints its path and the names of its entries.
using System;
using System.Xml.Linq;

namespace HarmonyAppLogic
{
    public class App
    {
        private readonly string playlist;

        public App(string playlist) => this.playlist = playlist;

        public void LoadAndExecute()
        {
            XDocument document = XDocument.Load(playlist);
            Console.WriteLine("Harmony: running playlist " + playlist);
            foreach (XElement entry in document.Root.Elements())
                Console.WriteLine("  " + ((string)entry.Attribute("name") ?? entry.Name.LocalName));
        }
    }
}
