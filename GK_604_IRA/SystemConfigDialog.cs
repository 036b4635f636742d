using System;
using System.Collections.Generic;
using System.Windows.Forms;
using GK_Lib;
using Caltetix_Lib.Workspace.Manager;
using Caltetix_Lib.Workspace.AppPrefs;
using System.Media;
using GK_Lib.Dialogs;
using GK_Lib.Resources;



namespace GK_604_IRA
{
    public class SystemConfigDialog : DialogBase
    {
        MenuItem menuCancel;
        MenuItem menuSave;

        Caltetix_Lib.Workspace.AppPrefs.Preferences _myPrefs = null;

		#region Private controls

		private ComboBox _stableIndication          = new ComboBox();
		private ComboBox _stableFilter              = new ComboBox();
		private ComboBox _stableSound               = new ComboBox();
		private ComboBox _unstableSound             = new ComboBox();
		private ComboBox _autoRecord                = new ComboBox();
		private ComboBox _dataFileComplete          = new ComboBox();
		private ComboBox _useRemoteRecord           = new ComboBox();
		private ImageButton _imageButton1           = null;
		#endregion

		private string[] _soundVals = new string[]{"Bike Bell", "Boing", "Car Chirp", "Stable", "Unstable"};
		private string[] _soundKeys = new string[]{"bicycle_bell.wav", "boing2.wav", "car_chirp_x.wav", "Stable.wav", "Unstable.wav"};

        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

		public SystemConfigDialog()
		{
			InitializeComponent();

			_myPrefs = WorkspaceManager.getInstance().Preferences;

			InitControls();
		}

		private void InitControls()
		{
			int index = 0;

			string imgID = "IMG_Speaker_16x16";
			if( _hiRes )
			{
				imgID = "IMG_Speaker_32x32";
			}

			ImageButton hearStableSound = new ImageButton(false, GK_Lib.Resources.MyResources.GetImage(imgID));
			ImageButton hearUnstableSound = new ImageButton(false, GK_Lib.Resources.MyResources.GetImage(imgID));


			#region Initialize selections

			_stableIndication.Items.Add("None");
			_stableIndication.Items.Add("Visual Only");
			_stableIndication.Items.Add("Visual/Audible");

			foreach( string soundChoice in _soundVals )
			{
				_stableSound.Items.Add(soundChoice);
				_unstableSound.Items.Add(soundChoice);
			}
			_stableSound.Items.Remove("Unstable");
			_unstableSound.Items.Remove("Stable");

			_autoRecord.Items.Add("Enable");
			_autoRecord.Items.Add("Disable");

			_dataFileComplete.Items.Add("Nothing");
			_dataFileComplete.Items.Add("NaN(s)");
			_dataFileComplete.Items.Add("Blanks");

			_useRemoteRecord.Items.Add("Enable");
			_useRemoteRecord.Items.Add("Disable");
			#endregion

			this.Text = "System Configuration";

			#region Stability Parameters Grouping
			GroupingPanel stability = new GroupingPanel("Stability Parameters: ", true);
			stability.Width    = Width;
			stability.Location = new System.Drawing.Point(0, 0);
			stability.Margin   = new int[]{ScaleY(5),0,ScaleX(5),ScaleX(5)};	// top, left, bottom, right
			stability.Ypad      = ScaleY(8);
			stability.Xpad      = ScaleX(10);
			stability.InitialPad= ScaleY(20);
			stability.InterPad  = ScaleY(3);
			stability.InterPadX = ScaleX(5);
			stability.CtrlHite  = ScaleY(14);
			stability.CtrlFont  = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Regular);
			stability.ValueWidth= ScaleX(105);
			


			for(index=1;index<=15;index++)	_stableFilter.Items.Add(index.ToString());

			stability.AddPropertyDisplayRow("Stable Indication:", _stableIndication);
			stability.AddPropertyDisplayRow("Stability Filter:", _stableFilter);
			stability.AddPropertyDisplayRow("Stable Sound:", _stableSound);
			stability.AddPropertyDisplayRow("Unstable Sound:", _unstableSound);

