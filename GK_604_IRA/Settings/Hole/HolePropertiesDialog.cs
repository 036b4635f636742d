/*
 * A dialog for adding a new hole or editing an existing one under a project node of the tree. Both
 * constructors take the parent project from the node's Tag, and InitControls either keeps the
 * given hole or makes one with a fresh id and marks it new. One pane at a time edits that single
 * HoleConfig: Next and Previous swap between HoleParamsPane and GeneralHolePane, so edits carry
 * across panes. Focus changes in the pane turn the on-screen keyboard on or off and shift the pane
 * while the keyboard is shown. Saving flushes the pane, checks the probe choice and units, then
 * either adds the hole to the project and the tree or saves it in place.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using GK_Lib.Settings;
using Caltetix_Lib.Workspace.Configuration;
using Caltetix_Lib.Workspace.Models;
using Caltetix_Lib.Workspace.Conversions;

namespace GK_604_IRA.Settings.Hole
{
    public sealed class HolePropertiesDialog : PropertiesDialog
    {
        private Boolean _newHole = false;
        private HoleConfig _hole;
        private ProjectConfig _parentProject;
        private DialogPane _holePane;
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Chains to the editing constructor with a null hole, then sets the title afterwards so
        /// "Add Hole" replaces the "Edit Hole" set there.
        /// </summary>
        public HolePropertiesDialog(TreeNode parentNode)
            : this(null, parentNode)
        {
            this.Text = "Add Hole";
        }
        public HolePropertiesDialog(HoleConfig hole, TreeNode parentNode)
            : base(parentNode)
        {
            _hole = hole;
            // The cast throws if the node's Tag is not a ProjectConfig.
            _parentProject = (ProjectConfig)parentNode.Tag;
            InitializeComponent();
            this.ControlBox = false;
            this.Text = "Edit Hole";
            // Runs after _hole is assigned, because a null _hole here is what selects the new-hole
            // path.
            InitControls();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
        }

        private void InitControls()
        {
            if (_hole == null) //new Hole
            {
                // The fresh id and _newHole make SaveHole call AddHole and build a tree node,
                // instead of calling save.
                _hole = new HoleConfig(HoleConfig.generateNewId());
                _newHole = true;
            }
            _holePane = new GeneralHolePane(this, _hole);
            this.Controls.Add(_holePane);
            //Events
            _holePane.PreviousButtonClick += new PrevNextButtonClickEvent(_holePane_PreviousButtonClick);
            _holePane.NextButtonClick += new PrevNextButtonClickEvent(_holePane_NextButtonClick);
            _holePane.GotFocusEvent += new FocusChangedEvent(_holePane_GotFocusEvent);
            _holePane.LostFocusEvent += new FocusChangedEvent(_holePane_LostFocusEvent);
            menuCancel.Click += new EventHandler(menuCancel_Click);
            menuSaveSettings.Click += new EventHandler(menuSaveSettings_Click);
            Keyboard.EnabledChanged += new EventHandler(Keyboard_EnabledChanged);
            Cursor.Current = Cursors.Default;
        }

        private void MakeNewHolePane(Type holePaneType)
        {
            // Pending edits are written to _hole before the old pane is disposed, so the next pane
            // starts from current values; edits the pane refuses keep it in place.
            try
            {
                _holePane.UpdateSettings();
            }
            catch (FormatException)
            {
                return;
            }
            this.Controls.Remove(_holePane);
            _holePane.Dispose();
            // The next pane is built by reflection from a constructor with two parameters, given
            // this dialog and the same _hole, and then wired to the same four handlers as in
            // InitControls.
            var ctors = holePaneType.GetConstructors();

            if (ctors != null)
                foreach (var ctor in ctors)
                    if (ctor.GetParameters().Length == 2)
                    {
                        _holePane = (DialogPane)ctor.Invoke(new object[] { this, _hole });
                        _holePane.PreviousButtonClick += new PrevNextButtonClickEvent(_holePane_PreviousButtonClick);
                        _holePane.NextButtonClick += new PrevNextButtonClickEvent(_holePane_NextButtonClick);
                        _holePane.GotFocusEvent += new FocusChangedEvent(_holePane_GotFocusEvent);
                        _holePane.LostFocusEvent += new FocusChangedEvent(_holePane_LostFocusEvent);
                        this.Controls.Add(_holePane);
                    }
        }

        /// <summary>
        /// _paneShift of -1 means no shift is applied. When the keyboard appears, the stored shift
        /// from the last focus change is used, or one is computed from the focused control. When it
        /// hides, the pane moves back by the same amount and the shift is reset: a shift of 40 is
        /// undone by -40, and -1 makes the next showing compute it again.
        /// </summary>
        private void Keyboard_EnabledChanged(object sender, EventArgs e)
        {
            if (Keyboard.Enabled)
            {
                if (_paneShift > -1)
                {
                    _holePane.ShiftPane(_paneShift);
                }
                else
                {
                    Control focused = _holePane.ControlWithFocus();
                    if (focused != null)
                    {
                        CalculatePaneShift(focused, _holePane);
                        if (_paneShift > -1) _holePane.ShiftPane(_paneShift);
                    }
                }
            }
            else
            {
                if (_paneShift > -1)
                {
                    _holePane.ShiftPane(-_paneShift);
                    _paneShift = -1;
                }
            }
        }

        #region Events
        void _holePane_LostFocusEvent(object sender, EventArgs e)
        {
            // Hiding the keyboard is what undoes any pane shift in Keyboard_EnabledChanged.
            Keyboard.Enabled = false;
        }
       
        void _holePane_GotFocusEvent(object sender, EventArgs e)
        {
            // The shift is computed before the keyboard is enabled, so Keyboard_EnabledChanged
            // finds it ready if the change raises that event.
            CalculatePaneShift(sender as Control, _holePane);
            Keyboard.Enabled = true;
        }

        void _holePane_NextButtonClick(object sender, EventArgs e)
        {
            MakeNewHolePane(typeof(HoleParamsPane));
            // Repaints the dialog after the pane swap.
            this.Invalidate();
        }

        void _holePane_PreviousButtonClick(object sender, EventArgs e)
        {
            MakeNewHolePane(typeof(GeneralHolePane));
            this.Invalidate();
        }

        void menuSaveSettings_Click(object sender, EventArgs e)
        {
            // The dialog stays open whenever SaveHole refuses, so the user can correct the input.
            if (SaveHole()) this.Close();
        }

        void menuCancel_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        private Boolean SaveHole()
        {
            string probeModel = "";
            string modelSuffix = "";
            // Pending edits from the pane are written to _hole before any check; edits the pane
            // refuses keep the dialog open.
            try
            {
                _holePane.UpdateSettings();
            }
            catch (FormatException)
            {
                return false;
            }
            if(String.IsNullOrEmpty(_hole.ProbeID))
            {
                MessageBox.Show("No probe selected! Please select a probe with the appropriate units for this hole " +
                                "OR, if a probe is not yet defined, select \"UNKNOWN\".", "Probe selection", MessageBoxButtons.OK,
                                MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1); 
                return false;
            }

            ProbeConfig probe = Program.Instance.WorkspaceMgr.CurrentProbLib.GetProbe(_hole.ProbeID);
            // The units check only covers tilt probes found in the current probe library. Any
            // other probe type, or an id the library does not return, goes straight to saving.
            if (probe != null && probe.Type == ProbeType.Tilt)
            {
                probeModel = probe.ModelNum;
                // The suffix is the text after the first '-'. An "M" is tested before an "E", so a
                // suffix holding both counts as metric. For example, "ABC-M" gives "M", and an
                // ENGLISH hole is then refused.
                int idx = probeModel.IndexOf('-');
                if (idx >= 0)
                {
                    modelSuffix = probeModel.Substring(idx+1);
                    if (modelSuffix.ToUpper().Contains("M"))
                    {
                        if (_hole.InputUnits == UnitType.UnitTypes.ENGLISH) 
                        {
                            MessageBox.Show("Probe units do not match Hole units! " + 
                                "Please select a different probe or change the hole units to \"meters\".", "Probe/Hole units mismatch");
                            return false;
                        }
                    }
                    else if (modelSuffix.ToUpper().Contains("E"))
                    {
                        if (_hole.InputUnits == UnitType.UnitTypes.METRIC) 
                        {
                            MessageBox.Show("Probe units do not match Hole units! " + 
                                "Please select a different probe or change the hole units to \"feet\".", "Probe/Hole units mismatch");
                            return false;
                        }
                    }
                    else
                        idx = -1;
                }

                if (idx < 0)
                {
                    // The units cannot be verified here, so only an explicit Yes lets the save
                    // continue.
                    DialogResult res = MessageBox.Show("Unable to verify that Probe units match Hole units! " +
                                "Probe model number, \"" + probeModel + "\", is formated incorrectly. \n\nContinue saving hole configuration?", "Probe/Hole units mismatch",
                                MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1);
                    if (res != DialogResult.Yes)
                        return false;
                }
            }
            

            if (_newHole)
            {
                try
                {
                    // If AddHole throws, nothing is added to the tree and the dialog stays open.
                    _parentProject.AddHole(_hole);
                }
                catch (CaltetixConfigurationException geoEx)
                {
                    MessageBox.Show("Configuration Error: " + geoEx.Message, "Configuration error");
                    return false;
                }
                Cursor.Current = Cursors.WaitCursor;
                TreeNode node = new TreeNode(_hole.Name);
                node.Tag = _hole;
                _parentNode.Nodes.Add(node);
                // The tree is expected to hold the workspace as the parent of the project node, so
                // the grandparent's Tag is cast to WorkspaceConfig to rebuild the tree around the
                // new hole.
                Program.MainForm.ProjectExplorer.RestoreTree((WorkspaceConfig)_parentNode.Parent.Tag, _hole);
                Cursor.Current = Cursors.Default;
            }
            else
            {
                try
                {
                    // Existing holes are written in place, and their tree nodes are left as they
                    // are.
                    _hole.save();
                }
                catch (CaltetixConfigurationException geoEx)
                {
                    MessageBox.Show("Configuration Error: " + geoEx.Message, "Configuration error");
                    return false;
                }
            }
            // True tells menuSaveSettings_Click to close the dialog.
            return true;
        }
        #endregion
    }
}
