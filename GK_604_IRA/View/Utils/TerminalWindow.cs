/*
 * Opens a serial link to the remote module and gives the user a simple command line over it. Each
 * Enter in the bottom box sends its text with a carriage return, waits for one reply line and
 * appends the command and reply to the read-only log above. The link is closed when the form is
 * disposed.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using GK_Lib.Dialogs;
using GK_Lib.Serial;

namespace GK_604_IRA.View.Utils
{
    /// <summary>
    /// A terminal on the remote module's serial port: each line typed is sent as a command and the
    /// module's reply is shown below it. The port is opened by the constructor; Connected tells
    /// whether that worked.
    /// </summary>
    public class TerminalWindow : DialogBase
    {
        private const int ReplyTimeout = 1000;
        private SerialPortConnection _link;
        private TextBox _output = new TextBox();
        private TextBox _input = new TextBox();
        private MenuItem _menuClose = new MenuItem();

        public TerminalWindow(string comPort)
        {
            Text = "Terminal: " + comPort;
            ClientSize = new Size(ScaleX(240), ScaleY(268));
            _output.Multiline = true;
            _output.ReadOnly = true;
            _output.ScrollBars = ScrollBars.Vertical;
            _output.Dock = DockStyle.Fill;
            _input.Dock = DockStyle.Bottom;
            _input.KeyDown += new KeyEventHandler(_input_KeyDown);
            Controls.Add(_output);
            Controls.Add(_input);
            ActiveControl = _input;
            _menuClose.Text = "Close";
            _menuClose.Click += new EventHandler(menuCancel_Click);
            mainMenu1.MenuItems.Add(_menuClose);

            try
            {
                _link = new SerialPortConnection(comPort);
            }
            catch (Exception ex)
            {
                Program.Log.Debug("Terminal window cannot open " + comPort + ": " + ex.Message);
                // A failed open leaves _link null; the window is still built, and callers check
                // Connected.
                MessageBox.Show("Cannot open port " + comPort + "\n" + ex.Message, "Terminal Window");
            }
        }

        public bool Connected
        {
            get { return null != _link && _link.IsOpen; }
        }

        private void _input_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode != Keys.Enter) return;
            // Suppressing the key keeps the Enter from reaching the text box.
            e.SuppressKeyPress = true;
            string reply = _link.Query(_input.Text + "\r", ReplyTimeout);
            // A null reply from Query is shown as "(no answer)".
            _output.AppendText("> " + _input.Text + Environment.NewLine + (reply ?? "(no answer)") + Environment.NewLine);
            _input.Text = "";
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && null != _link)
            {
                // Setting _link to null after closing makes a second Dispose skip the close and
                // makes Connected report false.
                _link.Close();
                _link = null;
            }
            base.Dispose(disposing);
        }
    }
}
