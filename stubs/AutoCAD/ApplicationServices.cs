// Stand-in for AutoCAD (Autodesk.AutoCAD.ApplicationServices): the application, its documents and system variables,
// only the members the plug-ins call. AutoCAD itself is not rebuilt.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using Autodesk.AutoCAD.EditorInput;

namespace Autodesk.AutoCAD.ApplicationServices
{
    public static class Application
    {
        public static object AcadApplication { get; } = new Interop.AcadApplication();
        public static object Preferences => ((Interop.AcadApplication)AcadApplication).Preferences;
        public static DocumentCollection DocumentManager => Core.Application.DocumentManager;

        /// <summary>
        /// Prints the message to standard output, where AutoCAD shows a modal alert box.
        /// </summary>
        public static void ShowAlertDialog(string message) => Console.WriteLine(message);
    }

    public class DocumentCollection : IEnumerable
    {
        private readonly List<Document> documents = new List<Document>();

        internal DocumentCollection()
        {
            // Drawing1.dwg, the drawing AutoCAD starts with
            MdiActiveDocument = new Document(this);
            documents.Add(MdiActiveDocument);
        }

        public Document MdiActiveDocument { get; set; }

        /// <summary>
        /// forReadOnly is ignored, and the file is only checked to exist, not read.
        /// </summary>
        public Document Open(string fileName, bool forReadOnly)
        {
            if (!File.Exists(fileName))
                throw new Runtime.Exception("File not found: " + fileName);
            MdiActiveDocument = new Document(this);
            documents.Add(MdiActiveDocument);
            return MdiActiveDocument;
        }

        internal void Close(Document document)
        {
            documents.Remove(document);
            if (MdiActiveDocument == document)
                MdiActiveDocument = documents.Count > 0 ? documents[documents.Count - 1] : null;
        }

        public IEnumerator GetEnumerator() => documents.ToArray().GetEnumerator();
    }

    public class Document
    {
        private readonly DocumentCollection owner;

        internal Document(DocumentCollection owner) => this.owner = owner;

        public Editor Editor { get; } = new Editor();

        public void CloseAndDiscard() => owner.Close(this);
    }
}

namespace Autodesk.AutoCAD.ApplicationServices.Core
{
    public static class Application
    {
        private static readonly Dictionary<string, object> systemVariables =
            new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase) { ["CMDECHO"] = 1, ["FILEDIA"] = 1, ["CMDDIA"] = 1 };

        public static DocumentCollection DocumentManager { get; } = new DocumentCollection();

        /// <summary>
        /// Only these three variables exist here, and any other name throws KeyNotFoundException,
        /// while AutoCAD knows many more.
        /// </summary>
        public static object GetSystemVariable(string name) => systemVariables[name];

        public static void SetSystemVariable(string name, object value) => systemVariables[name] = value;
    }
}
