/*
 * Shows a list of entries, each passed in as a full path, in a grid whose second column marks each
 * row "Yes" or "No". It then either deletes the marked files and folders, or moves the marked
 * folders back into the workspace configuration. A caller constructs the dialog, may call
 * InfoPaneInit to add read-only boxes under the grid, and then calls InitGrid with the kind of
 * element; InitGrid splits each entry name into parts kept in _fileComponents and adds one row per
 * entry. Clicking the selection cell or using the context menu flips a mark, and selecting a row
 * shows its parts in the info pane. Delete and Restore walk the rows by index, so row i,
 * _fileNames[i] and _fileComponents[i] must describe the same entry, and both close the dialog
 * when done.
 */
using System;
using GK_Lib;
using GK_Lib.utils;
using System.Windows.Forms;
using System.Data;
using System.IO;
using Caltetix_Lib.Workspace.Manager;
using Caltetix_Lib.Workspace.Configuration;
using MobilePractices.OpenFileDialogEx;
using Directory = System.IO.Directory;

namespace GK_604_IRA.View.Dialog
{
    /// <summary>
    /// This class implements basic delete/restore functionality.
    /// </summary>
    public class DeleteRestoreBase : GK_Lib.Dialogs.DialogBase
    {
        const int NAME = 2;
        /// <summary>
        /// Positions within the parts of an entry name once it is split on '!': part 0 is the
        /// workspace or probe library name, part 1 the project or probe name, and part 2 the hole
        /// name. For data files, part 0 is instead the write time, as built in InitGrid.
        /// </summary>
        const int HOLE_NAME = 2;
        const int PROJ_NAME = 1;
        const int DATE_TIME = 0;
        /// <summary>
        /// Cancel closes the dialog without touching any file.
        /// </summary>
        private MenuItem menuCancel;
        private MenuItem menu;
        /// <summary>
        /// Grid bound to _dataTab; it is protected so derived dialogs can reach it.
        /// </summary>
        protected DataGridEx dataGridEx1;
        private MenuItem menuDelete;
        private MenuItem menuRestore;
        /// <summary>
        /// Kind of element being listed, set by InitGrid. Cast to int, it indexes _nameIdx,
        /// _elementNames and _elementNamesPlural, and it also picks the restore routine.
        /// </summary>
        private ConfigElements _projXplorerElem;

        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Standard dispose pattern: the designer container is disposed only on an explicit
        /// Dispose, then the base form is released.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the menus and grid. The Cancel item sits directly on the main menu, while Delete
        /// and Restore sit under "Menu". The title set here stays unless the title-taking
        /// constructor overwrites it afterwards.
        /// </summary>
        private void InitializeComponent()
        {
            this.menuCancel = new MenuItem();
            this.menu = new MenuItem();
            this.dataGridEx1 = new DataGridEx();
            this.menuDelete = new MenuItem();
            this.menuRestore = new MenuItem();
            this.SuspendLayout();
            // 
            // mainMenu1
            // 
            this.mainMenu1.MenuItems.Add(this.menuCancel);
            this.mainMenu1.MenuItems.Add(this.menu);
            // 
            // menuCancel
            // 
            this.menuCancel.Text = "Cancel";
            this.menuCancel.Click += new System.EventHandler(this.menuCancel_Click);
            // 
            // menu
            // 
            this.menu.MenuItems.Add(this.menuDelete);
            this.menu.MenuItems.Add(this.menuRestore);
            this.menu.Text = "Menu";
            // 
            // dataGridEx1
            // 
            this.dataGridEx1.Location = new System.Drawing.Point(3, 3);
            this.dataGridEx1.Name = "dataGridEx1";
            this.dataGridEx1.Size = new System.Drawing.Size(234, 161);
            this.dataGridEx1.TabIndex = 0;
            // 
            // menuDelete
            // 
            this.menuDelete.Text = "Delete";
            this.menuDelete.Click += new System.EventHandler(this.menuDelete_Click);
            // 
            // menuRestore
            // 
            this.menuRestore.Text = "Restore";
            this.menuRestore.Click += new System.EventHandler(this.menuRestore_Click);
            // 
            // DeleteRestoreBase
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = AutoScaleMode.Dpi;
            this.AutoScroll = true;
            this.ClientSize = new System.Drawing.Size(240, 268);
            this.Controls.Add(this.dataGridEx1);
            this.Menu = this.mainMenu1;
            this.Name = "DeleteRestoreBase";
            this.Text = "DataExportDialog";
            this.ResumeLayout(false);
        }
        
        // list labels (name and selected yes/no) we need 3 in the Data Files restore list, name, parent path, selected yes/no
        private string[] _header = new string[] {"File Name", "Selected"};

        /// <summary>
        /// Builds no controls and leaves _fileNames null, so InitGrid cannot run on an instance
        /// made this way.
        /// </summary>
        public DeleteRestoreBase()
        {}

        // list filenames to show in the list
        private string[] _fileNames = null;

        /// <summary>
        /// The fields must be set before InitControls, because it sizes the columns from _header
        /// and builds the table from it; the title is applied after InitializeComponent so that the
        /// designer text does not overwrite it.
        /// </summary>
        public DeleteRestoreBase(string[] files, string[] header, string title)
        {
            _fileNames = files;
            _header = header;
            InitializeComponent();
            this.Text = title;
            InitControls();
        }

        /// <summary>
        /// Uses the caller's column widths. When wids is null or empty, InitControls computes
        /// widths instead, and the dialog keeps the designer title.
        /// </summary>
        public DeleteRestoreBase(string[] files, string[] header, int[] wids)
        {
            _fileNames = files;
            _header = header;
            _wids = wids;
            InitializeComponent();
            InitControls();
        }
#region Constants
        // selected strings for table and dialogs