			stability.Controls.Add(hearStableSound);
			stability.Controls.Add(hearUnstableSound);

			stability.Height = (_unstableSound.Bottom + stability.Ypad);

			_stableIndication.Width = ScaleX(95);
			_stableFilter.Width     = ScaleX(40);
			_stableSound.Width = _unstableSound.Width      = ScaleX(80);

			hearStableSound.Location= new System.Drawing.Point(_stableSound.Right + ScaleX(7), _stableSound.Top+ScaleY(2));
			hearUnstableSound.Location = new System.Drawing.Point(hearStableSound.Left, _unstableSound.Top+ScaleY(2));

			hearStableSound.Click += new EventHandler(hearStableSound_Click);
			hearUnstableSound.Click += new EventHandler(hearUnstableSound_Click);
#if !FORM_DESIGN
			_stableIndication.TextChanged += new EventHandler(_stableIndication_TextChanged);


			_stableIndication.Text = _myPrefs.GetPreference("StableIndicator", "None");
			_stableFilter.Text     = _myPrefs.GetPreference("StableFilter", "7");
        
        	string soundValue = _myPrefs.GetPreference("StableSound", @"Stable.wav");
			index = System.Array.IndexOf(_soundKeys, soundValue);
			soundValue = (index >= 0)? _soundVals[index]: _soundVals[0];
			_stableSound.Text = soundValue;

			soundValue  = _myPrefs.GetPreference("UnstableSound", @"Unstable.wav");
			index       = System.Array.IndexOf(_soundKeys, soundValue);
			soundValue  = (index >= 0)? _soundVals[index]: _soundVals[0];
			_unstableSound.Text = soundValue;
#endif
			Controls.Add(stability);
			#endregion

			#region Data Collecting Grouping
			GroupingPanel dataParams = new GroupingPanel("Data Recording/Saving Params: ", true);
			dataParams.Width    = Width;
			dataParams.Location = new System.Drawing.Point(0, (stability.Bottom + stability.Ypad));
			dataParams.Margin   = new int[]{ScaleY(5),0,ScaleX(5),ScaleX(5)};	// top, left, bottom, right
			dataParams.Ypad      = ScaleY(8);
			dataParams.Xpad      = ScaleX(5);
			dataParams.InitialPad= ScaleY(20);
			dataParams.InterPad  = ScaleY(3);
			dataParams.CtrlHite  = ScaleY(14);
			dataParams.CtrlFont  = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Regular);
			dataParams.ValueWidth= ScaleX(85);

			dataParams.AddPropertyDisplayRow("Auto Record Data:", _autoRecord);
			dataParams.AddPropertyDisplayRow("Finish Survey with:", _dataFileComplete);
			dataParams.AddPropertyDisplayRow("Remote Record Switch:", _useRemoteRecord);

			dataParams.Height = (_useRemoteRecord.Bottom + dataParams.Ypad);

			_autoRecord.Width = _dataFileComplete.Width = _useRemoteRecord.Width = ScaleX(65);

