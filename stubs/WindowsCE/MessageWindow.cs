// Stand-in for Microsoft.WindowsCE.Forms.Message and MessageWindow (.NET Compact Framework).
// CE windows of other programs (the navigator) do not exist here, so a sent message reaches no window.
using System;

namespace Microsoft.WindowsCE.Forms
{
    public struct Message
    {
        public IntPtr HWnd;
        public int Msg;
        public IntPtr WParam;
        public IntPtr LParam;
        public IntPtr Result;
    }

    public class MessageWindow
    {
        /// <summary>Sends msg to msg.HWnd; with no such window the result is zero.</summary>
        public static void SendMessage(ref Message msg)
        {
            msg.Result = IntPtr.Zero;
        }
    }
}