        string NO_STRING = "     No";
        /// <summary>
        /// Cell text for the selection column. The click handler compares with these exactly, so
        /// the padding matters; InitGrid switches both to two-space padding for data files, and
        /// Delete and Restore trim before comparing with "Yes".
        /// </summary>
        string YES_STRING = "     Yes";
        /// <summary>
        /// Index of the Yes/No column; InitGrid always sets it to 1, matching the second header
        /// column.
        /// </summary>
        int _selectCol = 1;
        /// <summary>
        /// Singular and plural labels for the result messages, ordered to match the numeric values
        /// of ConfigElements.
        /// </summary>
        string[] _elementNames = new string[] {"Data File", "Hole", "Project", "Workspace", "Probe", "Probe Library"};
        string[] _elementNamesPlural = new string[] {"Data Files", "Holes", "Projects", "Workspaces", "Probes", "Probe Libraries"};

        /// <summary>
        /// Set while the cell-selection handler runs, so that a selection event raised from inside
        /// it returns at once instead of toggling the mark a second time.
        /// </summary>
        bool _inCellSelectHandler = false;
        /// <summary>
        /// Horizontal padding in unscaled pixels; InitControls rescales it once for the screen.
        /// </summary>
        int _xPad = 5;
        /// <summary>
        /// Number of info pane text boxes; it stays 0 until InfoPaneInit runs, and then
        /// UpdateInfoPane writes no boxes.
        /// </summary>
        int _infoPaneItems = 0;
        int[] _wids = null;
        /// <summary>
        /// For each kind of element, which split part is shown in the grid: for example, the hole
        /// name for holes, the project name for projects, and the workspace name for workspaces.
        /// </summary>
        int[] _nameIdx = new int[] {HOLE_NAME, HOLE_NAME, PROJ_NAME, DATE_TIME, PROJ_NAME, DATE_TIME};
        /// <summary>
        /// Rows hold one string per header column, and the selection column carries the padded
        /// Yes/No text.
        /// </summary>
        DataTable _dataTab = null;
#endregion
#region Info Pane TextBoxes
        // Info Pane controls
        TextBox _fileName  = new TextBox();
        /// <summary>
        /// These three boxes are created with the form and disposed on closing; the info pane uses
        /// _infoTxtBoxes instead.
        /// </summary>
        TextBox _filePath  = new TextBox();
        TextBox _lastMod   = new TextBox();
        /// <summary>
        /// One box per caption from InfoPaneInit, filled in reverse part order by UpdateInfoPane.
        /// </summary>
        TextBox[] _infoTxtBoxes = null;
        /// <summary>
        /// Group box below the grid holding the caption rows; it is created by InfoPaneInit.
        /// </summary>
        GroupingPanel _myPane = null;

#endregion

#region Member Variables

        /// <summary>Path separators: '\\' in the code's own paths, '/' in Mono's directory listings.</summary>
        private static readonly char[] _separators = { '\\', '/' };
        /// <summary>
        /// Folder part of the first entry, including its trailing separator, set by InitGrid.
        /// </summary>
        private string _path = "";
        /// <summary>
        /// Split parts of each entry, indexed the same way as _fileNames and the grid rows.
        /// </summary>
        private string[][] _fileComponents = null;

#endregion
        // context menu stuff
        ContextMenu _cm = new ContextMenu();
        /// <summary>
        /// Context menu items that set the current row's mark without toggling it.
        /// </summary>
        MenuItem _deselectFile = new MenuItem();
        MenuItem _selectFile = new MenuItem();

#region Private Methods

        /// <summary>
        /// Adds a row with a single name and the selection column set to the five-space "No". That
        /// padding matches the default NO_STRING, so the click handler can flip it.
        /// </summary>
        private void AddRow( string val )
        {
            DataRow r = _dataTab.NewRow();
            r[0] = val;
            r[_selectCol] = "     No";
            _dataTab.Rows.Add( r );
            
            // select newly added
            int idx = _dataTab.Rows.Count-1;

            dataGridEx1.ClearSelection();
            dataGridEx1.RowSelect( idx, 1 );  // select column of selection column
            dataGridEx1.RowSelect( idx, 0 );  // select first column of row
        }

        /// <summary>
        /// Copies vals into the row column by column, so vals must have no more entries than the
        /// table has columns. The caller supplies the Yes/No text itself.
        /// </summary>
        private void AddRow( string[] vals )
        {
            int i = 0;
            DataRow r = _dataTab.NewRow();
            foreach( string val in vals )  r[i++] = val;  // files

            _dataTab.Rows.Add(r);

            // select newly added
            int idx = _dataTab.Rows.Count-1;

            dataGridEx1.ClearSelection();
            dataGridEx1.RowSelect( idx, 1 );  // select column of selection column
            dataGridEx1.RowSelect( idx, 0 );  // select first column of row
        }


        /// <summary>
        /// Every column is a string column named after its header. If adding a column throws, the
        /// message is shown and the table is returned with only the columns added before the
        /// failure.
        /// </summary>
        private DataTable CreateNewDataTable( string[] hdr )
        {
            DataTable dt = new DataTable("NewOrder");
            try
            {
                foreach( string name in hdr )
                    dt.Columns.Add(new DataColumn(name, Type.GetType("System.String")));
                return dt;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
                return dt;   // return empty table
            }
        }

        // Look up the project by name, report if it cannot be found
        private ProjectConfig GetProject( WorkspaceConfig wc, string projectName, string hole )
        {
            // An empty id means the workspace has no project of that name; the user is then told
            // which hole needs it, and null makes the caller skip that hole.
            string projId = wc.GetProjectId( projectName );
            string fmt;
            
            if( "" == projId ) {
                fmt = "Hole {0} requires existing project: {1} for restoration. Project: {1} cannot be found. Restoration cannot continue!";
                MessageBox.Show(string.Format(fmt, hole, projectName), "Restore Holes", MessageBoxButtons.OK, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1);
                return null;
            }
            return wc.GetProject(projId);
        }

