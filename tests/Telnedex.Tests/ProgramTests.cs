/*
 * The tests open the main window on its own STA thread, as the program does at start, and drive it
 * only through On, which runs each step on the window's thread and waits for the result. Run
 * writes a settings file naming printer "app", points the data directory at the test's folder,
 * waits until the window is shown, runs the test body, then detaches the packing control and
 * closes the window. Find looks up controls by name anywhere in the window's control tree. The
 * tests share static state through ButtonPanelControl._buttons and DuluthStatusBar.StatusText.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using ButtonPanel;
using commonnet;
using ModelServerTypes;
using PrinterPackingApp;
using Xunit;

namespace Telnedex.Tests
{
    public class ProgramTests
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so this runs once per test; Run uses it as
        /// the data directory and as the folder for the settings file.
        /// </summary>
        private readonly string folder = TestEnvironment.NewFolder("program");

        [Fact]
        public void MainWindowTakesThePrinterFromTheSettingsAddsAJobAndKeepsTheSettings()
        {
            Run(window =>
            {
                Assert.Equal("10.00 in", On(window, () => Find(window, "xEnvSize").Text));
                // Adding a job goes through the static button panel, but still on the window
                // thread, as every control access here does.
                Assert.True(On(window, () => ButtonPanelControl._buttons.AddToPack(TestEnvironment.Job(folder, "job", 2, 1), 1, 1)));
                Assert.Equal(1, On(window, window.PackingControl.getPackCount));
            });
            // This is checked after Run has closed the window and joined its thread.
            Assert.True(File.Exists(Path.Combine(folder, "PrinterPacking.settings")));
        }

        [Fact]
        public void ChoosingAnotherPrinterOrLayerResolutionClearsThePackMadeForTheFirst()
        {
            // Saving a second modeler under the data directory's modelers folder gives the printer
            // list a second entry, "bench", beside the settings' printer.
            var setup = new ModelerSetupCollection("");
            setup.ModelerList.Add(new Modeler { Name = "bench", InternalModel = "hana", IPAddress = "127.0.0.81" });
            setup.SaveModelerList(Path.Combine(folder, "modelers", "modeler.setup"));
            Run(window =>
            {
                var printers = On(window, () => (ComboBox)Find(window, "cbPrinter"));
                var layers = On(window, () => (ComboBox)Find(window, "cbLayerResolution"));
                // The printer the settings name joined the list beside the one it held.
                Assert.Equal(new[] { "app", "bench" }, On(window, () => printers.Items.Cast<string>().Select(p => p.Split(' ')[0]).ToArray()));
                // Index 0 is "app", the printer named in the settings file.
                Assert.Equal(0, On(window, () => printers.SelectedIndex));
                On(window, () => ButtonPanelControl._buttons.AddToPack(TestEnvironment.Job(folder, "a", 2, 1), 1, 1));

                // Switching to "bench" should empty the pack and give the envelope bench's size,
                // 8.00 by 6.00 inches.
                On(window, () => printers.SelectedIndex = 1);
                Assert.Equal(0, On(window, window.PackingControl.getPackCount));
                Assert.Equal(new[] { "8.00 in", "6.00 in" }, On(window, () => new[] { Find(window, "xEnvSize").Text, Find(window, "yEnvSize").Text }));
                // After the switch, the packing control and its grid must agree on the sizing
                // factor.
                Assert.Equal(On(window, () => window.PackingControl.SizingFactor), On(window, () => ((PackingGrid.PackingGridControl)Find(window, "packingGridControl1")).SizingFactor));

                On(window, () => printers.SelectedIndex = 0);
                On(window, () => ButtonPanelControl._buttons.AddToPack(TestEnvironment.Job(folder, "b", 2, 1), 1, 1));
                // The list holds resolutions as strings formatted "0.000", so the same format is
                // needed for IndexOf to find, for example, "0.007".
                On(window, () => layers.SelectedIndex = layers.Items.IndexOf(0.007.ToString("0.000")));
                Assert.Equal(0, On(window, window.PackingControl.getPackCount));
                // A job made at 0.010 is taken at 0.007 but can't be sent until 0.010 is chosen
                // again; the engine is the process's, and later tests find the type's own height.
                On(window, () => ButtonPanelControl._buttons.AddToPack(TestEnvironment.Job(folder, "c", 2, 1), 1, 1));
                Button download = On(window, () => (Button)Find(window, "bcDownload"));
                Assert.False(On(window, () => download.Enabled));
                On(window, () => layers.SelectedIndex = layers.Items.IndexOf(0.010.ToString("0.000")));
                Assert.True(On(window, () => download.Enabled));
            });
        }

        [Fact]
        public void DownloadAfterACancelledMergeSendsThePack()
        {
            Run(window =>
            {
                On(window, () => ButtonPanelControl._buttons.AddToPack(TestEnvironment.Job(folder, "a", 2, 1), 1, 1));
                On(window, () => ButtonPanelControl._buttons.AddToPack(TestEnvironment.Job(folder, "b", 2, 1), 1, 1));
                Button download = On(window, () => (Button)Find(window, "bcDownload"));
                On(window, () =>
                {
                    // The cancel click is queued behind the running message, so it can only run
                    // while the download click's handler is pumping messages, which cancels the
                    // merge partway through.
                    window.BeginInvoke(new MethodInvoker(() => ((Button)Find(window, "bcCancel")).PerformClick()));
                    download.PerformClick();
                    // On needs a result, so blocks with none return 0.
                    return 0;
                });
                Assert.Equal("Merge canceled.", DuluthStatusBar.StatusText);
                On(window, () => { download.PerformClick(); return 0; });
                // The second download, with no cancel queued, sends the pack named after its first
                // job.
                Assert.Equal("Pack Pack_a sent to the printer.", DuluthStatusBar.StatusText);
            });
        }

        /// <summary>
        /// Opens the main window as Program.Main does, for the printer "app" of the settings file,
        /// runs the test on it and closes it.
        /// </summary>
        private void Run(Action<MainWindow> test)
        {
            TestEnvironment.Printer("127.0.0.80", "kona", "S80", "app");
            string settingsFile = Path.Combine(folder, "printer.settings");
            // The settings repeat the name, type and address registered for "app" on the line
            // above.
            File.WriteAllLines(settingsFile, new[] { "name = app", "type = kona", "address = 127.0.0.80", "materials = ABS", "units = English" });
            DuluthUtil.StrataDatadir = folder;

            MainWindow window = null;
            // The test must not start before the window is shown, because BeginInvoke in On needs
            // the window's handle.
            var shown = new ManualResetEvent(false);
            var ui = new Thread(() =>
            {
                window = new MainWindow(Program.ReadSettings(settingsFile));
                window.Shown += (s, e) => shown.Set();
                Application.Run(window);
            });
            // Windows Forms needs a single-threaded apartment for its UI thread.
            ui.SetApartmentState(ApartmentState.STA);
            // A background thread cannot keep the test process alive if the window fails to close.
            ui.IsBackground = true;
            ui.Start();
            Assert.True(shown.WaitOne(30000));
            try
            {
                test(window);
            }
            finally
            {
                PrinterPackingTests.Window.Detach(window.PackingControl);
                On(window, () => { window.Close(); return 0; });
                // The join result is not checked, so a window that won't close does not fail the
                // test here.
                ui.Join(10000);
            }
        }

        private static Control Find(Form window, string name)
        {
            // Single throws when no control or more than one control has the name.
            return window.Controls.Find(name, true).Single();
        }

        /// <summary>
        /// Runs f on the window's thread; a window that does not answer fails the test.
        /// </summary>
        private static T On<T>(Form window, Func<T> f)
        {
            IAsyncResult result = window.BeginInvoke(f);
            Assert.True(result.AsyncWaitHandle.WaitOne(30000));
            // EndInvoke returns f's result to the calling thread and rethrows any exception that f
            // raised.
            return (T)window.EndInvoke(result);
        }
    }
}
