using System;
using System.Drawing;
using System.Windows.Forms;

namespace GK_Lib.utils
{
    public static class GraphicUtils
    {
        /// <summary>
        /// The display's resolution, read once, when a control first needs it: Mono opens the display
        /// with the first control, so it cannot be read before.
        /// </summary>
        private static SizeF _dpi;

        /// <summary>Shows the image in the picture box; the caller disposes the image.</summary>
        public static void SetImage(ref PictureBox box, Bitmap image)
        {
            box.Image = image;
        }

        /// <summary>True on high-resolution (192 DPI) screens; selects the larger images.</summary>
        internal static bool HiRes
        {
            get { return Dpi.Width >= 192; }
        }

        /// <summary>Scales 96-DPI design pixels to the display horizontally.</summary>
        internal static int ScaleX(int designPixels)
        {
            return (int)(designPixels * Dpi.Width / 96F);
        }

        /// <summary>Scales 96-DPI design pixels to the display vertically.</summary>
        internal static int ScaleY(int designPixels)
        {
            return (int)(designPixels * Dpi.Height / 96F);
        }

        private static SizeF Dpi
        {
            get
            {
                if (_dpi.IsEmpty)
                {
                    using (Graphics g = Graphics.FromHwnd(IntPtr.Zero))
                    {
                        _dpi = new SizeF(g.DpiX, g.DpiY);
                    }
                }
                return _dpi;
            }
        }
    }
}
