/*
 * Runs a compass-probe calibration as a two-step dialog driven by one menu item. The first tap on
 * "Start" rewrites the instructions, shows a looping animation and sends "C" over the
 * remote-module connection. The second tap, now labelled "Done", sends a space and closes with OK.
 * Cancel sends that same space only if calibration was started, then warns and closes with Cancel.
 * The instruction layout is built in code after InitializeComponent and scaled for the device DPI.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using GK_Lib;
using GK_Lib.Dialogs;
using GK_Lib.Connections;

using GK_604D_LiveRdgs2.Properties;

namespace GK_604D_LiveRdgs2.View
{
    public partial class CompassCalibration : DialogBase
    {
        /// <summary>
        /// Set only after the start command has gone out; Cancel reads it to decide whether the
        /// module must be told to stop.
        /// </summary>
        private bool _calibrating = false;
        private TextBox _label = new TextBox();
        private TextBox _label2 = new TextBox();
        private GroupingPanel _calInstructions = null;

        private RemoteModuleConnection _rmConnect = null;

        public CompassCalibration(RemoteModuleConnection rmConnect)
        {
            _rmConnect = rmConnect;

            // Required for Windows Form Designer support
            InitializeComponent();

            // Must follow InitializeComponent, because it reads this.Width and hides
            // animatedControl1, and both are set up there.
            InitControls();
        }

        // Return a boolean indicating the current mode the dialog is in
        public bool Calibrating
        {
            get
            {
                return _calibrating;
            }
        }

        // Need to scale for device DPI
        private void InitControls()
        {
            int dialogSpacing = this.ScaleX(10);
            int padding = this.ScaleY(10);


            _calInstructions = new GroupingPanel("Calibration Instructions", true);
            _calInstructions.Location = new Point(0, 0);
            _calInstructions.Width = this.Width;
            _calInstructions.Margin = new int[4] { padding, 0, dialogSpacing / 2, dialogSpacing / 2 };
            this.Controls.Add(_calInstructions);

            _calInstructions.Controls.Add(_label);
            _calInstructions.Controls.Add(_label2);

            _label.Text = string.Format("{0}{1}",
                                          "Hold the compass probe in a vertical orientation away ",
                                          "from obvious sources of ferrous metals and/or magnetic fields.");
            _label2.Text = "Tap \"Start\" to begin the calibration process.";

            _label.Location = new Point(dialogSpacing, this.ScaleY(30));
            _label.BorderStyle = BorderStyle.None;
            _label.Multiline = true;
            // Both boxes span the panel width minus one dialogSpacing on each side, so their text
            // lines up with the panel's inner edge.
            _label.Size = new Size(_calInstructions.Width - 2 * dialogSpacing, this.ScaleY(48));
            _label2.Location = new Point(dialogSpacing, _label.Bottom + padding);
            _label2.BorderStyle = BorderStyle.None;
            _label2.Multiline = true;
            _label2.Size = new Size(_calInstructions.Width - 2 * dialogSpacing, this.ScaleY(32));

            // The panel's height follows the second box so its border encloses both; Start
            // recomputes it from the first box once the second is hidden.
            _calInstructions.Height = _label2.Bottom + padding;

            animatedControl1.Visible = false;

            this.Closing += CompassCalibration_Closing;
        }

        void CompassCalibration_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // The animation is stopped before its control is disposed as the dialog closes.
            animatedControl1.Running = false;
            animatedControl1.Dispose();
        }

        private void menuStartDone_Click(object sender, System.EventArgs e)
        {
            // The caption is the state: any text other than "Done" means calibration has not
            // started, so this branch starts it and relabels the item.
            if ((sender as MenuItem).Text != "Done") // Doing the calibration
            {
                (sender as MenuItem).Text = "Done";
                _label.Text = "Slowly rotate the probe through at least 360 degrees. Recommend a rate of less than 2 revolution per minute. Tap \"Done\" when finished";
                _label.Height = this.ScaleY(64);

                _label2.Visible = false;
                _calInstructions.Height = _label.Bottom + this.ScaleY(10);
                _calInstructions.Invalidate();

                animatedControl1.Visible = true;
                // Centred horizontally, 10 scaled pixels below the panel, whose height was just
                // reduced.
                animatedControl1.Location = new Point((this.Width - animatedControl1.Width)/2,
                                                      _calInstructions.Bottom + this.ScaleY(10));
                animatedControl1.StartAnimation(Resources.IMG_Circling, 114, 150, -1, true);

                Program.Log.Debug("Starting calibration routine...");
                // The start command is sent with true, while both stop commands pass false.
                _rmConnect.SendCommand("C", true);

                _calibrating = true;
            }
            else // Done with the calibration
            {
                Program.Log.Debug("Stopping calibration routine...");
                // A single space, formatted from a char, is the command that ends calibration;
                // Cancel sends the same one.
                _rmConnect.SendCommand(string.Format("{0}", ' '), false);

                this.DialogResult = DialogResult.OK;
                this.Close();
            }
        }

        private void menuCancel_Click(object sender, System.EventArgs e)
        {
            // Before Start nothing has been sent, so cancelling just closes without a stop command
            // or warning.
            if (_calibrating)
            {
                Program.Log.Debug("Calibration cancelled, stopping routine...");
                _rmConnect.SendCommand(string.Format("{0}", ' '), false);

                MessageBox.Show("Warning! Compass calibration is not complete and unexpected results may be observed.", "Cancel Calibration", MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1);
            }

            this.DialogResult = DialogResult.Cancel;
            this.Close();
        }
    }
}
