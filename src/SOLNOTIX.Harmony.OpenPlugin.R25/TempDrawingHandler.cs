/*
 * Creates a blank drawing at a fixed temp path, opens it as the active document, and later closes
 * it without saving. CreateTemporaryDrawing must run first because CloseTemporaryDrawing works on
 * the document it stored.
 */
using System;
using System.IO;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.ApplicationServices;
using Application = Autodesk.AutoCAD.ApplicationServices.Core.Application;


namespace SOLNOTIX.Harmony.OpenPlugin.R25
{

    public class TempDrawingHandler
    {
        private string _tempFilePath;
        private Document _tempDoc;

        public TempDrawingHandler()
        {
            _tempFilePath = Path.Combine(Path.GetTempPath(), "Harmony-Temp-Drawing.dwg");
        }

        public bool CreateTemporaryDrawing()
        {
            try
            {
                using (Database blankDb = new Database(true, true))
                {
                    // The file is saved under the same name each time, so a previous temporary
                    // drawing there is overwritten.
                    blankDb.SaveAs(_tempFilePath, Autodesk.AutoCAD.DatabaseServices.DwgVersion.Current);
                    _tempDoc = Application.DocumentManager.Open(_tempFilePath, false);
                    Application.DocumentManager.MdiActiveDocument = _tempDoc;
                    return true;
                }
            }
            catch (Exception)
            {
                return false;
            }
        }

        public bool CloseTemporaryDrawing()
        {
            try
            {
                // Before closing, activation moves to the first other open document if the
                // temporary one is active.
                if (Application.DocumentManager.MdiActiveDocument == _tempDoc)
                {
                    var docs = Application.DocumentManager;
                    foreach (Document doc in docs)
                    {
                        if (doc != _tempDoc)
                        {
                            docs.MdiActiveDocument = doc;
                            break;
                        }
                    }
                }

                // If no temporary document was stored, this throws and the method returns false;
                // the file on disk is left in place.
                _tempDoc.CloseAndDiscard();

                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
