// Stand-in for AutoCAD (Autodesk.AutoCAD.Windows): the file dialog, answered on standard input.
using System;
using System.Windows.Forms;

namespace Autodesk.AutoCAD.Windows
{
    public class OpenFileDialog
    {
        private readonly string title;

        /// <summary>
        /// Keeps only the title; the default name, extension, dialog name and flags are ignored.
        /// </summary>
        public OpenFileDialog(string title, string defaultName, string extension, string dialogName, OpenFileDialogFlags flags) => this.title = title;

        public string Filename { get; private set; }

        public DialogResult ShowDialog()
        {
            Console.Write(title + ": ");
            Filename = Console.ReadLine();
            return string.IsNullOrWhiteSpace(Filename) ? DialogResult.Cancel : DialogResult.OK;
        }

        [Flags]
        public enum OpenFileDialogFlags
        {
            SearchPath = 4
        }
    }
}
