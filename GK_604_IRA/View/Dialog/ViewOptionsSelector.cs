/*
 * Lets the user pick one of nine survey views, choose one data file (two for deflection views) and
 * set display options, then either open the matching table or graph viewer or save it as a report.
 * Choosing a view runs comboViewOptions_SelectedIndexChanged, which enables the file rows and
 * rechecks the first file through FileSelectionCheck. The file buttons load files into _file1 and
 * _file2. The menu holding View and Save Report stays disabled until the needed files load. Both
 * menu handlers build the same four-slot options array from the controls and pass it, with the
 * loaded files, to a viewer or report class.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace GK_604_IRA.View.Dialog
{
	public class ViewOptionsSelector : GK_Lib.Dialogs.DialogBase
	{
		/// <summary>
		/// Positions of the entries in comboViewOptions. InitControls adds the nine labels in this
		/// same order, so a renumbered constant or a reordered Add call sends a selection to the
		/// wrong viewer or report.
		/// </summary>
		private	const	int	VIEW_RAW_DATA_AS_TABLE				= 0;
		private	const	int	VIEW_A_PROFILE_DATA_AS_TABLE		= 1;
		private	const	int	VIEW_B_PROFILE_DATA_AS_TABLE		= 2;
		private	const	int	VIEW_A_DEFLECTION_DATA_AS_TABLE		= 3;
		private	const	int	VIEW_B_DEFLECTION_DATA_AS_TABLE		= 4;
		private	const	int	VIEW_A_PROFILE_DATA_AS_GRAPH		= 5;
		private	const	int	VIEW_B_PROFILE_DATA_AS_GRAPH		= 6;
		private	const	int	VIEW_A_DEFLECTION_DATA_AS_GRAPH		= 7;
		private	const	int	VIEW_B_DEFLECTION_DATA_AS_GRAPH		= 8;

		/// <summary>
		/// Holds the file from the first box, loaded by FileSelectionCheck; for deflection views it
		/// is the initial survey. _file2 is loaded only by btnSelectFile2_Click and is read only by
		/// the deflection cases.
		/// </summary>
		private Tables.FileData					_file1				= null;
		private	Tables.FileData					_file2				= null;
		/// <summary>
		/// Starting folder for the file picker. It is set from the constructor argument and then
		/// moved to the folder of each first file that loads.
		/// </summary>
		private	String							_initDir			= "\\";
		private	GK_Lib.GroupingPanel			_optionsPane		= new GK_Lib.GroupingPanel("Options", true);
		private	Label							_unitsLab			= new Label();
		private	Label							_sortOrderLab		= new Label();
		/// <summary>
		/// Both combos get rows in _optionsPane through AddPropertyDisplayRow. Code elsewhere casts
		/// each combo's Tag to Control and toggles it along with the combo, so the Tag must hold a
		/// Control before InitControls reaches those lines.
		/// </summary>
		private	ComboBox 						_sortOrderCombo		= new ComboBox();
		private	ComboBox 						_unitsCombo			= new ComboBox();
		private	CheckBox 						_includeElev		= new CheckBox();
		private	CheckBox 						_correctSkew		= new CheckBox();

		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.ComboBox comboViewOptions;
		private System.Windows.Forms.Label labDataFile1;
		private System.Windows.Forms.TextBox txbFile1;
		private System.Windows.Forms.Button btnSelectFile1;
		private System.Windows.Forms.TextBox txbFile2;
		private System.Windows.Forms.Label labDataFile2;
		private System.Windows.Forms.Button btnSelectFile2;
		private System.ComponentModel.IContainer components = null;
		private System.Windows.Forms.MenuItem menuCancel;
		private System.Windows.Forms.MenuItem menuOptions;
		private System.Windows.Forms.MenuItem menuSaveReport;
		private System.Windows.Forms.MenuItem menuView;

		/// <summary>
		/// filePath seeds the picker's starting folder. InitializeComponent has to run before
		/// InitControls, which fills and positions the designer controls, and the title set here
		/// replaces the designer's text.
		/// </summary>
		public ViewOptionsSelector(String filePath)
		{
			_initDir = filePath;

			InitializeComponent();

			this.Text = "Select View Options";

			InitControls();
		}
      
        /// <summary>
        /// Shows the picker for the selected view and returns the chosen path, or an empty string
        /// when the dialog does not close with OK. The raw view's "*.gk?" pattern admits any "gk"
        /// extension with one more character, so both .gkn and .gks files appear; every other view
        /// lists only .gkn. FileName is read before Dispose.
        /// </summary>
        private String FileSelection(int select)
		{
			 MobilePractices.OpenFileDialogEx.OpenFileDialogEx fileDialog = new MobilePractices.OpenFileDialogEx.OpenFileDialogEx();

           if( select == VIEW_RAW_DATA_AS_TABLE)
				fileDialog.Filter					= "*.gk?";
			else
				fileDialog.Filter					= "*.gkn";

			fileDialog.SelectionMode				= MobilePractices.OpenFileDialogEx.OpenFileDialogEx.SelectionModes.RegularFileSelect;  
			fileDialog.Text							= "Select File";
			fileDialog.InitialDirectory				= _initDir;

			DialogResult result						= fileDialog.ShowDialog();
			String path								= fileDialog.FileName;

			fileDialog.Dispose();
		
			if( result == DialogResult.OK)
				return path;

			return "";
		}

		/// <summary>
		/// Validates and loads the first file for view idx, then sets the option controls and the
		/// menu to match. It returns false and disables the menu on any failure. A missing path,
		/// including the empty string FileSelection returns on cancel, fails the first test, and
		/// the extension test is a substring match on the lowercased path. msgDisplay is false when
		/// this is called from the view combo, so switching views never shows the "Invalid" box for
		/// an empty first box.
		/// </summary>
		private bool FileSelectionCheck(String file, int idx, bool msgDisplay)
		{
			string fileLowerCaseName = file.ToLower();

			if( !System.IO.File.Exists(file)	||
				 (!fileLowerCaseName.Contains(".gkn") && 
				  !fileLowerCaseName.Contains(".gks")
				 )
			  )
			{
				// The message is the label text minus its last character: "Current Data File:"
				// gives "Invalid Current Data File".
				String  title			= labDataFile1.Text;

				if( msgDisplay)
					MessageBox.Show("Invalid "+title.Substring(0,title.Length-1));

				menuOptions.Enabled		= false;

				return false;
			}

			// The unit list is rebuilt on every load, so if the load below fails the combo is left
			// empty.
			_unitsCombo.Items.Clear(); 
			
			try
			{
				// Only FormatException is handled here; any other exception from the constructor
				// reaches the caller.
				_file1					= new Tables.FileData(file);
			}
			catch(FormatException)
			{
				String title			= labDataFile1.Text;
				MessageBox.Show("Data in "+title.Substring(0,title.Length-1)+" is corrupted!!");
				
				menuOptions.Enabled		= false;

				return false;
			}

			// Feet surveys offer only inches; any other unit value offers centimetres and
			// millimetres, defaulting to centimetres. The raw report takes its level unit from
			// this choice too.
			if( "feet"	== _file1.Units)
			{
				_unitsCombo.Items.Add("in");
				_unitsCombo.Text		= "in";
			}
			else
			{
				_unitsCombo.Items.Add("cm");
				_unitsCombo.Items.Add("mm");
				_unitsCombo.Text		= "cm";
			}

			// Non-raw views accept only .gkn files. Because _file1 was already replaced above, a
			// rejected .gks file remains in _file1, and the disabled menu is what blocks View and
			// Save Report for it.
			if( idx != VIEW_RAW_DATA_AS_TABLE)
			{
				if( fileLowerCaseName.Contains(".gks"))
				{
					MessageBox.Show("Invalid file type for report selected.", "Compass file selected");
					menuOptions.Enabled = false;
					return false;
				}

				_unitsCombo.Enabled			= true;
				_correctSkew.Enabled		= true;
				_sortOrderCombo.Enabled		= true;
				((Control)_sortOrderCombo.Tag).Enabled	= true;
				((Control)_unitsCombo.Tag).Enabled		= true;
			}
			else
			{
				// The raw table takes no skew correction, so that box and the unit choice are
				// turned off, together with the row controls held in the combos' Tag.
				_correctSkew.Enabled		= false;
				_unitsCombo.Enabled			= false;
                ((Control)_sortOrderCombo.Tag).Enabled = false;
                ((Control)_unitsCombo.Tag).Enabled     = false;
			}

			_includeElev.Enabled			= true;
			// A file with no hole configuration (HoleCfg null) has elevation and skew correction
			// cleared as well as disabled, so ticks left from an earlier file never reach the
			// options array.
			if( null == _file1.HoleCfg) 
			{
				_includeElev.Enabled		= false;
				_correctSkew.Enabled		= false;
				_includeElev.Checked		= false;
				_correctSkew.Checked		= false;
				_unitsCombo.Enabled		= false;
                ((Control)_unitsCombo.Tag).Enabled = false;
            }

			// For deflection reports the menu stays off here because the second file has not been
			// validated yet; btnSelectFile2_Click enables it once that file loads after this one.
			menuOptions.Enabled				= !(idx == VIEW_A_DEFLECTION_DATA_AS_TABLE 	||
		                                       idx == VIEW_B_DEFLECTION_DATA_AS_TABLE	||
											   idx == VIEW_A_DEFLECTION_DATA_AS_GRAPH	||
											   idx == VIEW_B_DEFLECTION_DATA_AS_GRAPH		
											  );

			// Save Report sits inside menuOptions, so for deflection views it becomes reachable
			// only once btnSelectFile2_Click turns that menu on.
			menuSaveReport.Enabled			= true;
			// The box shows the path only after a successful load.
			txbFile1.Text					= file;

			// The next picker opens in this file's folder.
			_initDir						= System.IO.Path.GetDirectoryName(file);

			return true;
		}

		private void InitControls()
		{
			// Every layout value below is computed from these pads and from control bounds, so
			// moving txbFile2 moves the whole options pane.
			int Ypad						= ScaleY(5);
			int Xpad						= ScaleX(5);

			comboViewOptions.Items.Add("Raw Data File as Table");
			comboViewOptions.Items.Add("A-Axis Profile Data as Table");
			comboViewOptions.Items.Add("B-Axis Profile Data as Table");
			comboViewOptions.Items.Add("A-Axis Deflection Data as Table");
			comboViewOptions.Items.Add("B-Axis Deflection Data as Table");
			comboViewOptions.Items.Add("A-Axis Profile Data as Graph");
			comboViewOptions.Items.Add("B-Axis Profile Data as Graph");
			comboViewOptions.Items.Add("A-Axis Deflection Data as Graph");
			comboViewOptions.Items.Add("B-Axis Deflection Data as Graph");

			// The handler is subscribed before SelectedIndex is set at the end of this method.
			// That assignment therefore runs it once with an empty first box, which enables the
			// first file row, disables the second, and leaves the menu off.
			comboViewOptions.SelectedIndexChanged	+= new EventHandler(comboViewOptions_SelectedIndexChanged);

			// Nothing is loaded yet, so the menu and both file rows start off until the view
			// handler runs.
			menuOptions.Enabled				= false;
			txbFile1.Enabled				= false;
			txbFile2.Enabled				= false;
			btnSelectFile1.Enabled			= false;
			btnSelectFile2.Enabled			= false;

			Controls.Add(_optionsPane);
			// The pane sits 2*Ypad below the second file box and spans the form's width.
			_optionsPane.Location			= new Point(0, txbFile2.Bottom+2*Ypad);
			_optionsPane.Margin				= new int[]{Ypad,0,Xpad,Xpad};
			_optionsPane.Width				= Width;
			_optionsPane.Xpad				= Xpad;
			_optionsPane.Ypad				= Ypad;
			_optionsPane.InitialPad			= 4*Ypad;
			_optionsPane.InterPad			= ScaleY(3);
			_optionsPane.CtrlHite			= ScaleY(14);
			_optionsPane.ValueWidth			= ScaleX(100);
			_optionsPane.CtrlFont			= new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Regular);

			_optionsPane.AddPropertyDisplayRow( "Display Report:"		, _sortOrderCombo);
			_optionsPane.AddPropertyDisplayRow( "Units to Display:"	, _unitsCombo);

			_sortOrderCombo.Items.Add("Bottom Up");
			_sortOrderCombo.Items.Add("Top Down");
			_sortOrderCombo.Text			= "Bottom Up";

			_includeElev.Text				= "Include hole elevation";
			_optionsPane.Controls.Add(_includeElev);

			_optionsPane.Controls.Add(_correctSkew);
			_correctSkew.Text				= "Correct for casing azimuth skew";

			_unitsCombo.Text				= "in";
			_unitsCombo.Width				= ScaleX(50);

			// The check boxes are placed by hand, 8 scaled pixels below the units combo. The pane
			// height ends Ypad below the skew box, so both boxes stay inside the pane.
			_includeElev.Location			= new Point(2*Xpad, _unitsCombo.Bottom+ScaleY(8));
			_includeElev.Size				= new Size(_optionsPane.Width - ScaleX(30), _optionsPane.CtrlHite+ScaleY(7));

			_correctSkew.Location			= new Point(2*Xpad, _includeElev.Bottom+Ypad);
			_correctSkew.Size				= new Size(_optionsPane.Width - ScaleX(25), _optionsPane.CtrlHite+ScaleY(7));

			_optionsPane.Height				= (_correctSkew.Bottom+Ypad);

			_optionsPane.Visible			= true;

			// Both option boxes stay off until FileSelectionCheck loads a file with a hole
			// configuration.
			_includeElev.Enabled	   = false;
			_correctSkew.Enabled	   = false;
			_includeElev.Checked	   = false;
			_correctSkew.Checked	   = false;
			((Control)_sortOrderCombo.Tag).Enabled= false;
			((Control)_unitsCombo.Tag).Enabled	   = false;

		    menuView.Click             += new EventHandler(menuView_Click);
			// This must come after the pane and the Tag controls exist, because the handler it
			// fires enables or disables them.
			comboViewOptions.SelectedIndex = VIEW_RAW_DATA_AS_TABLE;

			// The handlers attached in this method are detached in ViewOptionsSelector_Closing.
			Closing						+= new System.ComponentModel.CancelEventHandler(ViewOptionsSelector_Closing);
		}

		/// <summary>
		/// Returns false and shows a message when a file holds compass or tilt data, which only the
		/// raw table accepts. Compass is tested before tilt, so a file flagged as both is reported
		/// as compass. The checks read the _file1 and _file2 fields. The file2 argument only
		/// decides whether the second check runs, so the profile cases pass null to skip it.
		/// </summary>
		private bool IsDataAppropriate(Tables.FileData file1, Tables.FileData file2)
		{
			String unit					= _file1.IsCompassData ? "compass" : "";

			if("" == unit)
				unit					= _file1.IsTiltData ? "tiltmeter" : "";

			if( unit != "")
			{
				String msg				= "File, \""+_file1.Name+"\", contains "+unit+" data and cannot be selected for reports other than \"Raw Data File as Table\".";
				MessageBox.Show(msg, "Improper Data");
				return false;
			}

			if(file2 == null) 
				return true;

			unit						= _file2.IsCompassData ? "compass" : "";

			if("" == unit)
				unit						= _file2.IsTiltData ? "tiltmeter" : "";

			if( unit != "")
			{
				String msg				= "File, \""+_file2.Name+"\", contains "+unit+" data and cannot be selected for deflection reports.";
				MessageBox.Show(msg, "Improper Data");
				return false;
			}
		
			return true;
		}

		/// <summary>
		/// A num of 1 toggles the first file's label, box and button; any other value toggles the
		/// second row.
		/// </summary>
		private void SelectFileBoxAndButton(int num, bool state)
		{
			if( num == 1)
			{
				labDataFile1.Enabled		= state;
				txbFile1.Enabled			= state;
				btnSelectFile1.Enabled		= state;
			}
			else
			{
				labDataFile2.Enabled		= state;
				txbFile2.Enabled			= state;
				btnSelectFile2.Enabled		= state;
			}
		}

		/// <summary>
		/// Runs on each view change. It clears the second path for the raw view, shows one or two
		/// file rows labelled for the view, and rechecks the first file so the units, options and
		/// menu match the new view.
		/// </summary>
		private void comboViewOptions_SelectedIndexChanged(object sender, EventArgs e)
		{
			int index					= comboViewOptions.SelectedIndex;

			if( index == VIEW_RAW_DATA_AS_TABLE)
			{
				// The raw view uses one file, so the second path is dropped. An empty txbFile2
				// then keeps the menu off if the user switches back to a deflection view, until a
				// second file is chosen again.
				txbFile2.Text			= "";
				_unitsCombo.Enabled		= false;
				_sortOrderCombo.Enabled	= false;
				((Control)_sortOrderCombo.Tag).Enabled = false;
                ((Control)_unitsCombo.Tag).Enabled     = false;
			}

			SelectFileBoxAndButton(1, true);

			if( index == VIEW_A_DEFLECTION_DATA_AS_TABLE	||
				index == VIEW_B_DEFLECTION_DATA_AS_TABLE	||
				index == VIEW_A_DEFLECTION_DATA_AS_GRAPH	||
				index == VIEW_B_DEFLECTION_DATA_AS_GRAPH)
			{
				SelectFileBoxAndButton(2, true);

				// These labels also feed the error messages, which drop the trailing colon.
				labDataFile1.Text		= "Initial Data File:";
				labDataFile2.Text		= "Current Data File:";

				// The second file was checked into _file2 when it was chosen, so only the first
				// is checked again; the menu comes back when both are set.
				if( FileSelectionCheck(txbFile1.Text, index, false) && txbFile2.Text != "")
					menuOptions.Enabled	= true;
			}
			else
			{
				SelectFileBoxAndButton(2, false);

				labDataFile1.Text		= "Current Data File:";
				labDataFile2.Text		= "Data File 2:";

				FileSelectionCheck(txbFile1.Text, index, false);
			}
		}

		/// <summary>
		/// Picks and checks the first file with messages on. A cancelled picker returns an empty
		/// string, which ends in the "Invalid" message.
		/// </summary>
		private void btnSelectFile1_Click(object sender, EventArgs e)
		{
			int index					= comboViewOptions.SelectedIndex;

			String path					= FileSelection(index);

			FileSelectionCheck(path, index, true);
		}

		/// <summary>
		/// Loads the second file for deflection views. Only paths containing .gkn are taken, and a
		/// path containing "_Compass" (case-sensitive, anywhere in the path) is refused before
		/// parsing. On any rejection the menu is turned off and txbFile2 keeps its old text.
		/// </summary>
		private void btnSelectFile2_Click(object sender, EventArgs e)
		{
			int index					= comboViewOptions.SelectedIndex;

			String path					= FileSelection(index);

			if(System.IO.File.Exists(path) && path.ToLower().Contains(".gkn"))
			{
				if(path.Contains("_Compass"))
				{
					String msg			= "File, \""+path+"\", contains compass data and cannot be selected for reports other than \"Raw Data File as Table\".";
					MessageBox.Show(msg, "Compass Data");
					menuOptions.Enabled = false;
					return;
				}

				try
				{
					_file2			= new Tables.FileData(path);
				}
				catch(FormatException)
				{
					String title	= labDataFile2.Text;
					MessageBox.Show("Data in "+title.Substring(0,title.Length-1)+" is corrupted!!");
					menuOptions.Enabled = false;
					return;
				}
			}else
			{
				String title		= labDataFile2.Text;
				MessageBox.Show("Invalid "+title.Substring(0,title.Length-1));
				menuOptions.Enabled = false;
				return;
			}

			// The text box is updated only after a successful load, so it never shows a rejected
			// file. The menu comes back only when the first file is set too.
			txbFile2.Text		= path;
			menuOptions.Enabled = txbFile1.Text != "";
			menuSaveReport.Enabled = true;
		}

		/// <summary>
		/// Detaches the handlers added in code and disposes the controls created in the field
		/// initializers. Removing a handler with a new delegate works because delegates to the same
		/// method on the same instance compare equal. The Closing handler removes itself last.
		/// </summary>
		private void ViewOptionsSelector_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			comboViewOptions.SelectedIndexChanged	-= new EventHandler(comboViewOptions_SelectedIndexChanged);
			menuView.Click				            -= new EventHandler(menuView_Click);

			_unitsLab.Dispose();
			_sortOrderLab.Dispose();
			_sortOrderCombo.Dispose();
			_unitsCombo.Dispose();
			_includeElev.Dispose();
			_correctSkew.Dispose();
			_optionsPane.Dispose();

			Closing						-= new System.ComponentModel.CancelEventHandler(ViewOptionsSelector_Closing);
		}

		private void menuCancel_Click(object sender, System.EventArgs e)
		{
				Program.Log.Debug("Leaving ViewOptionsSelector");
				Close();
		}

		/// <summary>
		/// Opens the viewer for the selected view modally with the loaded files and settings,
		/// disposes it when it closes, and forces a collection. In the options array, slot 0 is the
		/// A-axis flag (true for raw data), slot 1 is top-down order, the INCL_ELEV slot is the
		/// elevation box, and slot 3 is skew correction. Any exception is only written to the debug
		/// log, so a failing viewer leaves this dialog open with no message.
		/// </summary>
		private void menuView_Click(object sender, System.EventArgs e)
		{
			int index						= comboViewOptions.SelectedIndex;
			bool[] options					= new bool[4];

			try
			{
				switch(index)
				{
					case VIEW_RAW_DATA_AS_TABLE :
					{
						options[0]			= true;
						// Only the exact text "Top Down" selects top-down order; any other text
						// means bottom up.
						options[1]		    = _sortOrderCombo.Text == "Top Down";
						options[Tables.TableDataView.INCL_ELEV]			= _includeElev.Checked;
						options[3]			= false;
						
						// The raw view runs no data-type check, so compass and tilt files are
						// shown here.
						View.Tables.RawDataFileView	viewer	= new View.Tables.RawDataFileView(_file1, options);
						viewer.ShowDialog();
						viewer.Dispose();

						System.GC.Collect();
						break;
					}
					case VIEW_A_PROFILE_DATA_AS_TABLE :
					case VIEW_B_PROFILE_DATA_AS_TABLE :
					{
						if( false == IsDataAppropriate(_file1, null))
							return;

						// True for the A-axis entry and false for the B-axis entry, so one case
						// serves both axes.
						options[0]			= VIEW_A_PROFILE_DATA_AS_TABLE == index;
						options[1]		    = _sortOrderCombo.Text == "Top Down";
						options[Tables.TableDataView.INCL_ELEV]			= _includeElev.Checked;
						options[3]			= _correctSkew.Checked;

						View.Tables.AxisProfileTableDataView viewer	= new View.Tables.AxisProfileTableDataView(_file1, _unitsCombo.Text, options);
						viewer.ShowDialog();
						viewer.Dispose();

						System.GC.Collect();
						break;
					}
					case VIEW_A_DEFLECTION_DATA_AS_TABLE :
					case VIEW_B_DEFLECTION_DATA_AS_TABLE :
					{
						if( false == IsDataAppropriate(_file1, _file2))
							return;

						// Slot 0 is the initial file and slot 1 the current one, matching the box
						// labels.
						Tables.FileData[] files		= new Tables.FileData[2];
						files[0]					= _file1;
						files[1]					= _file2;
						
						options[0]					= VIEW_A_DEFLECTION_DATA_AS_TABLE == index;
						options[1]					= _sortOrderCombo.Text == "Top Down";
						options[Tables.TableDataView.INCL_ELEV]					= _includeElev.Checked;
						options[3]					= _correctSkew.Checked;

						View.Tables.AxisDeflectionTableDataView viewer	= new View.Tables.AxisDeflectionTableDataView(files, _unitsCombo.Text, options);
						viewer.ShowDialog();
						viewer.Dispose();

						System.GC.Collect();
						break;
					}
					case VIEW_A_PROFILE_DATA_AS_GRAPH :
					case VIEW_B_PROFILE_DATA_AS_GRAPH :
					{
						if( false == IsDataAppropriate(_file1, null))
							return;

						options[0]			= VIEW_A_PROFILE_DATA_AS_GRAPH == index;
						options[1]		    = _sortOrderCombo.Text == "Top Down";
						options[Tables.TableDataView.INCL_ELEV]			= _includeElev.Checked;
						options[3]			= _correctSkew.Checked;

						View.Graphs.ViewProfileGraph viewer	= new View.Graphs.ViewProfileGraph(_file1, _unitsCombo.Text, options);
						viewer.ShowDialog();
						viewer.Dispose();

						System.GC.Collect();
						Program.Log.Debug("Done with ViewProfileGraph!");
						break;
					}
					case VIEW_A_DEFLECTION_DATA_AS_GRAPH :
					case VIEW_B_DEFLECTION_DATA_AS_GRAPH :
					{
						if( false == IsDataAppropriate(_file1, _file2))
							return;

						Tables.FileData[] files		= new Tables.FileData[2];
						files[0]					= _file1;
						files[1]					= _file2;
						
						options[0]					= VIEW_A_DEFLECTION_DATA_AS_GRAPH == index;
						options[1]					= _sortOrderCombo.Text == "Top Down";
						options[Tables.TableDataView.INCL_ELEV]					= _includeElev.Checked;
						options[3]					= _correctSkew.Checked;

						View.Graphs.ViewDeflectionGraph viewer	= new View.Graphs.ViewDeflectionGraph(files, _unitsCombo.Text, options);
						viewer.ShowDialog();
						viewer.Dispose();

						System.GC.Collect();
						break;
					}
				}

				Program.Log.Debug("Done with mnuView handler!");
			}
			catch(Exception ex)
			{
				Program.Log.Debug("Error detected when exiting menuView handler: "+ex.Message);
			}
		}

		/// <summary>
		/// Saves the selected view. It asks for a target through SelectFormatForSaving, starting in
		/// the workspace's exportPath preference, then either writes a table report with the chosen
		/// delimiter or renders a graph to a BMP file. Cancelling the format dialog returns without
		/// writing. The data checks run before the dialog, so unsuitable files are refused before
		/// any prompt.
		/// </summary>
		private void menuSaveAs_Click(object sender, System.EventArgs e)
		{
			bool[] options				   = new bool[4];
			int index					   = comboViewOptions.SelectedIndex;

			// The delimiter is a tab unless the target name contains .csv. For CSV it avoids the
			// decimal mark: with "." as the decimal separator it is ',', and with "," it is ';',
			// so a value such as 1,5 stays one field.
			char delim					   = '\t';
			DialogResult		result;
			String	fileName			   = "";
			String  fileNameComp		   = "";
			String  path				   = Caltetix_Lib.Workspace.Manager.WorkspaceManager.getInstance().Preferences.GetPreference("exportPath", @"\My Documents");

			SelectFormatForSaving saveAs;

			switch(index)
			{
				case VIEW_RAW_DATA_AS_TABLE :
				{
					// The raw report skips IsDataAppropriate, as the raw view does.
					saveAs				= new SelectFormatForSaving(path);

					result				= saveAs.ShowDialog();
					fileName			= saveAs.FileToSave;
					saveAs.Dispose();

					if( DialogResult.Cancel == result)
						return;

					if( fileName.ToLower().Contains(".csv"))
						delim			= ("." == System.Globalization.CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator) ? ',' : ';';

					options[0]			= true;
					options[1]			= _sortOrderCombo.Text == "Top Down";
					options[Tables.TableDataView.INCL_ELEV]			= _includeElev.Checked;
					options[3]			= false;
						
					View.Reports.RawDataReport	report	= new View.Reports.RawDataReport(_file1, options, delim);
					report.SaveData(_unitsCombo.Text, fileName);

					break;
				}
				case VIEW_A_PROFILE_DATA_AS_TABLE :
				case VIEW_B_PROFILE_DATA_AS_TABLE :
				{
					if( false == IsDataAppropriate(_file1, null))
						return;

					saveAs				= new SelectFormatForSaving(path);
					result			    = saveAs.ShowDialog();
					fileName			= saveAs.FileToSave;
					saveAs.Dispose();

					if( DialogResult.Cancel == result)
						return;

					fileNameComp		= fileName.ToLower();

					if(fileNameComp.Contains(".csv"))
						delim			= ("." == System.Globalization.CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator) ? ',' : ';';

					options[0]			= VIEW_A_PROFILE_DATA_AS_TABLE == index;
					options[1]		    = _sortOrderCombo.Text == "Top Down";
					options[Tables.TableDataView.INCL_ELEV]			= _includeElev.Checked;
					options[3]			= _correctSkew.Checked;

					View.Reports.ProfileTableDataReport	report	= new View.Reports.ProfileTableDataReport(_file1, options, delim);
					report.SaveData(_unitsCombo.Text, fileName);

					break;
				}
				case VIEW_A_DEFLECTION_DATA_AS_TABLE :
				case VIEW_B_DEFLECTION_DATA_AS_TABLE :
				{
					if( false == IsDataAppropriate(_file1, _file2))
						return;

					saveAs				= new SelectFormatForSaving(path);
					result			    = saveAs.ShowDialog();
					fileName			= saveAs.FileToSave;
					saveAs.Dispose();

					if( DialogResult.Cancel == result)
						return;

					fileNameComp		= fileName.ToLower();

					if(fileNameComp.Contains(".csv"))
						delim			= ("." == System.Globalization.CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator) ? ',' : ';';

					Tables.FileData[] files			= new Tables.FileData[2];
					files[0]						= _file1;
					files[1]						= _file2;
						
					options[0]						= VIEW_A_DEFLECTION_DATA_AS_TABLE == index;
					options[1]						= _sortOrderCombo.Text == "Top Down";
					options[Tables.TableDataView.INCL_ELEV]						= _includeElev.Checked;
					options[3]						= _correctSkew.Checked;

					// The deflection report takes the two files as separate arguments, initial
					// first.
					View.Reports.DeflectionTableDataReport	report	= new View.Reports.DeflectionTableDataReport(_file1, _file2, options, delim);
					report.SaveData(_unitsCombo.Text, fileName);

					break;
				}
				case VIEW_A_PROFILE_DATA_AS_GRAPH :
				case VIEW_B_PROFILE_DATA_AS_GRAPH :
				{
					if( false == IsDataAppropriate(_file1, null))
						return;

					// Graphs are saved only as BMP, so no delimiter is set for them.
					saveAs				= new SelectFormatForSaving(path, "BMP File", false);
					result			    = saveAs.ShowDialog();
					fileName			= saveAs.FileToSave;
					saveAs.Dispose();

					if( DialogResult.Cancel == result)
						return;

					options[0]			= VIEW_A_PROFILE_DATA_AS_GRAPH == index;
					options[1]		    = _sortOrderCombo.Text == "Top Down";
					options[Tables.TableDataView.INCL_ELEV]			= _includeElev.Checked;
					options[3]			= _correctSkew.Checked;

					View.Graphs.ViewProfileGraph viewer	= new View.Graphs.ViewProfileGraph(_file1, _unitsCombo.Text, options);
					viewer.ShowAndSave(fileName);
					viewer.Dispose();

					break;
				}
				case VIEW_A_DEFLECTION_DATA_AS_GRAPH :
				case VIEW_B_DEFLECTION_DATA_AS_GRAPH :
				{
					if( false == IsDataAppropriate(_file1, _file2))
						return;

					saveAs				= new SelectFormatForSaving(path, "BMP File", false);
					result			    = saveAs.ShowDialog();
					fileName			= saveAs.FileToSave;
					saveAs.Dispose();

					if( DialogResult.Cancel == result)
						return;

					Tables.FileData[] files			= new Tables.FileData[2];
					files[0]						= _file1;
					files[1]						= _file2;
						
					options[0]						= VIEW_A_DEFLECTION_DATA_AS_GRAPH == index;
					options[1]						= _sortOrderCombo.Text == "Top Down";
					options[Tables.TableDataView.INCL_ELEV]						= _includeElev.Checked;
					options[3]						= _correctSkew.Checked;

					View.Graphs.ViewDeflectionGraph viewer	= new View.Graphs.ViewDeflectionGraph(files, _unitsCombo.Text, options);
					viewer.ShowAndSave(fileName);
					viewer.Dispose();

					break;
				}
			}
		}

		/// <summary>
		/// Disposes the designer container when disposing is true, then lets the base form release
		/// the rest.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.menuCancel = new System.Windows.Forms.MenuItem();
			this.menuOptions = new System.Windows.Forms.MenuItem();
			this.menuSaveReport = new System.Windows.Forms.MenuItem();
			this.menuView = new System.Windows.Forms.MenuItem();
			this.label1 = new System.Windows.Forms.Label();
			this.comboViewOptions = new System.Windows.Forms.ComboBox();
			this.labDataFile1 = new System.Windows.Forms.Label();
			this.txbFile1 = new System.Windows.Forms.TextBox();
			this.btnSelectFile1 = new System.Windows.Forms.Button();
			this.txbFile2 = new System.Windows.Forms.TextBox();
			this.labDataFile2 = new System.Windows.Forms.Label();
			this.btnSelectFile2 = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// mainMenu1
			// 
			this.mainMenu1.MenuItems.Add(this.menuCancel);
			this.mainMenu1.MenuItems.Add(this.menuOptions);
			// 
			// menuCancel
			// 
			this.menuCancel.Text = "Exit";
			this.menuCancel.Click += new System.EventHandler(this.menuCancel_Click);
			// 
			// menuOptions
			// 
			this.menuOptions.MenuItems.Add(this.menuSaveReport);
			this.menuOptions.MenuItems.Add(this.menuView);
			this.menuOptions.Text = "Menu";
			// 
			// menuSaveReport
			// 
			this.menuSaveReport.Text = "Save Report";
			this.menuSaveReport.Click += new System.EventHandler(this.menuSaveAs_Click);
			// 
			// menuView
			// 
			this.menuView.Text = "View";
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(16, 1);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(39, 15);
			this.label1.Text = "View:";
			// 
			// comboViewOptions
			// 
			this.comboViewOptions.Location = new System.Drawing.Point(15, 15);
			this.comboViewOptions.Name = "comboViewOptions";
			this.comboViewOptions.Size = new System.Drawing.Size(216, 22);
			this.comboViewOptions.TabIndex = 1;
			// 
			// labDataFile1
			// 
			this.labDataFile1.Location = new System.Drawing.Point(15, 50);
			this.labDataFile1.Name = "labDataFile1";
			this.labDataFile1.Size = new System.Drawing.Size(108, 15);
			this.labDataFile1.Text = "Data File 1:";
			// 
			// txbFile1
			// 
			this.txbFile1.Location = new System.Drawing.Point(15, 64);
			this.txbFile1.Name = "txbFile1";
			this.txbFile1.Size = new System.Drawing.Size(182, 21);
			this.txbFile1.TabIndex = 3;
			// 
			// btnSelectFile1
			// 
			this.btnSelectFile1.Location = new System.Drawing.Point(203, 64);
			this.btnSelectFile1.Name = "btnSelectFile1";
			this.btnSelectFile1.Size = new System.Drawing.Size(28, 20);
			this.btnSelectFile1.TabIndex = 4;
			this.btnSelectFile1.Text = "...";
			this.btnSelectFile1.Click += new System.EventHandler(this.btnSelectFile1_Click);
			// 
			// txbFile2
			// 
			this.txbFile2.Location = new System.Drawing.Point(15, 105);
			this.txbFile2.Name = "txbFile2";
			this.txbFile2.Size = new System.Drawing.Size(182, 21);
			this.txbFile2.TabIndex = 5;
			// 
			// labDataFile2
			// 
			this.labDataFile2.Location = new System.Drawing.Point(16, 90);
			this.labDataFile2.Name = "labDataFile2";
			this.labDataFile2.Size = new System.Drawing.Size(99, 15);
			this.labDataFile2.Text = "Data File 2:";
			// 
			// btnSelectFile2
			// 
			this.btnSelectFile2.Location = new System.Drawing.Point(203, 105);
			this.btnSelectFile2.Name = "btnSelectFile2";
			this.btnSelectFile2.Size = new System.Drawing.Size(28, 20);
			this.btnSelectFile2.TabIndex = 8;
			this.btnSelectFile2.Text = "...";
			this.btnSelectFile2.Click += new System.EventHandler(this.btnSelectFile2_Click);
			// 
			// ViewOptionsSelector
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.AutoScroll = true;
			this.ClientSize = new System.Drawing.Size(240, 268);
			this.ControlBox = false;
			this.Controls.Add(this.btnSelectFile2);
			this.Controls.Add(this.labDataFile2);
			this.Controls.Add(this.txbFile2);
			this.Controls.Add(this.btnSelectFile1);
			this.Controls.Add(this.txbFile1);
			this.Controls.Add(this.labDataFile1);
			this.Controls.Add(this.comboViewOptions);
			this.Controls.Add(this.label1);
			this.Menu = this.mainMenu1;
			this.MinimizeBox = false;
			this.Name = "ViewOptionsSelector";
			this.Text = "SelectViewOptions";
			this.ResumeLayout(false);

		}
		#endregion
	}
}
