using System.Drawing;
using System.Resources;

namespace GK_604D_LiveRdgs2.Properties
{
    /// <summary>
    /// The program's images, read from the embedded Resources.resx (written by hand in place of
    /// the class that ResGen generates).
    /// </summary>
    internal static class Resources
    {
        private static readonly ResourceManager _manager = new ResourceManager("GK_604D_LiveRdgs2.Properties.Resources", typeof(Resources).Assembly);

        internal static Bitmap IMG_BigRecord { get { return GetBitmap("IMG_BigRecord"); } }
        internal static Bitmap IMG_Circling { get { return GetBitmap("IMG_Circling"); } }
        internal static Bitmap IMG_NewStable { get { return GetBitmap("IMG_NewStable"); } }
        internal static Bitmap IMG_NotStable { get { return GetBitmap("IMG_NotStable"); } }
        internal static Bitmap IMG_Record { get { return GetBitmap("IMG_Record"); } }
        internal static Bitmap IMG_Stable { get { return GetBitmap("IMG_Stable"); } }

        private static Bitmap GetBitmap(string name)
        {
            return (Bitmap)_manager.GetObject(name);
        }
    }
}
