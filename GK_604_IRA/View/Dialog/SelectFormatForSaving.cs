/*
 * Collects a folder, a file name and a format for saving, and turns them into one full path in
 * FileToSave. The constructors differ only in which format names fill the combo box and whether it
 * can be changed. The private constructor lays out a header and three captioned rows top to
 * bottom, with _top as the running vertical position. On Save, the chosen format's name is matched
 * in _formatNames to pick the extension from the parallel _extensions array.
 */
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

using MobilePractices.OpenFileDialogEx;

namespace GK_604_IRA.View.Dialog
{
    /// <summary>
    /// Asks for the folder, the name and the format of a file to save.
    /// </summary>
    public class SelectFormatForSaving : GK_Lib.Dialogs.DialogBase
    {
        /// <summary>
        /// The known formats; the extension of each is at the same index.
        /// </summary>
        private static readonly string[] _formatNames = { "CSV File", "Text File", "BMP File" };
        /// <summary>
        /// Must keep the same length and order as _formatNames, since menuSave_Click indexes this
        /// array with a position found there.
        /// </summary>
        private static readonly string[] _extensions = { ".csv", ".txt", ".bmp" };

        private TextBox _folderField;
        private TextBox _nameField;
        private ComboBox _formatCB;
        /// <summary>
        /// Y coordinate where the next row starts; set below the header, then advanced by AddRow.
        /// </summary>
        private int _top;

        /// <summary>
        /// Offers comma separated (.csv) and tab separated text (.txt).
        /// </summary>
        public SelectFormatForSaving(string initialFolder)
            : this(initialFolder, new string[] { "CSV File", "Text File" }, true)
        {
        }

        /// <summary>
        /// Offers only the named format (e.g. "BMP File"); the format box is locked unless changeable.
        /// </summary>
        public SelectFormatForSaving(string initialFolder, string formatName, bool changeable)
            : this(initialFolder, new string[] { formatName }, changeable)
        {
        }

        private SelectFormatForSaving(string initialFolder, string[] formats, bool changeable)
        {
            // Runs first so ClientSize already has its final value when the widths below are
            // derived from it.
            InitializeComponent();

            Panel header = new Panel();
            header.Width = this.ClientSize.Width;
            header.BackColor = Color.AliceBlue;
            Label title = new Label();
            title.SetBounds(0, 0, header.Width, ScaleY(18));
            title.Text = "...Save As";
            title.Font = new Font(title.Font, FontStyle.Bold);
            Label line = new Label();
            line.SetBounds(0, title.Bottom + ScaleY(10), header.Width, ScaleY(28));
            line.Text = "Choose the folder, the name and the format of the file to save.";
            header.Controls.Add(title);
            header.Controls.Add(line);
            header.Height = line.Bottom + ScaleY(10);
            this.Controls.Add(header);
            // With unscaled values the title ends at 18, the line spans 28 to 56, the header is 66
            // high and the first row starts at 76.
            _top = header.Bottom + ScaleY(10);

            _folderField = new TextBox();
            _folderField.Text = initialFolder;
            Button browseButton = new Button();
            browseButton.Text = "...";
            browseButton.Click += new EventHandler(browseButton_Click);
            // Narrower than the other rows to leave room for the browse button: unscaled, on a
            // 240-wide client the field runs from 10 to 175 and the button from 185 to 210.
            AddRow("Folder:", _folderField, this.ClientSize.Width - ScaleX(75));
            browseButton.SetBounds(_folderField.Right + ScaleX(10), _folderField.Top, ScaleX(25), browseButton.Height);
            this.Controls.Add(browseButton);

            _nameField = new TextBox();
            AddRow("File name:", _nameField, this.ClientSize.Width - ScaleX(40));

            _formatCB = new ComboBox();
            _formatCB.DropDownStyle = ComboBoxStyle.DropDownList;
            _formatCB.Items.AddRange(formats);
            // Selecting the first entry keeps _formatCB.Text a known format name for the extension
            // lookup on Save.
            _formatCB.SelectedIndex = 0;
            _formatCB.Enabled = changeable;
            AddRow("Format:", _formatCB, this.ClientSize.Width - ScaleX(40));
        }

        /// <summary>
        /// Full path of the file to save, with the format's extension.
        /// </summary>
        public string FileToSave { get; private set; }

        /// <summary>
        /// Places a caption with its control below it at the running height.
        /// </summary>
        private void AddRow(string caption, Control value, int width)
        {
            Label label = new Label();
            label.Text = caption;
            label.SetBounds(ScaleX(10), _top, this.ClientSize.Width - ScaleX(20), ScaleY(14));
            value.SetBounds(ScaleX(10), label.Bottom + ScaleY(2), width, value.Height);
            this.Controls.Add(label);
            this.Controls.Add(value);
            // The next row starts 10 below the control, so each row takes 14 for the caption, 2 of
            // gap, the control's height and 10 of spacing.
            _top = value.Bottom + ScaleY(10);
        }

        private void browseButton_Click(object sender, EventArgs e)
        {
            OpenFileDialogEx ofd = new OpenFileDialogEx();
            ofd.SelectionMode = OpenFileDialogEx.SelectionModes.Folder;
            ofd.Text = "Select Folder";
            ofd.InitialDirectory = _folderField.Text;
            // The folder text changes only on OK; a cancelled browse keeps what was there.
            if (ofd.ShowDialog() == DialogResult.OK)
            {
                _folderField.Text = ofd.CurrentPath;
            }
            ofd.Dispose();
        }

        protected override void menuSave_Click(object sender, EventArgs e)
        {
            string name = _nameField.Text.Trim();
            if (0 == name.Length)
            {
                // A blank name leaves FileToSave unchanged and does not call the base handler.
                return;
            }
            string ext = _extensions[Array.IndexOf(_formatNames, _formatCB.Text)];
            // The comparison ignores case, so "Data.CSV" stays as typed while "data" becomes
            // "data.csv".
            if (!name.EndsWith(ext, StringComparison.OrdinalIgnoreCase))
            {
                name += ext;
            }
            // Set before the base handler runs.
            FileToSave = Path.Combine(_folderField.Text, name);
            base.menuSave_Click(sender, e);
        }

        private void InitializeComponent()
        {
            MenuItem menuCancel = new MenuItem();
            MenuItem menuSave = new MenuItem();
            this.SuspendLayout();
            this.mainMenu1.MenuItems.Add(menuCancel);
            this.mainMenu1.MenuItems.Add(menuSave);
            menuCancel.Text = "Cancel";
            menuCancel.Click += new EventHandler(menuCancel_Click);
            menuSave.Text = "Save";
            menuSave.Click += new EventHandler(menuSave_Click);
            this.AutoScaleDimensions = new SizeF(96F, 96F);
            this.AutoScaleMode = AutoScaleMode.Dpi;
            this.ClientSize = new Size(240, 268);
            this.ControlBox = false;
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.Name = "SelectFormatForSaving";
            this.Text = "Save As...";
            this.ResumeLayout(false);
        }
    }
}
