using System;

namespace GK_Lib.utils
{
    /// <summary>
    /// The platform the program runs on, so views can keep or drop their device menus.
    /// </summary>
    public class OSinfo
    {
        public enum OStype
        {
            /// <summary>Pocket PC.</summary>
            PDOStype,
            /// <summary>Windows CE of another version.</summary>
            WCEType,
            CE4,
            CE5,
            /// <summary>A desktop system (.NET Framework or Mono).</summary>
            Desktop
        }

        public OSinfo()
        {
            OperatingSystem os = Environment.OSVersion;
            if (os.Platform != PlatformID.WinCE)
            {
                MyOStype = OStype.Desktop;
            }
            else if (os.Version.Major == 4)
            {
                MyOStype = OStype.CE4;
            }
            else if (os.Version.Major == 5)
            {
                MyOStype = OStype.CE5;
            }
            else
            {
                MyOStype = OStype.WCEType;
            }
        }

        public OStype MyOStype { get; private set; }
    }
}
