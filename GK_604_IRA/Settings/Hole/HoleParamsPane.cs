/*
 * A settings page for one hole's four numeric parameters: starting level, interval, top elevation
 * and azimuth angle. The constructor that takes a parent and a HoleConfig stores the hole and then
 * lays out the page. Layout fills four text boxes from the hole, or with "0" when there is none,
 * and arranges them in a grouping panel. It places the shared error label below the panel and the
 * Previous and Next buttons at the bottom, with Next disabled. UpdateSettings parses the boxes
 * back and writes them onto the same HoleConfig object.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using GK_Lib;
using GK_Lib.Settings;
using GK_Lib.Resources;
using GK_Lib.Dialogs;
using Caltetix_Lib.Workspace.Configuration;
using Caltetix_Lib.Workspace.Manager;
using Caltetix_Lib.Workspace.Conversions;
using Caltetix_Lib.Workspace.Models;

namespace GK_604_IRA.Settings.Hole
{
    /// <summary>
    /// Padding, _myPane, errorMessageLabel, the navigation buttons, _hiRes and the ScaleX/ScaleY
    /// helpers all come from DialogPane.
    /// </summary>
    public class HoleParamsPane : DialogPane
    {
        #region Properties

        /// <summary>
        /// This is only created by InitializeComponent, which the (parent, hole) constructor does
        /// not call. The field stays null there, and Dispose skips it.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// The object being edited. UpdateSettings writes into it directly, so the caller sees the
        /// changes without any copy step.
        /// </summary>
        private HoleConfig _hole = null;

        /// <summary>
        /// The boxes exist from field initialization, so InitControls can set their Text before
        /// adding them to the panel.
        /// </summary>
        private TextBox _initialDepth = new TextBox();
        private TextBox _increment = new TextBox();
        private TextBox _startingElev = new TextBox();
        private TextBox _angleAzimuth = new TextBox();
        #endregion

        #region Constructors

        /// <summary>
        /// This constructor and the next one never call InitControls, so the pane has no rows and
        /// no hole.
        /// </summary>
        public HoleParamsPane()
        {
            InitializeComponent();
        }
        public HoleParamsPane(System.ComponentModel.IContainer container)
        {
            // Registering with the container means the container disposes this pane when it is
            // itself disposed.
            container.Add(this);
            InitializeComponent();
        }

        /// <summary>
        /// _hole must be assigned before InitControls, which reads it for the unit label and the
        /// initial field values.
        /// </summary>
        public HoleParamsPane(Control myParent, HoleConfig myHole)
            : base(myParent)
        {
            _hole = myHole;


            InitControls();
        }

        #endregion

        #region Component Designer generated code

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
        }

        #endregion

        #region Initialization

        private void InitControls()
        {
            // This scales the inherited padding in place, so running InitControls a second time
            // would scale it twice.
            _xPad = ScaleX(_xPad);
            _yPad = ScaleY(_yPad);

            // Only metric input units give the meters label. English units, and a null hole, show
            // feet.
            string labelSufx = " (feet):";

            if (_hole != null && _hole.InputUnits == UnitType.UnitTypes.METRIC)
                labelSufx = " (meters):";

            // ToString uses the current culture, as double.TryParse in UpdateSettings does. Values
            // shown here therefore parse back unchanged.
            _initialDepth.Text = (_hole == null) ? "0" : _hole.InitialDepth.ToString();
            _increment.Text = (_hole == null) ? "0" : _hole.Increment.ToString();
            _startingElev.Text = (_hole == null) ? "0" : _hole.TopElevation.ToString();
            _angleAzimuth.Text = (_hole == null) ? "0" : _hole.AzimuthAngle.ToString();

            _myPane = new GroupingPanel("Hole Parameters", true);
            _myPane.Location = new Point(0, 0);
            _myPane.Width = this.Width;
            _myPane.Margin = new int[] { _yPad, 0, _xPad, _xPad };
            _myPane.Xpad = 2 * _xPad;
            _myPane.Ypad = _yPad;
            _myPane.InterPad = ScaleY(5);
            _myPane.CtrlHite = ScaleY(14);
            _myPane.ValueWidth = ScaleX(60);
            _myPane.InitialPad = ScaleY(25);
            _myPane.CtrlFont = new System.Drawing.Font("Tahoma", 9, FontStyle.Regular);

            // Rows stack in the order they are added. PrevCtrl ends up as the azimuth row, which
            // sets the panel height below.
            _myPane.AddPropertyDisplayRow("Starting Level" + labelSufx, _initialDepth);
            _myPane.AddPropertyDisplayRow("Interval" + labelSufx, _increment);
            _myPane.AddPropertyDisplayRow("Top Elevation" + labelSufx, _startingElev);
            _myPane.AddPropertyDisplayRow("Azimuth Angle (degrees):", _angleAzimuth);
            

            // The label belongs to this pane, not to _myPane. It starts as wide as the panel minus
            // both side pads and is resized when a message is shown.
            Controls.Add(errorMessageLabel);
            errorMessageLabel.Size = new Size(_myPane.Width - (2 * _xPad), _myPane.CtrlHite);

            // Height is the last row's bottom plus one pad, so this must follow the final
            // AddPropertyDisplayRow.
            _myPane.Height = _myPane.PrevCtrl.Bottom + _yPad;
            _myPane.Visible = true;
            Controls.Add(_myPane);

            // The label can only be placed once the panel height is final.
            errorMessageLabel.Location = new Point(_xPad, _myPane.Bottom + _yPad);
            errorMessageLabel.Visible = false;

            
            _nextBtn.Size = new System.Drawing.Size(ScaleX(24), ScaleY(24));
            // At a scale of 1, Next spans from Right−29 to Right−5 across and from Bottom−30 to
            // Bottom−6 down. That leaves 5 px at the right edge and 6 px at the bottom.
            _nextBtn.Location = new System.Drawing.Point(this.Right - ScaleX(29), this.Bottom - ScaleY(30));
		    _prevBtn.Size = new System.Drawing.Size(ScaleX(24), ScaleY(24));
            _prevBtn.Location = new System.Drawing.Point(_xPad, this.Bottom - ScaleY(30));
            _prevBtn.Visible = true;
            _prevBtn.Enabled = true;
            _nextBtn.Visible = true;
            // Next starts disabled and shows the disabled image. NextButtonClickAction does
            // nothing on this pane.
            _nextBtn.Enabled = false;

            // High resolution picks the 48×48 images, while the buttons keep their scaled 24×24
            // size.
            if (_hiRes)
            {
                _nextBtn.Image = MyResources.GetImage("IMG_Next_48x48_Disab");
                _prevBtn.Image = MyResources.GetImage("IMG_Prev_48x48");
            }
            else
            {
                _nextBtn.Image = MyResources.GetImage("IMG_Next_24x24_Disab");
                _prevBtn.Image = MyResources.GetImage("IMG_Prev_24x24");
            }
        }
        #endregion

        #region Model-Specific Stuff...

        public override void setErrorMessage(string errMsg)
        {
            errorMessageLabel.Visible = true;
            errorMessageLabel.Text = errMsg;
            SizeF labelSize;
            // The Graphics object is disposed by the using block right after measuring. The size
            // comes from the pane font, not from the label's own font.
            using (Graphics g = _myPane.CreateGraphics()) labelSize = g.MeasureString(errMsg, _myPane.CtrlFont);
            errorMessageLabel.Width = (int)labelSize.Width + 2;
            errorMessageLabel.Height = (int)labelSize.Height + 2;
            // This centres the label within the padded width. With a width of 240, _xPad of 5 and
            // a label width of 100, Left is (240 − 10 − 100) / 2 = 65.
            errorMessageLabel.Left = (_myPane.Width - (2 * _xPad) - errorMessageLabel.Width) / 2;
        }
        /// <summary>
        /// The logger model does not change anything on this page.
        /// </summary>
        public override void setLoggerModel(DataLoggerModel.DataLoggerModels model)
        {
        }

        public override void NextButtonClickAction()
        {
        }

        public override void PreviousButtonClickAction()
        {
        }

        public override void UpdateSettings()
        {
            // Every field is read before any is written, so an empty or non-numeric field leaves
            // the hole unchanged: the error is shown on the pane and the FormatException keeps the
            // dialog on this page. A null _hole throws here.
            double initialDepth, increment, topElevation, azimuthAngle;
            // The || chain stops at the first field that fails, so the fields after it are not
            // parsed.
            if (!double.TryParse(_initialDepth.Text, out initialDepth) || !double.TryParse(_increment.Text, out increment)
                || !double.TryParse(_startingElev.Text, out topElevation) || !double.TryParse(_angleAzimuth.Text, out azimuthAngle))
            {
                setErrorMessage("Please enter a number in each field.");
                // The exception carries the same text the label shows.
                throw new FormatException(errorMessageLabel.Text);
            }
            // This only changes the in-memory HoleConfig. Nothing here saves it.
            _hole.InitialDepth = initialDepth;
            _hole.Increment = increment;
            _hole.TopElevation = topElevation;
            _hole.AzimuthAngle = azimuthAngle;
        }
        #endregion
    }
}