			_imageButton1 = new ImageButton(true, GK_Lib.Resources.MyResources.GetImage(_hiRes ? "IMG_Help_32x32": "IMG_Help_16x16"));
			dataParams.Controls.Add(_imageButton1);
			_imageButton1.Location = new System.Drawing.Point(_dataFileComplete.Right + dataParams.Xpad, _dataFileComplete.Top);
			_imageButton1.Click += new EventHandler(_imageButton1_Click);

#if !FORM_DESIGN
			_autoRecord.Text = _myPrefs.GetPreference("AutoRecord", "Disable");
			_dataFileComplete.Text = _myPrefs.GetPreference("SurveyComplete", "Nothing");
			_useRemoteRecord.Text = _myPrefs.GetPreference("RemoteRecordBtn", "Disable");
#endif
			Controls.Add(dataParams);
			#endregion	
		}

		void _imageButton1_Click(object sender, EventArgs e)
		{
			MessageBox.Show("The \"Finish Survey with:\" parameter is needed only for surveys that are not complete, meaning that the last recorded level is not zero. In this case, the survey can be \"filled in\" with blanks, \"NaN\" or not filled in at all (\"Nothing\").\n\nRefer to the SELSAVIO-604D User's Manual for more information.", "Data file manipulation");
		}

		void hearStableSound_Click(object sender, EventArgs e)
		{
			if(!_stableSound.Enabled)	return;

			string soundFile = "\\Application Data\\Caltetix\\SELSAVIO-604D\\Sounds\\" + _soundKeys[_stableSound.SelectedIndex];
			SoundPlayer player = new SoundPlayer(soundFile);
			player.Play();
		}

		void hearUnstableSound_Click(object sender, EventArgs e)
		{
			if(!_unstableSound.Enabled)	return;

			int soundIndex = _unstableSound.SelectedIndex;
			if( soundIndex == _unstableSound.Items.Count - 1 )	soundIndex++;
			string soundFile = "\\Application Data\\Caltetix\\SELSAVIO-604D\\Sounds\\" + _soundKeys[soundIndex];
			
			SoundPlayer player = new SoundPlayer(soundFile);
			player.Play();
		}

		void _stableIndication_TextChanged(object sender, EventArgs e)
		{
			bool hasIndication = _stableIndication.Text != "None";

			_stableSound.Enabled = _unstableSound.Enabled = _stableIndication.Text == "Visual/Audible";

			_stableFilter.Enabled = hasIndication;
			_autoRecord.Enabled  = hasIndication;
		}

        new void menuCancel_Click(object sender, EventArgs e)
        {
        	Close();
        }

        new void menuSave_Click(object sender, EventArgs e)
        {
        	int soundIndex = _unstableSound.SelectedIndex;
        	string stableSound = _soundKeys[_stableSound.SelectedIndex];

			if( soundIndex == _unstableSound.Items.Count - 1 )	soundIndex++;
			
			if( _stableIndication.Text == "Visual/Audible" && stableSound == _soundKeys[soundIndex] )
			{
				MessageBox.Show("\"Unstable Sound\" must be different than \"Stable Sound\"!", "Parameters incorrect",
					MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1);
			}
			else
			{
				_myPrefs.SetPreference("StableIndicator", _stableIndication.Text);
				_myPrefs.SetPreference("StableFilter", _stableFilter.Text);
				_myPrefs.SetPreference("StableSound", stableSound);
				_myPrefs.SetPreference("UnstableSound", _soundKeys[soundIndex]);
				_myPrefs.SetPreference("AutoRecord", _autoRecord.Text);
				_myPrefs.SetPreference("SurveyComplete", _dataFileComplete.Text);
				_myPrefs.SetPreference("RemoteRecordBtn", _useRemoteRecord.Text);

				WorkspaceManager.getInstance().SavePreferences();
				Close();
			}
        }

        #region Generated code

        /// <summary> 
        /// Clean up any resources being used.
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
            this.menuSave = new System.Windows.Forms.MenuItem();
            this.SuspendLayout();

            this.mainMenu1.MenuItems.Add(this.menuCancel);
            this.mainMenu1.MenuItems.Add(this.menuSave);

            // 
            // menuCancel 
            // 
            this.menuCancel.Text = "Cancel";
            this.menuCancel.Click += new System.EventHandler(this.menuCancel_Click);

            // 
            // menuSave 
            // 
            this.menuSave.Text = "Save";
            this.menuSave.Click += new System.EventHandler(this.menuSave_Click);


            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.ClientSize = new System.Drawing.Size(240, 268);
            this.ControlBox = false;
            this.Menu = this.mainMenu1;
            this.MinimizeBox = false;
            this.Name = "SystemConfigDialog";
            this.ResumeLayout(false);
        }
        #endregion

		#endregion
    }
}
