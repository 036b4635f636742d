using System;
using System.Drawing;
using System.Windows.Forms;

namespace GK_Lib.Dialogs
{
    /// <summary>
    /// Base of every dialog: the main menu, and scaling of 96-DPI design pixels to the display.
    /// </summary>
    public class DialogBase : Form
    {
        protected MainMenu mainMenu1;
        /// <summary>True on high-resolution (192 DPI) screens; selects the larger images.</summary>
        protected bool _hiRes;
        private readonly float _dpiX;
        private readonly float _dpiY;

        public DialogBase()
        {
            // Read before any layout, so ScaleX/ScaleY work ahead of InitializeComponent.
            using (Graphics g = Graphics.FromHwnd(IntPtr.Zero))
            {
                _dpiX = g.DpiX;
                _dpiY = g.DpiY;
            }
            _hiRes = _dpiX >= 192;
            mainMenu1 = new MainMenu();
            Menu = mainMenu1;
            StartPosition = FormStartPosition.CenterScreen;
        }

        /// <summary>
        /// On the handheld a dialog filled the screen and its Width was its client area; the
        /// desktop window keeps that meaning, without its borders and title bar.
        /// </summary>
        public new int Width
        {
            get { return ClientSize.Width; }
            set { ClientSize = new Size(value, ClientSize.Height); }
        }

        /// <summary>The client height, as Width.</summary>
        public new int Height
        {
            get { return ClientSize.Height; }
            set { ClientSize = new Size(ClientSize.Width, value); }
        }

        public int ScaleX(int designPixels)
        {
            return (int)(designPixels * _dpiX / 96F);
        }

        public int ScaleY(int designPixels)
        {
            return (int)(designPixels * _dpiY / 96F);
        }

        protected virtual void menuCancel_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.Cancel;
            Close();
        }

        protected virtual void menuSave_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.OK;
            Close();
        }
    }
}
