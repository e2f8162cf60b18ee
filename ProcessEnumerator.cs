using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;

using Mitevo.Common.Diagnostics;
using SyteZa.Win32;

namespace MiteVo.DRABETRO.DriverClient
{
    public static class ProcessEnumerator
    {
        /// <summary>
        /// Snapshot flag that asks for the process list only.
        /// </summary>
        private const uint TH32CS_SNAPPROCESS = 0x00000002;
        private const int MAX_PATH = 260;

        [DllImport("toolhelp.dll")]
        private static extern IntPtr CreateToolhelp32Snapshot(uint flags, uint processID);

        [DllImport("toolhelp.dll")]
        private static extern int CloseToolhelp32Snapshot(IntPtr snapshot);

        [DllImport("toolhelp.dll")]
        private static extern int Process32First(IntPtr snapshot, ref PROCESSENTRY processEntry);

        [DllImport("toolhelp.dll")]
        private static extern int Process32Next(IntPtr snapshot, ref PROCESSENTRY processEntry);
  
        /// <param name="list">Выходной параметр, список запущенных процессов</param>
        /// <returns>True - успешно</returns>
        public static bool Enumerate(ref List<ProcessEntry> list)
        {
            if (list == null)
                return false;

            try
            {
                IntPtr handle = CreateToolhelp32Snapshot(TH32CS_SNAPPROCESS, 0);
                if (handle == IntPtr.Zero)
                    return false;

                PROCESSENTRY processEntry = new PROCESSENTRY();
                // dwSize must hold the struct size before Process32First, or the call fails.
                processEntry.dwSize = (uint)Marshal.SizeOf(processEntry);

                // An empty or unreadable snapshot returns false and leaves the caller's list
                // unchanged.
                if (Process32First(handle, ref processEntry) == 0)
                {
                    CloseToolhelp32Snapshot(handle);
                    return false;
                }
                // The list is cleared only after the first entry has been read, so a failure
                // before that point keeps the old contents.
                list.Clear();
                do
                {
                    ProcessEntry pe = new ProcessEntry();
                    pe.FileName = processEntry.szExeFile;
                    pe.ProcessId = processEntry.th32ProcessID;
                    list.Add(pe);

                    processEntry.dwSize = (uint)Marshal.SizeOf(processEntry);
                }
                while (Process32Next(handle, ref processEntry) != 0);

                // The snapshot is not closed when an exception is thrown inside the loop; only the
                // log and the false return happen then.
                CloseToolhelp32Snapshot(handle);

                return true;
            }
            catch (Exception ex)
            {
                ApplicationLog.LogException(ex);
                return false;
            }
        }

		public static uint GetProcessIdByName(string processName)
        {
            uint pid = 0;

			try
			{
				var list = new List<ProcessEntry>();
				if (!Enumerate(ref list))
					return 0;
				// When no name matches, FirstOrDefault returns null and .ProcessId throws; the
				// catch then turns this into 0, so 0 means "not found or error".
				pid = list.Where(entry => entry.FileName.Equals(processName, StringComparison.OrdinalIgnoreCase)).FirstOrDefault().ProcessId;
			}
			catch (Exception ex)
			{
                ApplicationLog.LogException(ex);
                return 0;
            }

            return pid;
        }

        public static IntPtr GetWindowByProcessId(UInt32 processId)
        {
            IntPtr winHandle = IntPtr.Zero;

            // EnumWindows stops when the callback returns 0, so the first window owned by the
            // process wins; IntPtr.Zero means none was found.
            WinAPI.EnumWindows(delegate(IntPtr hWnd, Int32 lParam)
            {
                UInt32 windowProcessId;
                WinAPI.GetWindowThreadProcessId(hWnd, out windowProcessId);

                if (windowProcessId == processId)
                {
                    winHandle = hWnd;
                    return 0;
                }
                
                return 1;
            }
            , 0);

            return winHandle;
        }


        /// <summary>
        /// The field order and sizes must match the native PROCESSENTRY layout, because the native
        /// calls write into this struct directly.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct PROCESSENTRY
        {
            public uint dwSize;
            public uint cntUsage;
            public uint th32ProcessID;
            public uint th32DefaultHeapID;
            public uint th32ModuleID;
            public uint cntThreads;
            public uint th32ParentProcessID;
            public int pcPriClassBase;
            public uint dwFlags;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = MAX_PATH)]
            public string szExeFile;
            /// <summary>
            /// The trailing fields are part of dwSize even though they are never read.
            /// </summary>
            uint th32MemoryBase;
            uint th32AccessKey;
        }
        
        public class ProcessEntry
        {        
            public string FileName { get; set; }
            public uint ProcessId { get; set; }
        }
    }
}