        // Get or calculate column widths for list
        private void InitControls()
        {
            // Scaled once here, because both constructors call InitControls exactly once.
            _xPad = ScaleX(_xPad);
            ControlBox = false;

            // Takes the scroll bar width off the grid width. At a grid width of 234, with 20 left
            // after scaling, wd is 214.
            int wd = dataGridEx1.Width - ScaleX(20);  //subtract width of scroll bar
            // Default split for the grid: two columns get 75% and 25%, so wd 214 gives 160 and 53.
            // Three columns get 25%, 50% and 25%, giving 53, 107 and 53. Any other column count
            // leaves every width at 0.
            if (null == _wids || 0 == _wids.Length)  // 3 and 2 column case needs to be corrected for the widths passed
            {
                int cols = _header.Length;
                _wids = new int[cols];
                if( 2 == cols ) { _wids[0] = (int)(wd*0.75);  _wids[1] = (int)(wd*0.25); }
                else if( 3 == cols ) { _wids[0] = (int)(wd*.25);  _wids[1] = (int)(wd*.50); _wids[2] = (int)(wd*.25); }
            }
            // The table is built from the same header array that the column styles use, so column
            // names and grid styles line up.
            _dataTab = CreateNewDataTable( _header );
            dataGridEx1.HiRes = true;
            dataGridEx1.SetColumnStyles(_header, _wids, _dataTab);

            // Set up context menu for dataGridEx1
            _selectFile.Text = "Select";
            _selectFile.Click += new System.EventHandler(selectFile_Click);
            _cm.MenuItems.Add(_selectFile);

            _deselectFile.Text = "Deselect";
            _deselectFile.Click += new System.EventHandler(deselectFile_Click);
            _cm.MenuItems.Add(_deselectFile);

            dataGridEx1.ContextMenu = _cm;
            // The closing handler releases the table, pane, menus and event hooks created here and
            // in InfoPaneInit.
            Closing += new System.ComponentModel.CancelEventHandler( DeleteRestoreBase_Closing);
            
        }


        // Update the InfoPane for the row passed in
        // If no info is available, empty out fields
        private void UpdateInfoPane(int row)
        {
            // Parts are written from the last part backwards. For a hole entry "WS1!ProjA!Hole7"
            // with three captions, box 0 gets "Hole7", box 1 "ProjA" and box 2 "WS1"; the row must
            // have at least as many parts as there are boxes.
            int N = _infoPaneItems;
            int k = _fileComponents[row].Length - 1; // last index
            for( int i = 0; i < N; i++ )
            {
                // fileComponents[row] has same number of items or more
                // slots (info pane items) are ordered the same way although
                // may not be the same number
                UpdateInfoText( i, _fileComponents[row][k--] );
            }
            // make sure current cell is selected
            dataGridEx1.RowSelect(row, 0);
        }

        /// <summary>
        /// idx must be below _infoPaneItems, because the array is sized by the caption count.
        /// </summary>
        private void UpdateInfoText( int idx, string msg )
        {
            _infoTxtBoxes[idx].Text = msg;
        }

        /// <summary>
        /// Call this before InitGrid: InitGrid fills the boxes for the first row straight away, and
        /// with no boxes yet nothing is shown until the user selects a row. The pane is placed 5
        /// scaled pixels below the grid.
        /// </summary>
        public void InfoPaneInit( string infoTitle, string[] captions )
        {
            int i = 0;
            int bottom = 0;
            // set up info pane stuff
            _myPane = new GroupingPanel(infoTitle, true);
            _myPane.Location = new System.Drawing.Point(_xPad, dataGridEx1.Bottom + ScaleY(5));

            // ensure spacing and size is uniform
            _myPane.Xpad = _xPad;
            _myPane.Ypad = ScaleY(5);
            _myPane.InitialPad = ScaleY(20);
            _myPane.InterPad = ScaleY(3);
            _myPane.CtrlHite = ScaleY(12);
            _myPane.ValueWidth = ScaleX(130);
            _myPane.Width = this.Width - (ScaleX(10));
            _myPane.CtrlFont = new System.Drawing.Font("Tahoma", 8, System.Drawing.FontStyle.Regular);

            // One read-only text box per caption. The pane height is the bottom of the last box
            // plus 10 scaled pixels, so an empty caption list gives a pane only 10 pixels tall.
            _infoPaneItems = captions.Length;
            _infoTxtBoxes = new TextBox[_infoPaneItems];

            // one textbox for each caption and expand depending on space
            foreach ( string s in captions ) 
            {
                _infoTxtBoxes[i] = new TextBox();
                _myPane.AddPropertyDisplayRow(s, _infoTxtBoxes[i]);
                _infoTxtBoxes[i].ReadOnly = true;
                bottom = _infoTxtBoxes[i++].Bottom;
            }
             
            // change size of control to include textboxes
            _myPane.Size = new System.Drawing.Size( this.Width - 2*(_xPad),  bottom + ScaleY(10) ); 
            // The pane is added to the form last, after its rows and size are final.
            _myPane.Visible = true;
            this.Controls.Add(_myPane);
        }

