using System;
using System.Windows.Forms;

namespace Caltetix_Lib.Hardware
{
    /// <summary>
    /// Reports every key pressed in the program's windows (key-down only). On Windows CE this was a
    /// low-level keyboard hook; on the desktop it is a message filter of the program's message loop.
    /// </summary>
    public class HookKeys : IMessageFilter
    {
        private const int WM_KEYDOWN = 0x100;

        public delegate void HookEventHandler(HookEventArgs e, KeyBoardInfo keyBoardInfo);

        public event HookEventHandler HookEvent;

        public void Start()
        {
            Application.AddMessageFilter(this);
        }

        public void Stop()
        {
            Application.RemoveMessageFilter(this);
        }

        /// <summary>Raises HookEvent for a key-down message and lets the message go on.</summary>
        public bool PreFilterMessage(ref Message m)
        {
            if (m.Msg == WM_KEYDOWN && HookEvent != null)
            {
                KeyBoardInfo info = new KeyBoardInfo();
                info.vkCode = (int)m.WParam;
                // Bits 16-23 of lParam hold the scan code.
                info.scanCode = (int)(((long)m.LParam >> 16) & 0xFF);
                HookEvent(new HookEventArgs(), info);
            }
            return false;
        }
    }

    /// <summary>The hook's event data (the key is in KeyBoardInfo).</summary>
    public class HookEventArgs : EventArgs
    {
    }

    /// <summary>The key pressed: virtual-key code and scan code.</summary>
    public class KeyBoardInfo
    {
        public int vkCode;
        public int scanCode;
    }
}
