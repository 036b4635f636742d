using System.Drawing;
using System.IO;
using System.Reflection;

namespace GK_Lib.Resources
{
    /// <summary>
    /// The library's images, embedded as GK_Lib.Resources.Images.&lt;key&gt;.png.
    /// </summary>
    public static class MyResources
    {
        public static Image GetImage(string key)
        {
            using (Stream stream = Assembly.GetExecutingAssembly().GetManifestResourceStream("GK_Lib.Resources.Images." + key + ".png"))
            {
                // A copy, so the image does not depend on the closed stream.
                using (Bitmap image = new Bitmap(stream))
                {
                    return new Bitmap(image);
                }
            }
        }
    }
}
