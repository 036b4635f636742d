/*
 * Builds a fixed-size message box at run time: an optional system icon at the left, the
 * word-wrapped message beside it, and a right-aligned row of buttons beneath. Each button takes
 * its DialogResult from Results by position, so pressing one closes the modal form with that
 * result. defaultButton picks the button that Enter presses and that starts with focus.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace GK_Lib.Dialogs
{
    /// <summary>
    /// A message box with the caller's button labels. Button i returns OK, Yes, No or Cancel for
    /// i = 0, 1, 2, 3.
    /// </summary>
    public class ShowOptionsDialog : Form
    {
        /// <summary>
        /// Indexed by button position, so buttonLabels can hold at most four entries; a fifth would
        /// have no result here and throw.
        /// </summary>
        private static readonly DialogResult[] Results = { DialogResult.OK, DialogResult.Yes, DialogResult.No, DialogResult.Cancel };

        /// <param name="icon">A MessageBoxIcon value; 0 shows no icon.</param>
        public ShowOptionsDialog(string message, string caption, string[] buttonLabels, int defaultButton, int icon)
        {
            const int pad = 12;
            Text = caption;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterScreen;

            int x = pad;
            int contentHite = 0;
            Icon image = GetIcon((MessageBoxIcon)icon);
            if (image != null)
            {
                PictureBox picture = new PictureBox();
                picture.Image = image.ToBitmap();
                picture.SetBounds(pad, pad, image.Width, image.Height);
                Controls.Add(picture);
                x += image.Width + pad;
                contentHite = image.Height;
            }

            Label label = new Label();
            label.Text = message;
            // Width is capped at 400 and height 0 leaves it free, so long text wraps onto more
            // lines and the label grows downward.
            label.Size = TextRenderer.MeasureText(message, Font, new Size(400, 0), TextFormatFlags.WordBreak);
            label.Location = new Point(x, pad);
            Controls.Add(label);
            contentHite = Math.Max(contentHite, label.Height);

            // Buttons sized to their labels, in one row under the message, aligned right.
            Button[] buttons = new Button[buttonLabels.Length];
            int rowWidth = 0;
            for (int i = 0; i < buttons.Length; i++)
            {
                buttons[i] = new Button();
                buttons[i].Text = buttonLabels[i];
                buttons[i].DialogResult = Results[i];
                // At least 75 pixels wide; longer labels get their measured width plus 16 for the
                // edges, so a label measuring 90 gives 106.
                buttons[i].Size = new Size(Math.Max(75, TextRenderer.MeasureText(buttonLabels[i], Font).Width + 16), Font.Height + 10);
                rowWidth += buttons[i].Width + (i > 0 ? pad / 2 : 0);
                Controls.Add(buttons[i]);
            }
            // Fits the wider of the message's right edge and the button row with its left pad,
            // plus a right pad; bx then starts the row so that it ends one pad from the right
            // edge.
            int width = Math.Max(label.Right, rowWidth + pad) + pad;
            int y = pad * 2 + contentHite;
            int bx = width - pad - rowWidth;
            foreach (Button b in buttons)
            {
                b.Location = new Point(bx, y);
                bx += b.Width + pad / 2;
            }
            ClientSize = new Size(width, y + Font.Height + 10 + pad);
            AcceptButton = buttons[defaultButton];
            ActiveControl = buttons[defaultButton];
        }

        private static Icon GetIcon(MessageBoxIcon icon)
        {
            switch (icon)
            {
                case MessageBoxIcon.Error:
                    return SystemIcons.Error;
                case MessageBoxIcon.Question:
                    return SystemIcons.Question;
                case MessageBoxIcon.Warning:
                    return SystemIcons.Warning;
                case MessageBoxIcon.Information:
                    return SystemIcons.Information;
                default:
                    return null;
            }
        }
    }
}
