using System;
using System.IO;
using Telnedex.Insight.Interop;
using Xunit;

// The engines are one per process, so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Telnedex.Tests
{
    /// <summary>
    /// A scratch folder per test run, and printer stand-ins answering at loopback addresses.
    /// </summary>
    internal static class TestEnvironment
    {
        internal static readonly string Root = Path.Combine(Path.GetTempPath(), "telnedex-tests-" + Guid.NewGuid().ToString("N"));

        static TestEnvironment()
        {
            Directory.CreateDirectory(Root);
            Environment.SetEnvironmentVariable("TELNEDEX_PRINTERS", Path.Combine(Root, "printers"));
        }

        internal static string NewFolder(string name)
        {
            string folder = Path.Combine(Root, name + "-" + Guid.NewGuid().ToString("N").Substring(0, 8));
            Directory.CreateDirectory(folder);
            return folder;
        }

        internal static PrinterStandIn Printer(string address, string type = "hana", string serial = "S100", string name = "printer1")
        {
            return PrinterStandIn.Install(address, type, serial, name);
        }
    }
}
