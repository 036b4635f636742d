// Stand-in for MobilePractices.OpenFileDialogEx (a file and folder picker for Windows CE).
// On the desktop it hands on to Windows Forms' own OpenFileDialog (files) and
// FolderBrowserDialog (folders).
using System;
using System.IO;
using System.Windows.Forms;

namespace MobilePractices.OpenFileDialogEx
{
    /// <summary>
    /// Picks a file (default) or a folder. Filter is a plain wildcard such as "*.gkn".
    /// </summary>
    public class OpenFileDialogEx : IDisposable
    {
        /// <summary>
        /// What the dialog picks. The three folder names mean the same.
        /// </summary>
        public enum SelectionModes
        {
            RegularFileSelect,
            Folder,
            Folders,
            FolderSelect
        }

        private CommonDialog _dialog;

        public string Text { get; set; }
        public SelectionModes SelectionMode { get; set; }
        public string InitialDirectory { get; set; }
        public string Filter { get; set; }

        /// <summary>Full path of the chosen file.</summary>
        public string FileName { get; private set; }

        /// <summary>The chosen folder.</summary>
        public string CurrentPath { get; private set; }

        public DialogResult ShowDialog()
        {
            // CE paths such as "\My Documents" rarely exist here: start in the user's documents.
            string dir = (InitialDirectory ?? "").Replace('\\', Path.DirectorySeparatorChar);
            if (dir.Length == 0 || !Directory.Exists(dir))
            {
                dir = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
            }
            DialogResult result;
            if (SelectionMode == SelectionModes.RegularFileSelect)
            {
                OpenFileDialog ofd = new OpenFileDialog();
                _dialog = ofd;
                ofd.Title = Text;
                ofd.InitialDirectory = dir;
                if (!string.IsNullOrEmpty(Filter)) ofd.Filter = Filter + "|" + Filter;
                result = ofd.ShowDialog();
                FileName = ofd.FileName;
            }
            else
            {
                FolderBrowserDialog fbd = new FolderBrowserDialog();
                _dialog = fbd;
                fbd.Description = Text;
                fbd.SelectedPath = dir;
                result = fbd.ShowDialog();
                CurrentPath = fbd.SelectedPath;
            }
            return result;
        }

        public void Dispose()
        {
            if (_dialog != null) _dialog.Dispose();
            _dialog = null;
        }
    }
}
