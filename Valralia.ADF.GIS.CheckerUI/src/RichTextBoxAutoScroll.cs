/*
 * Scrolls a RichTextBox to its last line by sending it WM_VSCROLL with SB_BOTTOM through the
 * user32 SendMessage call.
 */
using System.Windows.Forms;
using System.Runtime.InteropServices;

namespace Valralia.ADF.GIS.CheckerUI

{
    class RichTextBoxAutoScroll
    {
        private const int WM_VSCROLL = 0x115;
        private const int SB_BOTTOM = 7;
        [DllImport("user32.dll", EntryPoint = "SendMessageA")]
        public static extern int SendMessage(int hWnd, int WM_Msg, int SB_Loc, int LPar);
        public static void AutoScroll(RichTextBox richTextBox)
        {
            // Reading Handle creates the control's window if it does not exist yet.
            SendMessage(richTextBox.Handle.ToInt32(), WM_VSCROLL, SB_BOTTOM, 0);
        }
    }
}