        /// <summary>
        /// Initialize the grid with the file information passed to the constructor
        /// </summary>
        /// <param name="element">This represents the datacube config element being dealt with</param>
        public void InitGrid( ConfigElements element )
        {
            int idx = 0;
            int j = 0;
            int row = 0;
            string[] fl = null;

            // Kept for the Delete and Restore handlers, which pick messages and restore routines
            // from it.
            _projXplorerElem = element;

            // An empty list leaves the grid empty and skips both UpdateInfoPane and the selection
            // hook.
            if (0 == _fileNames.Length) return;   // don;t do anything

            // initialize necessary data structures for grid, infopane and selection list
            _fileComponents = new string[_fileNames.Length][];
            // The cut point is taken from the first entry and applied to every entry, so all
            // entries must share that folder. For "\Trash\A!B!C", idx is 7 and _path is "\Trash\".
            idx = _fileNames[0].LastIndexOfAny(_separators) + 1;    
            _path = _fileNames[0].Substring(0, idx);    // get rid of the file name and keep the path  

            // Chooses which split part becomes the visible name; for example, 2 for holes shows
            // the hole name.
            j = _nameIdx[(int)_projXplorerElem];

            // Rows are added before the CellSelected handler is attached at the end of this
            // method, so the RowSelect calls in AddRow cannot reach the toggle logic while the
            // grid is filled.
            foreach (string fileName in _fileNames)
            {
                // Every entry is cut at the same offset idx that was taken from the first entry.
                string fName = fileName.Substring(idx); // file name without path
                switch (element)
                {
                    case ConfigElements.Data:
                        string[] fields = { "", "  No" };
                        fl = new string[3];
                        // The data file's prefix before its first underscore becomes the third
                        // part. A name without '_' makes IndexOf return -1, and Substring then
                        // throws.
                        fl[2] = fName.Substring(0, fName.ToUpper().IndexOf('_'));
                        // Walks up the path and keeps the name of the folder two levels above the
                        // one holding the file. For "\ws\p12\h3\run\A_1.dat" this yields "p12",
                        // which the current workspace then maps to a project name.
                        string s = fileName.Substring(0, fileName.LastIndexOfAny(_separators));
                        s = s.Substring(0, s.LastIndexOfAny(_separators));  // hole
                        s = s.Substring(0, s.LastIndexOfAny(_separators)); // project
                        s = s.Substring(s.LastIndexOfAny(_separators) + 1);
                        fl[1] = WorkspaceManager.Instance.CurrentWorkspace.GetProjectName(s);

                        // Data rows use two-space padding, so both selection strings are switched
                        // to match the text put into fields[1] below.
                        NO_STRING = "  No";
                        YES_STRING = "  Yes";
                        // Refresh makes sure the write time is read from disk now, not from
                        // earlier cached information.
                        FileInfo fileInformation = new FileInfo(fileName);
                        fileInformation.Refresh();
                        // The parts become {write time, project name, prefix}, which the info pane
                        // shows in reverse order.
                        fl[0] = fileInformation.LastWriteTime.ToString("MM/dd/yyyy HH:mm:ss");
                        _fileComponents[row++] = fl;

                        // The grid shows the full file name without its folder, with "No" in the
                        // selection column.
                        fields[0] = fileName.Substring(idx); // file name without path
                        fields[1] = NO_STRING;
                        AddRow( fields );
                        _selectCol = 1;  // add selection column, selected = "No"
                        // Restore is turned off for data files, so the only action left for them
                        // is Delete.
                        menuRestore.Enabled = false;
                        break;

                    case ConfigElements.Hole:
                    case ConfigElements.Project:
                    case ConfigElements.Workspace:
                    case ConfigElements.Probe:
                    case ConfigElements.ProbeLib:
                        // Entries such as "WS1!ProjA!Hole7" split into their parts. A name with
                        // fewer parts than _nameIdx asks for makes fl[j] throw.
                        fl = fName.Split('!');
                        _fileComponents[row++] = fl;
                        // Element kinds not listed above add no row and no parts.
                        AddRow( fl[j] );
                        _selectCol = 1;  // add selection column, selected = "No"
                        break;
                    default:
                        break;
                }
            }
            // show info for first row
            UpdateInfoPane(0);
            // add event handler for selection changes
            dataGridEx1.CellSelected += new SelectionEvent(this.dataGridEx1_CellSelected);
        }

#endregion
#region Events
        /// <summary>
        /// Any cell selection refreshes the info pane for its row. Only a click in the selection
        /// column flips that row between the current YES_STRING and NO_STRING.
        /// </summary>
        private void dataGridEx1_CellSelected(object sender, SelectionEventArgs e)
        {
            if (_inCellSelectHandler) return;
            _inCellSelectHandler = true;
            int nRow = e.Row;
            int nCol = e.Column;
            string sv = (string)e.CellValue;
            // Any text other than the exact NO_STRING, including differently padded text, turns
            // into NO_STRING.
            if( nCol == _selectCol ) {  // selection column ("No" or "Yes")
                if (sv == NO_STRING) _dataTab.Rows[nRow][_selectCol] = YES_STRING;
                else _dataTab.Rows[nRow][_selectCol] = NO_STRING;
                // Clearing the selection after a toggle means the next click on the same cell is
                // seen as a new selection.
                dataGridEx1.ClearSelection();
            }
            // show info on file contentss
            UpdateInfoPane( nRow );
            _inCellSelectHandler = false;
        }


        /// <summary>
        /// Releases what InitControls and InfoPaneInit created. Removing the handlers works with
        /// fresh delegates, because delegates compare equal by target and method.
        /// </summary>
        private void DeleteRestoreBase_Closing( object sender, System.ComponentModel.CancelEventArgs e)
        {
            // free up resources
            if (_dataTab != null) _dataTab.Dispose();
            // The three designer-less text boxes and the info pane boxes are disposed along with
            // the context menu.
            _cm.Dispose();
            _fileName.Dispose();
            _filePath.Dispose();
            _lastMod.Dispose();
            if( null != _infoTxtBoxes )
                foreach( TextBox b in _infoTxtBoxes ) b.Dispose();
            _myPane.Dispose();

            // free event handlers
            _selectFile.Click -= new System.EventHandler(selectFile_Click);
            // The context menu items are unhooked before they are disposed.
            _deselectFile.Click -= new System.EventHandler(deselectFile_Click);
            _cm.Dispose();
            _selectFile.Dispose();
            _deselectFile.Dispose();

            // The grid stops calling back into this form once it is closing.
            dataGridEx1.CellSelected -= new SelectionEvent(this.dataGridEx1_CellSelected);
            _dataTab.Dispose();

        }

        /// <summary>
        /// Sets the mark without toggling it, so repeated use leaves the row "No"; Refresh redraws
        /// the changed cell.
        /// </summary>
        private void deselectFile_Click(object sender, System.EventArgs e)
        {
            int idx = dataGridEx1.GetCurrentRowIndex();
            _dataTab.Rows[idx][_selectCol] = NO_STRING;
            dataGridEx1.Refresh();
        }

        /// <summary>
        /// Sets the current row's mark to YES_STRING whatever it was before, then redraws.
        /// </summary>
        private void selectFile_Click(object sender, System.EventArgs e)
        {
            int idx = dataGridEx1.GetCurrentRowIndex();
            _dataTab.Rows[idx][_selectCol] = YES_STRING;
            dataGridEx1.Refresh();
        }

