using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using MiteVo.DRABETRO.DriverClient;
using Xunit;

namespace DraroDor.Tests
{
    public class PlatformTests
    {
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
    }
}
