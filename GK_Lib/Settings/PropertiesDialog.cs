using System;
using System.Drawing;
using System.Windows.Forms;
using Microsoft.WindowsCE.Forms;
using Caltetix_Lib.Workspace.Configuration;
using GK_Lib.Dialogs;
using GK_Lib.Resources;

namespace GK_Lib.Settings
{
    /// <summary>
    /// Base of the add/edit dialogs of the configuration elements: the Cancel and Save menu items,
    /// the soft input panel, and the ID, Name, Description and Created fields of the settings pane.
    /// A dialog laid out by InitSettingsPane saves through StoreSettings; any other wires Cancel and
    /// Save itself.
    /// </summary>
    public class PropertiesDialog : DialogBase
    {
        /// <summary>Design height of the soft input panel, which covers the bottom of the client area.</summary>
        private const int KeyboardHite = 80;

        /// <summary>The node the dialog was opened for (the parent node for a hole or a probe).</summary>
        protected TreeNode _parentNode;
        protected MenuItem menuCancel = new MenuItem();
        protected MenuItem menuSaveSettings = new MenuItem();
        protected InputPanel Keyboard = new InputPanel();
        /// <summary>How far the pane moves up while the keyboard shows; -1 means it does not move.</summary>
        protected int _paneShift = -1;
        /// <summary>Design pads; the derived dialog scales them in place once.</summary>
        protected int _xPad = 5;
        protected int _yPad = 5;
        protected GroupingPanel _settingsPane;
        protected TextBox _idField = new TextBox();
        protected TextBox _nameField = new TextBox();
        protected TextBox _descriptionField = new TextBox();
        protected TextBox _dateCreatedField = new TextBox();
        protected Label errorMessageLabel = new Label();
        /// <summary>The element InitSettingsPane laid out.</summary>
        private BaseConfigObject _config;

        protected PropertiesDialog(TreeNode node)
        {
            _parentNode = node;
            menuCancel.Text = "Cancel";
            menuSaveSettings.Text = "Save";
            mainMenu1.MenuItems.Add(menuCancel);
            mainMenu1.MenuItems.Add(menuSaveSettings);
            errorMessageLabel.ForeColor = Color.Red;
            // Sized to its text: a row's control height is less than a line under Mono.
            errorMessageLabel.AutoSize = true;
            errorMessageLabel.Visible = false;
            // The handheld's screen below the title bar, above the menu.
            ClientSize = new Size(ScaleX(240), ScaleY(294));
        }

        /// <summary>The running height of the settings pane's rows.</summary>
        protected int _cumHite
        {
            get { return _settingsPane.AccumulatedHite; }
            set { _settingsPane.AccumulatedHite = value; }
        }

        protected string ConvertDate(DateTime date)
        {
            return date.ToString("g");
        }

        /// <summary>
        /// Sets _paneShift to how far the pane must move up so the focused control stays above the
        /// keyboard, or to -1 when it is visible anyway.
        /// </summary>
        protected void CalculatePaneShift(Control focused, Panel pane)
        {
            int bottom = focused.Bottom + pane.Top;
            for (Control c = focused.Parent; c != null && c != pane; c = c.Parent)
                bottom += c.Top;
            int overlap = bottom + _yPad - (ClientSize.Height - ScaleY(KeyboardHite));
            _paneShift = (overlap > 0) ? overlap : -1;
        }

