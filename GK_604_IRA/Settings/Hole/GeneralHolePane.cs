/*
 * Shows and edits a hole's general settings (id, name, description, probe, units, creation date)
 * as one page of a wizard. The constructor that takes a parent and a HoleConfig stores the hole
 * and calls InitControls. InitControls fills the fields from the hole, or with defaults when it is
 * null, and builds a probe name-to-id table from the current workspace probe library. It then lays
 * out the rows in a GroupingPanel and wires up the events. A change of units writes the hole's
 * Increment at once, while UpdateSettings copies name, description, probe id and units back into
 * the hole. The other two constructors only create the designer container and do not call
 * InitControls.
 */
using System;
using System.Windows.Forms;
using System.ComponentModel;
using System.Collections;

using GK_Lib;
using GK_Lib.Settings;

using Caltetix_Lib.Workspace.Configuration;
using Caltetix_Lib.Workspace.Conversions;
using Caltetix_Lib.Workspace.Manager;
using Caltetix_Lib.Workspace.Models.DataLoggerModel;
using GK_Lib.Resources;

namespace GK_604_IRA.Settings.Hole
{
	public class GeneralHolePane : DialogPane
	{
		#region Fields

		private HoleConfig _hole;

		private TextBox _idField = new TextBox();
		private TextBox _nameField = new TextBox();
		private TextBox _descriptionField = new TextBox();
		private ComboBox _probeName = new ComboBox();
		private ComboBox _units = new ComboBox();
		private TextBox _dateCreatedField = new TextBox();

		/// <summary>
		/// Maps each probe name to its probe id so UpdateSettings can turn the selected combo text
		/// back into an id; names must be unique, since Hashtable.Add throws on a duplicate key,
		/// including a probe named UNKNOWN.
		/// </summary>
		private Hashtable _probes = new Hashtable();

		private IContainer components = null;
		
		#endregion

		#region Constructors
		/// <summary>
		/// This constructor is used for startup screens or loading existing hole configurations
		/// </summary>
		public GeneralHolePane()
		{
			InitializeComponent();
		}

		public GeneralHolePane(IContainer container)
		{
			///
			/// Required for Windows.Forms Class Composition Designer support
			///
			container.Add(this);
			InitializeComponent();
		}
		/// <summary>
		/// This constructor is used for the Hole Wizard
		/// </summary>
		/// <param name="myHole"></param>
		public GeneralHolePane(Control myParent, HoleConfig myHole):base(myParent)
		{
			_hole = myHole;

			InitControls();

		}

		#endregion

		#region Private Stuff

