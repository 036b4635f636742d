using System.Data;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using GK_Lib.utils;

namespace GK_Lib.Dialogs
{
    /// <summary>
    /// Lists data files in a grid with a "Selected" column that a tap toggles between "No" and
    /// "Yes". Derived dialogs add the menus and read the choice from _dataTab and _fileInfo.
    /// </summary>
    public class DataFileSelectionDlg : DialogBase
    {
        private const string NO_STRING = "     No";
        private const string YES_STRING = "     Yes";

        /// <summary>One row per file: column 0 the file name, column 1 the selection text.</summary>
        protected DataTable _dataTab;
        /// <summary>The files, in the same order as the rows of _dataTab.</summary>
        protected FileInfo[] _fileInfo;
        private readonly DataGridEx _dataGrid;
        private readonly bool _selectMultiple;

        /// <param name="files">Full paths of the files to list.</param>
        /// <param name="name">Shown above the list (e.g. the hole name).</param>
        /// <param name="selectMultiple">False: selecting a file deselects the others.</param>
        public DataFileSelectionDlg(string[] files, string name, bool selectMultiple)
        {
            _selectMultiple = selectMultiple;
            ClientSize = new Size(ScaleX(240), ScaleY(268));
            int pad = ScaleX(3);

            Label caption = new Label();
            caption.Text = "Hole: " + name;
            caption.Font = new Font(Font, FontStyle.Bold);
            caption.SetBounds(pad, pad, ClientSize.Width - 2 * pad, caption.Font.Height + pad);

            _dataGrid = new DataGridEx();
            _dataGrid.SetBounds(pad, caption.Bottom + pad, ClientSize.Width - 2 * pad, ClientSize.Height - caption.Bottom - 2 * pad);
            _dataGrid.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            Controls.Add(caption);
            Controls.Add(_dataGrid);

            _dataTab = new DataTable("Files");
            _dataTab.Columns.Add("File Name");
            _dataTab.Columns.Add("Selected");
            _fileInfo = new FileInfo[files.Length];
            for (int i = 0; i < files.Length; i++)
            {
                _fileInfo[i] = new FileInfo(files[i]);
                _dataTab.Rows.Add(_fileInfo[i].Name, NO_STRING);
            }
            // The name column takes what the selection column and the scroll bar leave.
            int selectWidth = ScaleX(60);
            _dataGrid.HiRes = _hiRes;
            _dataGrid.SetColumnStyles(new string[] { "File Name", "Selected" },
                new int[] { _dataGrid.Width - selectWidth - ScaleX(24), selectWidth }, _dataTab);
            _dataGrid.CellSelected += DataGrid_CellSelected;
        }

        private void DataGrid_CellSelected(object sender, SelectionEventArgs e)
        {
            if (e.Column != 1)
            {
                return;
            }
            bool select = (string)e.CellValue != YES_STRING;
            if (select && !_selectMultiple)
            {
                foreach (DataRow row in _dataTab.Rows)
                {
                    row[1] = NO_STRING;
                }
            }
            _dataTab.Rows[e.Row][1] = select ? YES_STRING : NO_STRING;
            _dataGrid.ClearSelection();
        }
    }
}
