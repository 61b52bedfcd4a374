// Stand-in for AutoCAD (Autodesk.AutoCAD.DatabaseServices): a blank drawing database and the host's registry root.
using System;
using System.IO;

namespace Autodesk.AutoCAD.DatabaseServices
{
    public class Database : IDisposable
    {
        public Database(bool buildDefaultDrawing, bool noDocument) { }

        /// <summary>
        /// Ignores the version and writes a short text marker, not a real DWG file.
        /// </summary>
        public void SaveAs(string fileName, DwgVersion version) => File.WriteAllText(fileName, "AC1032");

        public void Dispose() { }
    }

    public enum DwgVersion
    {
        Current
    }

    public class HostApplicationServices
    {
        public static HostApplicationServices Current { get; } = new HostApplicationServices();

        // AutoCAD 2025
        public string UserRegistryProductRootKey { get; set; } = @"Software\Autodesk\AutoCAD\R25.0\ACAD-8101:409";
    }
}
