/*
 * Lets the user mark data files in the inherited selection grid and copy them into a chosen
 * folder. The Export menu first checks that at least one row is marked, then asks for a folder,
 * copies the marked files there and closes with OK. ExportPath carries the starting folder in and
 * the used folder out.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using MobilePractices.OpenFileDialogEx;

namespace GK_604_IRA.View.Dialog
{
    /// <summary>
    /// Copies the data files the user selects into a folder the user chooses.
    /// </summary>
    public class DataExportDialog : GK_Lib.Dialogs.DataFileSelectionDlg
    {
        public DataExportDialog(string[] dataFilePaths, string holeName, bool selectMultiple)
            : base(dataFilePaths, holeName, selectMultiple)
        {
            Text = "Export Data Files";
            MenuItem menuCancel = new MenuItem();
            menuCancel.Text = "Cancel";
            menuCancel.Click += menuCancel_Click;
            MenuItem menuExport = new MenuItem();
            menuExport.Text = "Export";
            menuExport.Click += menuExport_Click;
            mainMenu1.MenuItems.Add(menuCancel);
            mainMenu1.MenuItems.Add(menuExport);
        }

        /// <summary>The folder offered first; after an export, the folder the files went to.</summary>
        public string ExportPath { get; set; }

        private void menuExport_Click(object sender, EventArgs e)
        {
            // Checked before the folder picker, so the user is not asked for a folder when nothing
            // would be copied.
            if (Selected().Count == 0)
            {
                MessageBox.Show("No data files selected to export. Please select at least one.", "Data Export",
                    MessageBoxButtons.OK, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1);
                return;
            }

            OpenFileDialogEx ofd = new OpenFileDialogEx();
            ofd.SelectionMode = OpenFileDialogEx.SelectionModes.FolderSelect;
            ofd.Text = "Select Export Folder";
            ofd.InitialDirectory = ExportPath;
            DialogResult dr = ofd.ShowDialog();
            // The chosen path is taken before Dispose; on cancel nothing is copied and the dialog
            // stays open.
            string folder = ofd.CurrentPath;
            ofd.Dispose();
            if (dr != DialogResult.OK)
            {
                return;
            }
            MessageBox.Show(Export(folder), "Data Export");
            DialogResult = DialogResult.OK;
            Close();
        }

        /// <summary>The files whose row is marked "Yes".</summary>
        private List<FileInfo> Selected()
        {
            List<FileInfo> selected = new List<FileInfo>();
            for (int i = 0; i < _dataTab.Rows.Count; i++)
            {
                // Row i of _dataTab must match _fileInfo[i]. Column 1 holds the mark and is
                // compared after trimming, so " Yes " counts but "yes" does not.
                if ("Yes" == ((string)_dataTab.Rows[i][1]).Trim())
                {
                    selected.Add(_fileInfo[i]);
                }
            }
            return selected;
        }

        /// <summary>Copies the selected files into folder, which becomes ExportPath; returns the summary.</summary>
        private string Export(string folder)
        {
            List<FileInfo> selected = Selected();
            foreach (FileInfo file in selected)
            {
                // Overwrites a file of the same name in the target folder. If a copy throws, files
                // copied before it stay and ExportPath is not updated.
                file.CopyTo(Path.Combine(folder, file.Name), true);
            }
            ExportPath = folder;
            return "Exported " + selected.Count + " data file(s) to \"" + folder + "\".";
        }
    }
}
