using System;
using System.Drawing;
using System.Windows.Forms;

namespace GK_Lib.utils
{
    public static class GraphicUtils
    {
        /// <summary>The display's resolution, read once, before the first layout needs it.</summary>
        private static readonly SizeF _dpi = ReadDpi();

        /// <summary>Shows the image in the picture box; the caller disposes the image.</summary>
        public static void SetImage(ref PictureBox box, Bitmap image)
        {
            box.Image = image;
        }

        /// <summary>True on high-resolution (192 DPI) screens; selects the larger images.</summary>
        internal static bool HiRes
        {
            get { return _dpi.Width >= 192; }
        }

        /// <summary>Scales 96-DPI design pixels to the display horizontally.</summary>
        internal static int ScaleX(int designPixels)
        {
            return (int)(designPixels * _dpi.Width / 96F);
        }

        /// <summary>Scales 96-DPI design pixels to the display vertically.</summary>
        internal static int ScaleY(int designPixels)
        {
            return (int)(designPixels * _dpi.Height / 96F);
        }

        private static SizeF ReadDpi()
        {
            using (Graphics g = Graphics.FromHwnd(IntPtr.Zero))
            {
                return new SizeF(g.DpiX, g.DpiY);
            }
        }
    }
}
