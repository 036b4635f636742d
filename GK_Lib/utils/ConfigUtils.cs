/*
 * A static helper that passes a millisecond delay straight to Thread.Sleep, blocking the caller
 * until it elapses.
 */
using System.Threading;

namespace GK_Lib.utils
{
    public static class ConfigUtils
    {
        /// <summary>Pauses the calling thread.</summary>
        public static void Sleep(int milliseconds)
        {
            Thread.Sleep(milliseconds);
        }
    }
}