        /// <summary>
        /// Lays out the settings pane of an element: ID, Name, a taller Description, the rows of
        /// AddSettingsRows, Created and the error label. Cancel closes the dialog, Save stores the
        /// element. The pads are scaled in place, so this must run only once per dialog.
        /// </summary>
        protected void InitSettingsPane(string title, BaseConfigObject config)
        {
            _config = config;
            _xPad = ScaleX(_xPad);
            _yPad = ScaleY(_yPad);
            ControlBox = false;

            _settingsPane = new GroupingPanel(title, true);
            _settingsPane.Location = new Point(0, 0);
            _settingsPane.Width = ClientSize.Width;
            _settingsPane.Margin = new int[] { _yPad, _xPad, _xPad, _xPad };
            _settingsPane.Xpad = 2 * _xPad;
            _settingsPane.Ypad = _yPad;
            _settingsPane.InterPad = ScaleY(5);
            _settingsPane.CtrlHite = ScaleY(14);
            _settingsPane.ValueWidth = ScaleX(125);
            _settingsPane.InitialPad = ScaleY(25);
            _settingsPane.CtrlFont = GK_Font.Medium;

            _idField.Text = config.Id;
            _idField.ReadOnly = true;
            _nameField.Text = config.Name;
            _descriptionField.Multiline = true;
            _descriptionField.WordWrap = true;
            _descriptionField.Text = config.Description;
            _dateCreatedField.Text = ConvertDate(config.DateCreated);
            _dateCreatedField.ReadOnly = true;

            _settingsPane.AddPropertyDisplayRow("ID: ", _idField);
            AddTextRow("Name: ", _nameField);
            AddTextRow("Description:", _descriptionField);
            // The description is made 2.5 names high after its row is added, so the running height
            // takes the difference.
            _cumHite -= _descriptionField.Height;
            _descriptionField.Height = (int)(_nameField.Height * 2.5);
            _cumHite += _descriptionField.Height;
            AddSettingsRows();
            _settingsPane.AddPropertyDisplayRow("Created: ", _dateCreatedField);
            _settingsPane.AddPropertyDisplayRow("", errorMessageLabel);
            // The frame is drawn inside the bottom margin, so the pane also adds that.
            _settingsPane.Height = _settingsPane.PrevCtrl.Bottom + _settingsPane.Margin[2] + _yPad;
            Controls.Add(_settingsPane);
            // Grows the dialog when the rows need more than the handheld's screen.
            ClientSize = new Size(ClientSize.Width, Math.Max(ClientSize.Height, _settingsPane.Bottom));

            menuCancel.Click += new EventHandler(menuCancel_Click);
            menuSaveSettings.Click += new EventHandler(menuSaveSettings_Click);
            _nameField.TextChanged += new EventHandler(NameField_TextChanged);
            // An empty name in add mode blocks Save from the start.
            NameField_TextChanged(_nameField, EventArgs.Empty);
            Cursor.Current = Cursors.Default;
        }

        /// <summary>Adds the element's own rows between Description and Created.</summary>
        protected virtual void AddSettingsRows()
        {
        }

        /// <summary>
        /// Stores the element once Name and Description are written to it; throws
        /// CaltetixConfigurationException.
        /// </summary>
        protected virtual void StoreSettings()
        {
            _config.save();
        }

        /// <summary>
        /// Closes with OK once the element is stored; a configuration error is shown and leaves the
        /// dialog open.
        /// </summary>
        private void menuSaveSettings_Click(object sender, EventArgs e)
        {
            _config.Name = _nameField.Text;
            _config.Description = _descriptionField.Text;
            try
            {
                StoreSettings();
            }
            catch (CaltetixConfigurationException ex)
            {
                MessageBox.Show("Configuration Error: " + ex.Message, "Configuration error");
                return;
            }
            menuSave_Click(sender, e);
        }

        /// <summary>Adds a row whose text field shows the keyboard while it has focus.</summary>
        protected void AddTextRow(string caption, TextBox field)
        {
            _settingsPane.AddPropertyDisplayRow(caption, field);
            field.GotFocus += new EventHandler(GotFocusEvent);
            field.LostFocus += new EventHandler(LostFocusEvent);
        }

        protected void GotFocusEvent(object sender, EventArgs e)
        {
            Keyboard.Enabled = true;
        }

        protected void LostFocusEvent(object sender, EventArgs e)
        {
            Keyboard.Enabled = false;
        }

        /// <summary>An empty name shows the error label and disables Save.</summary>
        protected void NameField_TextChanged(object sender, EventArgs e)
        {
            bool noName = ((Control)sender).Text.Trim().Length == 0;
            errorMessageLabel.Text = noName ? DialogPane.NameRequired : "";
            errorMessageLabel.Visible = noName;
            menuSaveSettings.Enabled = !noName;
        }
    }
}
