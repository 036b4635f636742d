using System;
using System.IO;
using System.Windows.Forms;

namespace GK_Lib.Dialogs
{
    /// <summary>
    /// Asks for the folder and name of a survey data file (*.gkn), through Windows Forms'
    /// SaveFileDialog.
    /// </summary>
    public class SaveFileDlgEx : IDisposable
    {
        private readonly SaveFileDialog _dialog = new SaveFileDialog();

        public SaveFileDlgEx()
        {
            _dialog.Filter = "Survey data (*.gkn)|*.gkn";
            _dialog.DefaultExt = "gkn";
        }

        /// <summary>The folder, ending with a separator.</summary>
        public string Folder { get; set; }

        /// <summary>The file name without folder; the one chosen carries the extension.</summary>
        public string FileName { get; set; }

        public DialogResult ShowDialog()
        {
            _dialog.InitialDirectory = (Folder ?? "").Replace('\\', Path.DirectorySeparatorChar);
            _dialog.FileName = FileName;
            DialogResult result = _dialog.ShowDialog();
            if (result == DialogResult.OK)
            {
                Folder = Path.GetDirectoryName(_dialog.FileName) + Path.DirectorySeparatorChar;
                FileName = Path.GetFileName(_dialog.FileName);
            }
            return result;
        }

        public void Dispose()
        {
            _dialog.Dispose();
        }
    }
}
