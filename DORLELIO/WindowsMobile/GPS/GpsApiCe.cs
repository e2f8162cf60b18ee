/*
 * Win32 serial-port calls and structures for Windows CE, used by port discovery in this order:
 * CreateFile, GetCommState, SetCommState, SetCommTimeouts, ReadFile, CloseHandle. The int results
 * follow the Win32 BOOL convention, where zero means the call failed.
 */
using System;
using System.Runtime.InteropServices;

namespace DORLELIO.WindowsMobile.GPS
{
    /// <summary>
    /// The serial port calls of coredll.dll. Failures leave their code for Marshal.GetLastWin32Error.
    /// </summary>
    internal static class GpsApiCe
    {
        [DllImport("coredll.dll", EntryPoint = "CreateFileW", CharSet = CharSet.Unicode, SetLastError = true)]
        internal static extern IntPtr CreateFile(string fileName, uint desiredAccess, uint shareMode, IntPtr securityAttributes, uint creationDisposition, uint flagsAndAttributes, IntPtr templateFile);

        [DllImport("coredll.dll", SetLastError = true)]
        internal static extern int ReadFile(IntPtr file, byte[] buffer, int numberOfBytesToRead, ref int numberOfBytesRead, IntPtr overlapped);

        [DllImport("coredll.dll", SetLastError = true)]
        internal static extern int CloseHandle(IntPtr handle);

        [DllImport("coredll.dll", SetLastError = true)]
        internal static extern int GetCommState(IntPtr file, ref DCB dcb);

        [DllImport("coredll.dll", SetLastError = true)]
        internal static extern int SetCommState(IntPtr file, ref DCB dcb);

        [DllImport("coredll.dll", SetLastError = true)]
        internal static extern int SetCommTimeouts(IntPtr file, ref CommTimeouts timeouts);
    }

    /// <summary>
    /// The DCB structure; Flags holds the bits that ctrlBit names.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    internal struct DCB
    {
        /// <summary>
        /// Must hold the structure's size before GetCommState is called.
        /// </summary>
        internal int DCBlength;
        internal int BaudRate;
        internal uint Flags;
        internal ushort wReserved;
        internal ushort XonLim;
        internal ushort XoffLim;
        internal byte ByteSize;
        /// <summary>
        /// In Win32, Parity 0 means no parity and StopBits 0 means one stop bit.
        /// </summary>
        internal byte Parity;
        internal byte StopBits;
        internal sbyte XonChar;
        internal sbyte XoffChar;
        internal sbyte ErrorChar;
        internal sbyte EofChar;
        internal sbyte EvtChar;
        internal ushort wReserved1;
    }

    [StructLayout(LayoutKind.Sequential)]
    internal struct CommTimeouts
    {
        /// <summary>
        /// All values are in milliseconds. With only ReadTotalTimeoutConstant set, a read returns
        /// after that time with whatever bytes have arrived.
        /// </summary>
        internal uint ReadIntervalTimeout;
        internal uint ReadTotalTimeoutMultiplier;
        internal uint ReadTotalTimeoutConstant;
        internal uint WriteTotalTimeoutMultiplier;
        internal uint WriteTotalTimeoutConstant;
    }
}
