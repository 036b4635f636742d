using System.Drawing;
using System.Windows.Forms;

namespace GK_Lib.utils
{
    public static class GraphicUtils
    {
        /// <summary>Shows the image in the picture box; the caller disposes the image.</summary>
        public static void SetImage(ref PictureBox box, Bitmap image)
        {
            box.Image = image;
        }
    }
}
