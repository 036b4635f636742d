/*
 * Shows which port did not answer and a text field filled with that port, and the caller reads
 * ComPort after a Yes result. Cancel runs the base dialog's handler, which sets Cancel and closes.
 * Retry only sets Yes, which closes the form when it is shown modally.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace GK_Lib.Dialogs
{
    /// <summary>
    /// Asks for another serial port while the remote module does not answer. Retry returns Yes with
    /// the port in ComPort; Cancel gives up.
    /// </summary>
    public class ReConnectDialog : DialogBase
    {
        private Label _message = new Label();
        private TextBox _portField = new TextBox();
        private MenuItem _menuCancel = new MenuItem();
        private MenuItem _menuRetry = new MenuItem();

        public ReConnectDialog(string currentComPort)
        {
            Text = "Remote Module";
            ClientSize = new Size(ScaleX(240), ScaleY(120));
            _message.Text = "The remote module does not answer on port " + currentComPort
                + ".\nCheck the connection, or enter another port, then press Retry.";
            _message.SetBounds(ScaleX(5), ScaleY(5), ScaleX(230), ScaleY(60));
            _portField.Text = currentComPort;
            _portField.SetBounds(ScaleX(5), ScaleY(70), ScaleX(230), ScaleY(20));
            Controls.Add(_message);
            Controls.Add(_portField);

            _menuCancel.Text = "Cancel";
            _menuRetry.Text = "Retry";
            _menuCancel.Click += new EventHandler(menuCancel_Click);
            _menuRetry.Click += new EventHandler(_menuRetry_Click);
            mainMenu1.MenuItems.Add(_menuCancel);
            mainMenu1.MenuItems.Add(_menuRetry);
        }

        public string ComPort
        {
            // Trimmed, so spaces typed around the port name are dropped: " COM5 " gives "COM5";
            // the rest of the text is returned as entered.
            get { return _portField.Text.Trim(); }
        }

        private void _menuRetry_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.Yes;
        }
    }
}
