/*
 * Shows or hides the soft input panel and its menu-bar button for a control's window through two
 * native Windows CE calls. ShowSIP always changes the button first and the panel second, from the
 * same flag.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace GK_604D_LiveRdgs2
{
    public static class SoftInputPanel
    {
        [DllImport("aygshell.dll", EntryPoint = "SHFullScreen")]
        static extern uint SHFullScreen(IntPtr hwndRequester, uint dwState);

        [DllImport("coredll.dll", EntryPoint = "SipShowIM")]
        static extern void SipShowIM(uint dwFlag);

        const uint SIPF_ON = 0x0000000001;
        const uint SIPF_OFF = 0x0000000000;
        const uint SHFS_SHOWSIPBUTTON = 0x0004;
        const uint SHFS_HIDESIPBUTTON = 0x0008;

        /// <summary>
        /// Reading control.Handle makes Windows Forms create the window handle if it does not exist
        /// yet.
        /// </summary>
        public static void ShowSIP(bool isShow, Control control)
        {
            // Show or hide the SIP button.
            SHFullScreen(control.Handle, isShow == true ? SHFS_SHOWSIPBUTTON : SHFS_HIDESIPBUTTON);
            // Show or hide the SIP panel.
            SipShowIM(isShow == true ? SIPF_ON : SIPF_OFF);
        }
    }
}
