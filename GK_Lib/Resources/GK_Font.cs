using System.Drawing;

namespace GK_Lib.Resources
{
    /// <summary>
    /// The library's standard fonts.
    /// </summary>
    public static class GK_Font
    {
        public static Font Medium
        {
            get { return new Font("Tahoma", 9F, FontStyle.Regular); }
        }
    }
}
