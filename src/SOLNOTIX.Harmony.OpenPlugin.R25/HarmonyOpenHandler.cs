/*
 * Opens a drawing file in the running AutoCAD session for editing, or reports on the active
 * document's command line when the file does not exist.
 */
using Autodesk.AutoCAD.ApplicationServices;
using System;
using Application = Autodesk.AutoCAD.ApplicationServices.Core.Application;

namespace SOLNOTIX.Harmony.OpenPlugin.R25
{
    public class HarmonyOpenHandler
    {
        public HarmonyOpenHandler() { }

        public void DrawingOpener(string drawingFullName)
        {
            DocumentCollection documentCollection = Application.DocumentManager;
            try
            {
                if (System.IO.File.Exists(drawingFullName))
                {
                    documentCollection.Open(drawingFullName, false);
                }
                else
                {
                    documentCollection.MdiActiveDocument.Editor.WriteMessage("The Drawing " + drawingFullName + " was not found." + "\n");
                }

            }
            catch (Autodesk.AutoCAD.Runtime.Exception e)
            {
                // Only AutoCAD runtime exceptions are wrapped here, keeping the original as the
                // inner exception; other exception types pass through unchanged.
                throw new Exception("Failed to Open Drawing. " + "\n", e);
            }
        }
    }

}
