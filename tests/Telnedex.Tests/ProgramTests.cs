using System;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using ButtonPanel;
using commonnet;
using PrinterPackingApp;
using Telnedex.Insight.Interop;
using Xunit;

namespace Telnedex.Tests
{
    public class ProgramTests
    {
        [Fact]
        public void MainWindowTakesThePrinterFromTheSettingsAddsAJobAndKeepsTheSettings()
        {
            TestEnvironment.Printer("127.0.0.80", "kona", "S80", "app");
            string folder = TestEnvironment.NewFolder("program");
            string settingsFile = Path.Combine(folder, "printer.settings");
            File.WriteAllLines(settingsFile, new[] { "name = app", "type = kona", "address = 127.0.0.80", "materials = ABS", "units = English" });
            DuluthUtil.StrataDatadir = folder;
            string job = Path.Combine(folder, "job.cmb.gz");
            new CmbFile
            {
                MachineType = "kona", PartMaterial = "ABS", SupportMaterial = "SR10", PartTip = "T10", SupportTip = "T10",
                SliceHeight = 0.01, MinX = 1, MinY = 1, MaxX = 3, MaxY = 2, MaxZ = 1, PartVolume = 2, TimeEstimate = 600, NumLayers = 100,
                BuildVersion = "9.0.1234",
            }.Write(job);

            MainWindow window = null;
            var shown = new ManualResetEvent(false);
            var ui = new Thread(() =>
            {
                window = new MainWindow(Program.ReadSettings(settingsFile));
                window.Shown += (s, e) => shown.Set();

                Application.Run(window);
            });
            ui.SetApartmentState(ApartmentState.STA);
            ui.IsBackground = true;
            ui.Start();
            Assert.True(shown.WaitOne(30000));
            try
            {
                Assert.Equal("10.00 in", On(window, () => window.PackingControl.Controls.Find("xEnvSize", true)[0].Text));
                Assert.True(On(window, () => ButtonPanelControl._buttons.AddToPack(job, 1, 1)));
                Assert.Equal(1, On(window, window.PackingControl.getPackCount));
            }
            finally
            {
                PrinterPackingTests.Window.Detach(window.PackingControl);
                On(window, () => { window.Close(); return 0; });
                ui.Join(10000);
            }
            Assert.True(File.Exists(Path.Combine(folder, "PrinterPacking.settings")));
        }

        /// <summary>
        /// Runs f on the window's thread; a window that does not answer fails the test.
        /// </summary>
        private static T On<T>(Form window, Func<T> f)
        {
            IAsyncResult result = window.BeginInvoke(f);
            Assert.True(result.AsyncWaitHandle.WaitOne(30000));
            return (T)window.EndInvoke(result);
        }
    }
}
