using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;
using Microsoft.WindowsCE.Forms;
using MiteVo.DRABETRO.DriverClient;
using SyteZa.Win32;
using Xunit;

namespace DraroDor.Tests
{
    public class PlatformTests
    {
        // App.AppMutexName
        private const string AppMutexName = "DraroDor_{BAA5339E-A97A-493d-9BAC-DC76CED9F95B}";
        private const int ErrorAlreadyExists = 183;

        [DllImport("coredll.dll")]
        private static extern int CloseHandle(IntPtr handle);

        [Fact]
        public void CreateMutexReportsAlreadyExistsWhileAnotherHandleHoldsTheName()
        {
            IntPtr first = WinAPI.CreateMutex(IntPtr.Zero, true, AppMutexName);
            Assert.NotEqual(IntPtr.Zero, first);
            IntPtr second = WinAPI.CreateMutex(IntPtr.Zero, true, AppMutexName);
            int error = Marshal.GetLastWin32Error();
            Assert.True(WinAPI.ReleaseMutex(first));
            Assert.False(WinAPI.ReleaseMutex(second));   // the second handle never owned it
            CloseHandle(second);
            CloseHandle(first);
            Assert.Equal(ErrorAlreadyExists, error);
        }

        [Fact]
        public void GetProcessIdByNameFindsTheRunnerByItsProgramFileName()
        {
            // The runner is a mono process; it is listed under its program's file name (xunit.console.exe).
            string name = Path.GetFileName(Environment.GetCommandLineArgs()[0]);
            var list = new List<ProcessEnumerator.ProcessEntry>();
            Assert.True(ProcessEnumerator.Enumerate(ref list));
            Assert.Contains(list, e => e.ProcessId == (uint)Process.GetCurrentProcess().Id && e.FileName == name);

            // The first process running that program: this one, unless another runner started earlier.
            uint pid = ProcessEnumerator.GetProcessIdByName(name.ToUpperInvariant());
            Assert.Contains(list, e => e.ProcessId == pid && e.FileName == name);
            Assert.Equal(0u, ProcessEnumerator.GetProcessIdByName("no-such-program.exe"));
        }

        [Fact]
        public void InputPanelRaisesEnabledChangedWhenEnabledChanges()
        {
            var panel = new InputPanel();
            int raised = 0;
            panel.EnabledChanged += (s, e) => raised++;
            panel.Enabled = true;
            panel.Enabled = true;
            panel.Enabled = false;
            Assert.Equal(2, raised);
        }
    }
}
