using System;
using System.ComponentModel;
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
            // The replace question is asked about the name that the file is written under.
            _dialog.OverwritePrompt = false;
            _dialog.FileOk += AskBeforeReplacing;
        }

        /// <summary>Gives the name that a chosen file name is written under.</summary>
        public Converter<string, string> SavedName { get; set; }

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

        private void AskBeforeReplacing(object sender, CancelEventArgs e)
        {
            string name = SavedName(Path.GetFileName(_dialog.FileName));
            e.Cancel = File.Exists(Path.Combine(Path.GetDirectoryName(_dialog.FileName), name))
                && MessageBox.Show(name + " already exists.\nDo you want to replace it?", "Save As",
                    MessageBoxButtons.YesNo, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button2) != DialogResult.Yes;
        }

        public void Dispose()
        {
            _dialog.Dispose();
        }
    }
}