		private void InitControls()
		{
			_xPad = ScaleX(_xPad);
			_yPad = ScaleY(_yPad);

			// With no hole, a freshly generated id is shown; the field is made read-only further
			// down.
			_idField.Text = (_hole == null) ? HoleConfig.generateNewId() : _hole.Id;
			_nameField.Text = (_hole == null) ? "" : _hole.Name;
			_dateCreatedField.Text = (_hole == null) ? "" : ConvertDate(_hole.DateCreated);
			_descriptionField.Multiline = true;
			_descriptionField.WordWrap = true;
			_descriptionField.Text = (_hole == null) ? "" : _hole.Description;
			

			ProbeConfig[] pList = WorkspaceManager.getInstance().CurrentProbLib.Probes;

			// Stays UNKNOWN when there is no hole or no probe id matches the hole's ProbeID.
			string pName = "UNKNOWN";
			foreach (ProbeConfig prob in pList)
			{
				_probes.Add(prob.Name, prob.Id);
				
				_probeName.Items.Add(prob.Name);
				if(_hole!=null)
					if (_hole.ProbeID == prob.Id)
						pName = prob.Name;
			}

			// Choosing UNKNOWN makes UpdateSettings store "???" as the hole's probe id.
			_probes.Add("UNKNOWN", "???");
			_probeName.Items.Add("UNKNOWN");

			//Probe Name
			_probeName.Text = pName;

			//Hole units
			_units.Items.Add("feet");
			_units.Items.Add("meters");
			// The TextChanged handler is attached only after this assignment, so loading the
			// initial units does not overwrite the hole's Increment.
			_units.Text = (_hole == null) ? "" : UnitType.GetName(_hole.InputUnits);
			_units.TextChanged += new EventHandler(_units_TextChanged);

			//Everything done... yay!!


			_myPane = new GroupingPanel("Hole General Settings", true);
			_myPane.Location = new System.Drawing.Point(_xPad, _yPad);
			_myPane.Width = Width - (2 * _xPad);

			_myPane.Margin = new int[]{_yPad, 0, _xPad, _xPad};

			_myPane.Xpad = 2 * _xPad;
			_myPane.Ypad = _yPad;

			_myPane.InterPad = ScaleY(5);
			_myPane.CtrlHite = ScaleY(14);
			_myPane.ValueWidth = ScaleX(125);
			_myPane.InitialPad = ScaleY(25);

			_myPane.CtrlFont = GK_Font.Medium;

			_myPane.AddPropertyDisplayRow("Hole ID:", _idField);
			_myPane.AddPropertyDisplayRow("Hole name:", _nameField);
			_myPane.AddPropertyDisplayRow("Description:", _descriptionField);

			// Swaps the description's default height for twice the name field's height in the
			// running total, so the rows added after it sit below the taller box; for example,
			// with a 20 px name field the description becomes 40 px.
			_myPane.AccumulatedHite -= _descriptionField.Height;
			_descriptionField.Height = _nameField.Height * 2;
			_myPane.AccumulatedHite += _descriptionField.Height;

			_myPane.AddPropertyDisplayRow("Probe name:", _probeName);
			_myPane.AddPropertyDisplayRow("Hole units:", _units);
			_myPane.AddPropertyDisplayRow("Created on:", _dateCreatedField);
			Controls.Add(errorMessageLabel);

			
			if (pName != "")
				_probeName.Text = pName;

			_idField.ReadOnly = true;
			_dateCreatedField.ReadOnly = true;

			//Make sure pane is sized right
			_myPane.Height = _myPane.PrevCtrl.Bottom + _yPad;
			_myPane.Visible = true;

			Controls.Add(_myPane);

			#region Sizing and location of the controls

			_nextBtn.Size = new System.Drawing.Size(ScaleX(24), ScaleY(24));
			// Each button is 24 scaled pixels square; Next is inset 29 from the pane's right edge
			// and both sit 30 from its bottom.
			_nextBtn.Location = new System.Drawing.Point(Right - ScaleX(29), Bottom - ScaleY(30));
			_prevBtn.Size = new System.Drawing.Size(ScaleX(24), ScaleY(24));
			_prevBtn.Location = new System.Drawing.Point(_xPad, Bottom - ScaleY(30));
			errorMessageLabel.Size = new System.Drawing.Size(_myPane.Width - (2 * _xPad), _myPane.CtrlHite);
			errorMessageLabel.Location = new System.Drawing.Point(_xPad, _myPane.Bottom + _yPad);

			#endregion
			errorMessageLabel.Visible = false;

			_prevBtn.Visible = true;
			// Previous is shown but disabled, and gets the disabled arrow image below.
			_prevBtn.Enabled = false;
			_nextBtn.Visible = true;
			_nextBtn.Enabled = true;

			// High resolution uses the 48x48 images, otherwise the 24x24 ones.
			if (_hiRes)
			{
				_nextBtn.Image = MyResources.GetImage("IMG_Next_48x48");
				_prevBtn.Image = MyResources.GetImage("IMG_Prev_48x48_Disab");
			}
			else
			{
				_nextBtn.Image = MyResources.GetImage("IMG_Next_24x24");
				_prevBtn.Image = MyResources.GetImage("IMG_Prev_24x24_Disab");
			}

			#region Event Wireups

			_nameField.GotFocus += new EventHandler(ControlGotFocus);
			_nameField.LostFocus += new EventHandler(ControlLostFocus);
			_descriptionField.GotFocus += new EventHandler(ControlGotFocus);
			_descriptionField.LostFocus += new EventHandler(ControlLostFocus);

			_nameField.TextChanged += new EventHandler(NameField_TextChanged);

			#endregion
		}

		/// <summary>
		/// Feet sets the hole's Increment to 2.0 and meters to 0.5; any other text leaves it
		/// unchanged, and without a hole nothing happens.
		/// </summary>
		void _units_TextChanged(object sender, EventArgs e)
		{
			if (_hole == null)
				return;
			if (_units.Text == "feet")
				_hole.Increment = 2.0;
			else if (_units.Text == "meters")
				_hole.Increment = 0.5;
		}

		public override void setLoggerModel(DataLoggerModels model)
		{
			//Do nothing
		}

		public override void setErrorMessage(string message)
		{
			errorMessageLabel.Visible = true;
			errorMessageLabel.Text = message;
		}

		public override void NextButtonClickAction()
		{
		}

		public override void PreviousButtonClickAction()
		{
		}
		#endregion


		#region Properties

		#endregion

		/// <summary>
		/// Needs a non-null hole; if the probe combo holds text that is not a key in the table, the
		/// lookup returns null and ProbeID is set to null.
		/// </summary>
		public override void UpdateSettings()
		{
			//Update any settings that need to be done
			_hole.Name = _nameField.Text;
			_hole.Description = _descriptionField.Text;

			_hole.ProbeID = (string)_probes[_probeName.Text];
			_hole.InputUnits = UnitType.GetEnum(_units.Text);
		}

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new Container();
		}		
	}
}
