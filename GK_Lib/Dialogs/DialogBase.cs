using System;
using System.Drawing;
using System.Windows.Forms;
using GK_Lib.utils;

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

        public DialogBase()
        {
            _hiRes = GraphicUtils.HiRes;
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
            return GraphicUtils.ScaleX(designPixels);
        }

        public int ScaleY(int designPixels)
        {
            return GraphicUtils.ScaleY(designPixels);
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