        private void menuCancel_Click(object sender, EventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Each row marked "Yes" removes the path at the same index in _fileNames. A folder is
        /// deleted with its whole content, and anything else is deleted as a file.
        /// </summary>
        private void menuDelete_Click(object sender, EventArgs e)
        {
            int k = 0;
            for (int i = 0; i < _dataTab.Rows.Count; i++)
            {
                DataRow d = _dataTab.Rows[i];
                // Trim makes the test work with both the two-space and the five-space padding.
                if ("Yes" == ( (string) d[_selectCol] ).Trim() )
                {
                    // was passed full path to file
                    FileInfo f = new FileInfo(_fileNames[i]);
                    if ((f.Attributes & FileAttributes.Directory) == FileAttributes.Directory)
                    {
                        Directory.Delete(_fileNames[i],true);
                    }
                    else
                    {
                        File.Delete(_fileNames[i]);
                    }
                    // k counts removed entries for the message; if nothing was marked, no message
                    // appears, but the dialog still closes.
                    k++;
                }
            }
            if (k > 0) {
                // One item uses the singular label, more than one the plural: for example "Deleted
                // 1 Hole" versus "Deleted 3 Holes".
                string s = k > 1 ? _elementNamesPlural[(int)_projXplorerElem] : _elementNames[(int)_projXplorerElem];
                MessageBox.Show("Deleted " + k.ToString() + " " + s, "Delete " + _elementNamesPlural[(int)_projXplorerElem]);
            }
            Close();
        }

        /// <summary>
        /// Each restore routine returns how many entries it brought back. The dialog closes
        /// afterwards whether any were restored or not.
        /// </summary>
        private void menuRestore_Click(object sender, EventArgs e)
        {
            int ct = 0;
            // An element kind with no case here leaves the count at 0.
            switch (_projXplorerElem)
            {
                case ConfigElements.Data:
                    ct = RestoreDataFiles();

                    break;

                case ConfigElements.Hole:
                    ct = RestoreHoles();

                    break;

                case ConfigElements.Project:
                    ct = RestoreProjects();

                    break;

                case ConfigElements.Probe:
                    ct = RestoreProbes();

                    break;

                case ConfigElements.Workspace:
                    ct = RestoreWorkspaces();
                    break;

                case ConfigElements.ProbeLib:
                    ct = RestoreProbeLibs();
                    break;
            }

            // Same singular or plural choice as in Delete, using the count returned by the chosen
            // routine.
            if (ct > 0)
            {
                string s = ct > 1 ? _elementNamesPlural[(int) _projXplorerElem] : _elementNames[(int) _projXplorerElem];
                MessageBox.Show("Restored " + ct.ToString() + " " + s, "Restore " + _elementNamesPlural[(int)_projXplorerElem]);
            }
            Close();                            
        }

        /// <summary>
        /// Always reports zero restored; InitGrid disables the Restore item for data files.
        /// </summary>
        private int RestoreDataFiles()
        {
            return 0;
        }

        /// <summary>
        /// Each marked row names its workspace, project and hole in parts 0 to 2. A hole is counted
        /// only when its project is found and RestoreHole succeeds; any failure skips that row and
        /// moves on.
        /// </summary>
        private int RestoreHoles()
        {
            int rct = 0;
            for (int i = 0; i < _dataTab.Rows.Count; i++)
            {
                DataRow d = _dataTab.Rows[i];
                if ("Yes" == ( (string) d[_selectCol] ).Trim() )
                {
                    // Part 0 is the workspace name, as laid out in the entry name.
                    string wrkSpc = _fileComponents[i][0];
                    string projName = _fileComponents[i][PROJ_NAME];
                    string holeName = _fileComponents[i][HOLE_NAME];
                    string file = _fileNames[i];
                    bool restore = true;   // don't restore if holes aren't in a different workspace
                                           // should never be the case if called from workspace
                    WorkspaceConfig wc = Program.Instance.WorkspaceMgr.CurrentWorkspace;
                    // A hole that belongs to another workspace is restored into that workspace's
                    // project, but the explorer tree, which shows the current workspace, is not
                    // refreshed for it.
                    if (wc.Name != wrkSpc)
                    {
                        wc = Program.Instance.WorkspaceMgr.getWorkspace(wrkSpc);
                        if( null == wc ) {
                            MessageBox.Show("Hole " + holeName + " requires existing workspace: " + wrkSpc + " for restoration. Workspace: " + wrkSpc + " cannot be found. Restoration cannot continue!", "Restore Holes",
                                            MessageBoxButtons.OK, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1);
                            continue;
                        }
                        restore = false;
                    }

                    // A missing project has already been reported to the user by GetProject.
                    ProjectConfig projCfg = GetProject( wc, projName, holeName );
                    if (null == projCfg) continue;
                    if (!RestoreHole(projCfg, holeName, file, restore)) continue;
                    rct++;
                }
            }
            return rct;
        }

        /// <summary>
        /// An existing hole of the same name is replaced only after the user confirms (the default
        /// answer is No); its configuration entry and folder are removed first, so the move below
        /// does not find the target already there.
        /// </summary>
        private bool RestoreHole( ProjectConfig projCfg, string holeName, string file, bool restore)
        {
            string holeId = projCfg.GetHoleId( holeName );
            HoleConfig hc = null;
            if( "" != holeId ) {
                DialogResult dr = MessageBox.Show("Hole " + holeName + " already exists in project: " + projCfg.Name + ".\n\nReplace?", "Hole Exists", 
                                                    MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2);
                if( DialogResult.No == dr ) return false;
                projCfg.delete( projCfg.FindHole(holeId) );  // remove
                // FullPath is joined directly with the id, so it is taken to end with a separator.
                Directory.Delete( projCfg.FullPath + holeId, true); 
                holeId = "";
            }
            // The configuration is read once at the old location only to learn the hole's id,
            // which names the target folder.
            hc = HoleConfig.createFromConfiguration( file );
            holeId = hc.Id;
            // Moves the whole hole folder under the project folder, renamed to its id.
            Directory.Move( file, projCfg.FullPath + holeId ); // move
            // Read again from the new location, so that the object added to the project is the one
            // built from the moved folder.
            hc = HoleConfig.createFromConfiguration( projCfg.FullPath + holeId );
            projCfg.AddHole(hc);
            // Refreshes the explorer only when the hole went into the current workspace.
            if( restore )
            {
                Program.MainForm.ProjectExplorer.RestoreTree(Program.Instance.WorkspaceMgr.CurrentWorkspace, projCfg);
            }
            return true;
        }

        /// <summary>
        /// Mirrors RestoreHoles one level up: each marked row gives a workspace in part 0 and a
        /// project in part 1.
        /// </summary>
        private int RestoreProjects()
        {
            int rct = 0;

            // for each project that is "Yes" ask to replace and restore
            for (int i = 0; i < _dataTab.Rows.Count; i++)
            {
                DataRow d = _dataTab.Rows[i];
                if ("Yes" == ( (string) d[_selectCol] ).Trim() )
                {
                    string wrkSpc = _fileComponents[i][0];
                    string projName = _fileComponents[i][PROJ_NAME];
                    string file = _fileNames[i];
                    bool restore = true;   // we don't restore if we are restoring projects to a different workspace
                                           // should never be the case if called from project

                    // check for restore workspace
                    WorkspaceConfig wc = Program.Instance.WorkspaceMgr.CurrentWorkspace;
                    // Projects for another workspace are restored there without refreshing the
                    // tree, and an unknown workspace name skips the row after a message.
                    if (wc.Name != wrkSpc)
                    {
                        wc = Program.Instance.WorkspaceMgr.getWorkspace(wrkSpc);
                        if( null == wc ) {
                            MessageBox.Show("Project " + projName + " requires existing workspace: " + wrkSpc + " for restoration. Workspace: " + wrkSpc + " cannot be found. Restoration cannot continue!", "Restore Projects",
                                            MessageBoxButtons.OK, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1);
                            continue;
                        }
                        restore = false;
                    }
                    // A declined replacement returns false and is not counted.
                    if (!RestoreProject(wc, projName, file, restore)) continue;
                    rct++;
                }
            }
            return rct;
        }

        /// <summary>
        /// The same steps as RestoreHole at workspace level: confirm and remove any same-named
        /// project, read its id, move the folder to FullPath plus the id, reload it from there and
        /// register it.
        /// </summary>
        private bool RestoreProject( WorkspaceConfig wrkSpcCfg, string projName, string file, bool restore)
        {
            string projId = wrkSpcCfg.GetProjectId( projName );
            ProjectConfig pc = null;
            if( "" != projId ) {
                DialogResult dr = MessageBox.Show("Project " + projName + " already exists in workspace: " + wrkSpcCfg.Name + ".\n\nReplace?", "Project Exists", 
                                                    MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2);
                if( DialogResult.No == dr ) return false;
                wrkSpcCfg.delete( wrkSpcCfg.GetProject(projId) );  // remove
                Directory.Delete( wrkSpcCfg.FullPath + projId, true ); 
                projId = "";
            }
            // The first read only supplies the id for the target folder name.
            pc = ProjectConfig.createFromConfiguration( file );
            projId = pc.Id;
            Directory.Move( file, wrkSpcCfg.FullPath + projId );            
            // Reloaded from the moved folder before it is added to the workspace.
            pc = ProjectConfig.createFromConfiguration( wrkSpcCfg.FullPath + projId );
            wrkSpcCfg.addProject( pc );
            if( restore )
            {
                Program.MainForm.ProjectExplorer.RestoreTree(Program.Instance.WorkspaceMgr.CurrentWorkspace, pc);
            }
            return true;
        }

        /// <summary>
        /// Part 0 of each marked row is the probe library and part 1 the probe name. Probes for a
        /// library other than the current one are restored without a tree refresh.
        /// </summary>
        private int RestoreProbes()
        {
            int rct = 0;

            // for each probe that is "Yes" ask to replace and restore
            for (int i = 0; i < _dataTab.Rows.Count; i++)
            {
                DataRow d = _dataTab.Rows[i];
                // Column 1 is the selection column, the same as _selectCol.
                if ("Yes" == ( (string) d[1] ).Trim() )
                {
                    string prbLib = _fileComponents[i][0];
                    string probeName = _fileComponents[i][PROJ_NAME];
                    string file = _fileNames[i];
                    bool restore = true;

                    // check for restore probe library
                    ProbeLibConfig probeCfg = Program.Instance.WorkspaceMgr.CurrentProbLib;
                    // The current library is used when its name matches; otherwise the library is
                    // looked up by name.
                    if (probeCfg.Name != prbLib)
                    {
                        probeCfg = Program.Instance.WorkspaceMgr.GetProbeLibrary(prbLib);
                        if( null == probeCfg ) {
                            MessageBox.Show("Probe " + probeName + " requires existing probe library: " + prbLib + " for restoration. Probe Library: " + prbLib + " cannot be found. Restoration cannot continue!", "Restore Probes",
                                            MessageBoxButtons.OK, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1);
                            continue;
                        }
                        restore = false;
                    }
                    if (!RestoreProbe(probeCfg, probeName, file, restore)) continue;
                    rct++;
                }
            }
            return rct;
        }

        private bool RestoreProbe( ProbeLibConfig prbLibCfg, string probeName, string file, bool restore)
        {
            // An empty id means no probe of that name exists in the library; otherwise the user is
            // asked whether to replace it, and the default answer is No.
            string probeId = prbLibCfg.GetProbeId( probeName );
            ProbeConfig prbCfg = null;
            if( "" != probeId ) {
                DialogResult dr = MessageBox.Show("Probe " + probeName + " already exists in probe library: " + prbLibCfg.Name + ".\n\nReplace?", "Probe Exists", 
                                                    MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2);
                if( DialogResult.No == dr ) return false;
                prbLibCfg.delete( prbLibCfg.GetProbe( probeId) );  // remove
                Directory.Delete( prbLibCfg.FullPath + probeId, true ); 
                probeId = "";
            }
            // The probe is read to learn its id, moved to the library folder under that id,
            // reloaded from there, and added.
            prbCfg = ProbeConfig.createFromConfiguration( file );
            probeId = prbCfg.Id;
            Directory.Move( file, prbLibCfg.FullPath + probeId );            
            prbCfg = ProbeConfig.createFromConfiguration( prbLibCfg.FullPath + probeId );
            prbLibCfg.AddProbe( prbCfg );
            if( restore )
            {
                Program.MainForm.ProjectExplorer.RestoreTree(Program.Instance.WorkspaceMgr.CurrentWorkspace, prbCfg);
            }
            return true;
        }

        /// <summary>
        /// Asks for each marked library where to put it, then moves its folder there and registers
        /// it. Cancel at the first question stops and returns the count so far. A declined
        /// replacement skips the row without counting it.
        /// </summary>
        private int RestoreProbeLibs()
        {
            int rct = 0;
            OpenFileDialogEx ofd;
            DialogResult dr;

            ProbeLibConfig prbLibCfg = Program.Instance.WorkspaceMgr.CurrentProbLib;
            // Drops the trailing separator and keeps the parent folder of the current library:
            // "C:\Libs\Main\" becomes "C:\Libs\". This is the folder offered by default.
            string path = prbLibCfg.FullPath.Substring(0, prbLibCfg.FullPath.Length-1);
            path = path.Substring(0, path.LastIndexOfAny(_separators) + 1);

            // for each probelib that is "Yes" ask to replace and restore
            for (int i = 0; i < _dataTab.Rows.Count; i++)
            {
                DataRow d = _dataTab.Rows[i];
                if ("Yes" == ( (string) d[1] ).Trim() )
                {
                    string prbLib = _fileComponents[i][0];
                    string file = _fileNames[i];
                    // The explorer is refreshed only when an existing registered library of the
                    // same name was replaced.
                    bool restore = false;

                    // Yes keeps the shown folder, No browses for another, and Cancel ends the
                    // whole restore.
                    switch( MessageBox.Show( "Probe Library \"" + prbLib + "\" will be restored in the following folder:  \"" + path + "\"" +
                                              "\n\nClick \"Yes\" to continue, \"No\" to select another folder or \"Cancel\" to quit the restore process.",
                                              "Restore Probe Librarys", MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question,
                                              MessageBoxDefaultButton.Button1))
                    {
                        case DialogResult.Cancel:
                            // stop restoring: the entries after this one are not offered
                            return rct;

                        // The chosen folder stays in path, so it is also offered for the following
                        // entries.
                        case DialogResult.No:
                            // browse for new folder
                            ofd = new OpenFileDialogEx();
                            ofd.SelectionMode = OpenFileDialogEx.SelectionModes.FolderSelect;
                            ofd.Text = "Select Probe Lib Folder";
                            ofd.InitialDirectory = path;
                            dr = ofd.ShowDialog();
                            // Closing the browser without a choice skips only this entry.
                            if (dr != DialogResult.OK) {
                                ofd.Dispose();
                                continue;
                            }
                            path = ofd.CurrentPath;
                            // A folder that does not exist yet is created, so that it can be
                            // listed and moved into.
                            if (!Directory.Exists(path)) Directory.CreateDirectory(path);
                            ofd.Dispose();

                            // see if a probe library of this name exists in this folder, ask to replace
                            foreach (string dir in Directory.GetDirectories(path))
                            {
                                // Compares only the last path segment with the library name.
                                string dir1 = dir.Substring(dir.LastIndexOfAny(_separators) + 1);

                                // if path == probe library name we've found it
                                if( dir1 == prbLib)
                                {
                                    DialogResult reply = MessageBox.Show("Probe Library \"" + prbLib + "\" already exists in folder: \"" + 
                                                                          dir.Substring(0, dir.LastIndexOfAny(_separators)) + "\"!!" +
                                                                         "\n\nReplace existing probe library?", "Restore Probe Library", 
                                                                         MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1);

                                    // goto skip jumps past the restore and the count, to the empty
                                    // label at the end of this entry.
                                    if (DialogResult.Yes != reply)  // just skip it then
                                    {
                                        goto skip;
                                    }
                                    // remove it
                                    Directory.Delete(dir, true);
                                    // set the path to the root path of the selection
                                    path = dir.Substring(0, dir.LastIndexOfAny(_separators));

                                    // path is reset to the folder that held the deleted copy, so
                                    // the library goes back where the old one was.
                                    break; // out of loop since we should only have one prbLib of this name
                                }
                            }
                            // Libraries found only on disk in the chosen folder are not
                            // unregistered, and restore stays false.
                            break;

                        case DialogResult.Yes:
                            // Looks for a registered library with the same name; if there is none,
                            // the library is simply added next to the others.
                            foreach (ProbeLibConfig wrk in Program.Instance.WorkspaceMgr.ProbeLibrarys)
                            {
                                if (wrk.Name == prbLib)
                                {
                                    DialogResult reply = MessageBox.Show("Probe Library \"" + prbLib + "\" exists in folder: \"" + path + "\"!!" +
                                                                         "\n\nReplace existing probe library?", "Restore Probe Library", MessageBoxButtons.YesNo, MessageBoxIcon.Question,
                                                                         MessageBoxDefaultButton.Button1);

                                    if (DialogResult.Yes != reply)  // just skip it then
                                    {
                                        goto skip;
                                    }

                                    // remove it
                                    Program.Instance.WorkspaceMgr.RemoveProbeLibrary(wrk);
                                    // The library is unregistered and its own folder deleted,
                                    // which can be a different folder from path.
                                    Directory.Delete(wrk.FullPath, true);
                                    restore = true;
                                    break; // out of loop since we should only have one probe library of this name
                                }
                            }
                            break;
                    }
                    // should be a good folder
                    if (!RestoreProbeLib(Path.Combine(path, prbLib), file, restore))
                    {
                        // RestoreProbeLib currently always returns true, so every entry that
                        // reaches it is counted.
                        continue;
                    }
                    rct++;
                    // The label needs the empty statement, because a label must be followed by a
                    // statement.
                    skip: ;
                }
            }

            return rct;
        }

        /// <summary>
        /// Directory.Move fails if libPath already exists, which is why the callers remove a
        /// same-named library first. The configuration is then read from its new place and
        /// registered.
        /// </summary>
        private bool RestoreProbeLib(string libPath, string file, bool restore)
        {
            ProbeLibConfig prLibCfg = null;
            Directory.Move(file, libPath);
            // Built from the moved folder, so the registered library points at its new location.
            prLibCfg = ProbeLibConfig.createFromConfiguration(libPath);
            Program.Instance.WorkspaceMgr.AddProbeLib(prLibCfg);
            // refresh the tree
            if (restore)
            {
                Program.MainForm.ProjectExplorer.RestoreTree(Program.Instance.WorkspaceMgr.CurrentWorkspace, prLibCfg);
            }
            return true;
        }

        /// <summary>
        /// The same flow as RestoreProbeLibs, applied to workspaces: the default target is the
        /// parent of the current workspace folder, with Yes/No/Cancel per entry and skip on a
        /// declined replacement.
        /// </summary>
        private int RestoreWorkspaces()
        {
            int rct = 0;
            OpenFileDialogEx ofd;
            DialogResult dr;

            WorkspaceConfig wc = Program.Instance.WorkspaceMgr.CurrentWorkspace;
            // "C:\Data\WS1\" becomes "C:\Data\", so a restored workspace lands beside the current
            // one.
            string path = wc.FullPath.Substring(0, wc.FullPath.Length-1);
            path = path.Substring(0, path.LastIndexOfAny(_separators) + 1);

            // for each workspace that is "Yes" ask to replace and restore
            for (int i = 0; i < _dataTab.Rows.Count; i++)
            {
                DataRow d = _dataTab.Rows[i];
                if ("Yes" == ( (string) d[1] ).Trim() )
                {
                    // Part 0 of a workspace entry is its name, which also becomes the target
                    // folder name.
                    string wrkSpc = _fileComponents[i][0];
                    string file = _fileNames[i];
                    bool restore = false;

                    // Cancel returns the count so far and leaves the later marked entries
                    // untouched.
                    switch( MessageBox.Show( "Workspace \"" + wrkSpc + "\" will be restored to the following folder:  \"" + path + "\"" +
                                              "\n\nClick \"Yes\" to continue, \"No\" to select another folder or \"Cancel\" to quit the restore process.",
                                              "Restore Workspaces", MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question,
                                              MessageBoxDefaultButton.Button1))
                    {
                        case DialogResult.Cancel:
                            // stop restoring: the entries after this one are not offered
                            return rct;

                        // Browsing replaces path for this and all later entries.
                        case DialogResult.No:
                            // browse for new folder
                            ofd = new OpenFileDialogEx();
                            ofd.SelectionMode = OpenFileDialogEx.SelectionModes.FolderSelect;
                            ofd.Text = "Select Workspace Folder";
                            ofd.InitialDirectory = path;
                            dr = ofd.ShowDialog();
                            if (dr != DialogResult.OK) {
                                ofd.Dispose();
                                continue;
                            }
                            // A missing folder is created so that it can be searched and used as
                            // the move target.
                            path = ofd.CurrentPath;
                            if (!Directory.Exists(path)) Directory.CreateDirectory(path);
                            ofd.Dispose();

                            // see if a workspace of this name exists in this folder, ask to replace
                            foreach (string dir in Directory.GetDirectories(path))
                            {
                                // Only the last segment of each subfolder is compared with the
                                // workspace name.
                                string dir1 = dir.Substring(dir.LastIndexOfAny(_separators) + 1);

                                // if path == workspace name we've found it
                                if( dir1 == wrkSpc)
                                {
                                    DialogResult reply = MessageBox.Show("Workspace \"" + wrkSpc + "\" already exists in folder: \"" + 
                                                                          dir.Substring(0, dir.LastIndexOfAny(_separators)) + "\"!!" +
                                                                         "\n\nReplace existing workspace?", "Restore Workspace", 
                                                                         MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1);

                                    if (DialogResult.Yes != reply)  // just skip it then
                                    {
                                        goto skip;
                                    }
                                    // remove it
                                    Directory.Delete(dir, true);
                                    // set the path to the root path of the selection
                                    path = dir.Substring(0, dir.LastIndexOfAny(_separators));

                                    // path becomes the folder that held the deleted copy.
                                    break; // out of loop since we should only have one workspace of this name
                                }
                            }
                            break;

                        // Checks registered workspace names rather than the folder contents of
                        // path.
                        case DialogResult.Yes:
                            // A registered match is replaced only after confirmation; a declined
                            // replacement skips the entry.
                            string[] workSpcs = Program.Instance.WorkspaceMgr.WorkspaceNames;
                            foreach (string nm in workSpcs)
                            {
                                if (nm == wrkSpc)
                                {
                                    DialogResult reply = MessageBox.Show("Workspace \"" + wrkSpc + "\" exists in folder: \"" + path + "\"!!" +
                                                                         "\n\nReplace existing workspace?", "Restore Workspace", MessageBoxButtons.YesNo, MessageBoxIcon.Question,
                                                                         MessageBoxDefaultButton.Button1);

                                    if (DialogResult.Yes != reply)  // just skip it then
                                    {
                                        goto skip;
                                    }

                                    // remove it
                                    Directory.Delete(Program.Instance.WorkspaceMgr.getWorkspace(nm).FullPath, true);
                                    // The folder path is looked up while the workspace is still
                                    // registered, and only then is it removed from the manager.
                                    Program.Instance.WorkspaceMgr.RemoveWorkspace(nm);
                                    // The tree is refreshed only when a registered workspace was
                                    // replaced.
                                    restore = true;
                                    break; // out of loop since we should only have one workspace of this name
                                }
                            }
                            break;
                    }
                    // should be a good folder
                    if (!RestoreWorkspace(Path.Combine(path, wrkSpc), file, restore))
                    {
                        continue;
                    }
                    // Counted only when the move and registration finished.
                    rct++;
                    // Target of goto skip for declined replacements; the entry is neither moved
                    // nor counted.
                    skip: ;
                }
            }

            return rct;
        }

        /// <summary>
        /// Moves the saved workspace folder to libPath, reads its configuration from there,
        /// registers it with the manager, and refreshes the tree only on replacement.
        /// </summary>
        private bool RestoreWorkspace(string libPath, string file, bool restore)
        {
            WorkspaceConfig wc1 = null;

            // The move renames the folder to the workspace name inside the chosen parent folder.
            Directory.Move(file, libPath);            
            wc1 = WorkspaceConfig.createFromConfiguration(libPath);
            Program.Instance.WorkspaceMgr.AddWorkspace(wc1);
            // refresh the tree
            if (restore)
            {
                Program.MainForm.ProjectExplorer.RestoreTree(Program.Instance.WorkspaceMgr.CurrentWorkspace, wc1);
            }
            return true;
        }

        #endregion
    }
}
