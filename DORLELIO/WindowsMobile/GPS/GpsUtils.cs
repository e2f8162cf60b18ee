using System;
using System.Runtime.InteropServices;

namespace DORLELIO.WindowsMobile.GPS
{
    /// <summary>
    /// The event calls of coredll.dll. WaitForSingleObject returns 0 when the object is signalled,
    /// 258 (WAIT_TIMEOUT) when the time runs out and -1 when the wait fails.
    /// </summary>
    internal static class GpsUtils
    {
        internal const int WAIT_TIMEOUT = 258;
        internal const uint EVENT_SET = 3;

        [DllImport("coredll.dll", EntryPoint = "CreateEventW", CharSet = CharSet.Unicode, SetLastError = true)]
        internal static extern IntPtr CreateEvent(IntPtr eventAttributes, bool manualReset, bool initialState, string name);

        /// <summary>
        /// SetEvent of the desktop: coredll exports EventModify, and EVENT_SET signals the event.
        /// </summary>
        [DllImport("coredll.dll", SetLastError = true)]
        internal static extern int EventModify(IntPtr handle, uint function);

        [DllImport("coredll.dll", SetLastError = true)]
        internal static extern int WaitForSingleObject(IntPtr handle, int milliseconds);
    }
}
