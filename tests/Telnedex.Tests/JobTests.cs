/*
 * Runs whole jobs through the shared IInsightJob and IInsightVars: loading STL boxes from
 * TestEnvironment.Box, slicing, supports, toolpaths, estimates, saving to CMB, sending to loopback
 * printers, cancelling, cleanup, admin transfers and envelope checks. InsightAPI.API is the same
 * object in every test, so the instance constructor resets the variables each test depends on.
 * Each async call is checked through Await, which hooks the matching completed event, starts the
 * call and waits for the event. Progress reports go into a ConcurrentQueue, and each test removes
 * its handler in a finally block so the next test does not inherit it.
 */
using System;
using System.Collections.Concurrent;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading;
using Telnedex.Insight.Interop;
using Telnedex.IO.CMB;
using Telnedex.Printers;
using Xunit;

namespace Telnedex.Tests
{
    public class JobTests
    {
        static JobTests()
        {
            PrinterInfo.Initialize("TestProduct", "9.9");
        }

        /// <summary>
        /// Every instance gets the same API object, so settings and job state carry over from one
        /// test to the next.
        /// </summary>
        private readonly IInsightAPI api = InsightAPI.API;
        /// <summary>
        /// xUnit creates one instance per test, so each test writes its files into its own new
        /// folder.
        /// </summary>
        private readonly string folder = TestEnvironment.NewFolder("job");

        private IInsightJob Job { get { return api.Job; } }
        private IInsightVars Vars { get { return api.Vars; } }

        public JobTests()
        {
            Vars.PrinterType = PrinterTypes.hana;
            Vars.PartInteriorStyle = PartInteriorStyles.sparse;
            Vars.SupportType = SupportTypes.basic;
            Vars.CheckStlSize = true;
            Vars.DefaultStlUnits = StlUnitStringTypes.AutoDetect;
            // A cancel in an earlier test leaves ProgressResult at Interrupted. Clearing it here
            // lets this test's steps run.
            Vars.ClearInterrupts();
        }

        [Fact]
        public void LoadAsciiAndBinaryStlSyncAndAsync()
        {
            string ascii = Box("inch.stl", 1, 2, 0.5, false);
            Job.LoadJob(ascii);
            Assert.Equal(ascii, Vars.StlPath);
            Assert.Equal("box", Vars.StlComment);
            // A box has 6 faces of 2 triangles each, giving 12 facets. It has 8 corners, and 18
            // edges: 12 box edges plus 6 face diagonals. Being closed, it has no free edges.
            Assert.Equal(new[] { 12, 12, 8, 18, 0, 0 }, new[] { Vars.StlFileFacetCount, Vars.StlFacetCount,
                Vars.StlUniqueVertices, Vars.StlUniqueEdges, Vars.StlFreeEdges, Vars.StlFlippedNormals });
            // Under AutoDetect, 1 x 2 x 0.5 fits the envelope as inches, so it is read as English.
            Assert.Equal(StlUnitStringTypes.English, Vars.StlUnits);
            Assert.Equal(new Size3D(1, 2, 0.5), Vars.StlSize);
            Assert.Equal(ModelSizes.Normal, Vars.ModelSize);

            // Numbers that do not fit the envelope as inches are taken as millimetres.
            var loaded = Await<LoadJobCompletedEventArgs>(h => Job.LoadJobCompleted += h, h => Job.LoadJobCompleted -= h,
                () => Job.LoadJobAsync(Box("mm.stl", 25.4, 12.7, 6.35, true)));
            Assert.Null(loaded.Error);
            Assert.Equal(StlUnitStringTypes.Metric, Vars.StlUnits);
            // OriginalStlSize keeps the raw file numbers. StlSize is them divided by 25.4: 25.4 /
            // 25.4 = 1, 12.7 / 25.4 = 0.5 and 6.35 / 25.4 = 0.25.
            Assert.Equal(new Size3D(25.4, 12.7, 6.35), Vars.OriginalStlSize);
            Assert.Equal(new Size3D(1, 0.5, 0.25), Vars.StlSize);
            // Told the numbers are inches after all, the engine rescales the part.
            Vars.StlUnits = StlUnitStringTypes.English;
            Assert.Equal(new Size3D(25.4, 12.7, 6.35), Vars.StlSize);

            string text = Path.Combine(folder, "notes.stl");
            File.WriteAllText(text, "no model here");
            // The sync call throws. The async call reports the same exception type through the
            // completed event's Error instead.
            Assert.Throws<UnmFileErrorException>(() => Job.LoadJob(text));
            Assert.IsType<UnmFileErrorException>(Await<LoadJobCompletedEventArgs>(h => Job.LoadJobCompleted += h,
                h => Job.LoadJobCompleted -= h, () => Job.LoadJobAsync(text)).Error);
        }

        [Fact]
        public void SliceSupportsAndToolpathSyncAndAsyncReportProgress()
        {
            Job.LoadJob(Box("part.stl", 1, 2, 0.5, false));
            // Slice, supports and toolpath run in this order.
            Job.DoSlice();
            Job.DoSupports();
            Job.DoToolpath();
            Assert.True(Vars.ToolpathsExist);

            var reports = new ConcurrentQueue<InsightProgressChangedEventArgs>();
            EventHandler<InsightProgressChangedEventArgs> onProgress = (s, e) => reports.Enqueue(e);
            Job.InsightProgressChanged += onProgress;
            try
            {
                Assert.Null(Await<DoSliceCompletedEventArgs>(h => Job.DoSliceCompleted += h, h => Job.DoSliceCompleted -= h, Job.DoSliceAsync).Error);
                // Slicing again removes the toolpaths built before it.
                Assert.False(Vars.ToolpathsExist);
                Assert.Null(Await<DoSupportsCompletedEventArgs>(h => Job.DoSupportsCompleted += h, h => Job.DoSupportsCompleted -= h, Job.DoSupportsAsync).Error);
                Assert.Null(Await<DoToolpathCompletedEventArgs>(h => Job.DoToolpathCompleted += h, h => Job.DoToolpathCompleted -= h, Job.DoToolpathAsync).Error);
                // SpinUntil polls the queue for up to 5 seconds until the final CreateToolpath
                // report at 100 percent has been queued.
                Assert.True(SpinWait.SpinUntil(() => reports.Any(r => r.Operation == JobOperations.CreateToolpath && r.ProgressPercentage == 100), 5000));
            }
            finally
            {
                Job.InsightProgressChanged -= onProgress;
            }
            Assert.True(Vars.SlicesExist && Vars.SupportsExist && Vars.ToolpathsExist);
            // The last slicing report names the part's top, 0.5 in.
            Assert.Contains(reports, r => r.Operation == JobOperations.SliceModel && r.ProgressPercentage == 100
                && r.Message == string.Format("Slicing at {0} in", 0.5));
            Assert.Contains(reports, r => r.Operation == JobOperations.AutoDetectSupports && r.Message == "Detecting support bottoms");
            Assert.Contains(reports, r => r.Operation == JobOperations.CreateBuildSupport && r.Message.StartsWith("Supports at "));
            Assert.Contains(reports, r => r.Operation == JobOperations.AutoFillShell && r.Message.StartsWith("Finding interior at "));
        }

        [Fact]
        public void EstimatesOnlyOnceThereIsAToolpath()
        {
            Job.LoadJob(Box("part.stl", 1, 2, 0.5, false));
            Job.DoSlice();
            Job.DoSupports();
            // A negative volume means there is no estimate yet, even after slices and supports
            // exist.
            Assert.True(Vars.EstimatedModelVolume < 0);
            Job.DoToolpath();
            Assert.True(Vars.EstimatedModelVolume > 0);
            var seconds = new StringBuilder(512);
            // Reads the raw estimatedTime string straight from the interop into a 512-character
            // buffer. It is parsed as seconds in the invariant culture and must equal
            // Vars.EstimatedTime.
            InsightInterop.getInsightString("estimatedTime", seconds, seconds.Capacity);
            Assert.Equal(TimeSpan.FromSeconds(double.Parse(seconds.ToString(), CultureInfo.InvariantCulture)), Vars.EstimatedTime);
        }

        [Fact]
        public void SaveJobToCmbAndReadItBack()
        {
            string plain = Saved("part.cmb");
            string zipped = Path.Combine(folder, "part.cmb.gz");
            Assert.Null(Await<SaveJobToCMBCompletedEventArgs>(h => Job.SaveJobToCMBCompleted += h, h => Job.SaveJobToCMBCompleted -= h,
                () => Job.SaveJobToCMBAsync(zipped)).Error);
            // A gzip stream begins with byte 0x1f, so the .gz target was written compressed.
            Assert.Equal(0x1f, File.ReadAllBytes(zipped)[0]);
            // CmbHeaderInfo must read the same header from the plain file and the compressed one.
            // Centring the 1 x 2 part in 8 x 6 gives x from (8 - 1) / 2 = 3.5 and y from (6 - 2) /
            // 2 = 2.
            foreach (string path in new[] { plain, zipped })
            {
                var header = new CmbHeaderInfo(path);
                Assert.Equal("hana", header.MachineType);
                Assert.Equal(new[] { "ABS", "T10", "SR10", "T10" }, new[] { header.PartMaterial, header.PartTip, header.SupportMaterial, header.SupportTip });
                Assert.Equal(0.01, header.SliceHeight, 6);
                // 0.5 in of height / 0.01 slice height = 50 layers.
                Assert.Equal(50, header.NumLayers);
                Assert.Equal(Vars.EstimatedModelVolume, header.PartVolume, 6);
                Assert.Equal(Vars.EstimatedSupportVolume, header.SupportVolume, 6);
                Assert.Equal(Vars.EstimatedTime, header.TimeEstimate);
                // Centred in the 8 x 6 in envelope, on the tray.
                Assert.Equal(new[] { 3.5, 2, 0, 4.5, 4, 0.5 }, new[] { header.MinX, header.MinY, header.MinZ, header.MaxX, header.MaxY, header.MaxZ });
            }
        }

        [Fact]
        public void SendCmbToThePrinterStandIn()
        {
            PrinterStandIn printer = TestEnvironment.Printer("127.0.0.21", name: "sendTarget");
            IPAddress ip = IPAddress.Parse("127.0.0.21"), nobody = IPAddress.Parse("127.0.0.22");
            string cmb = Saved("send.cmb");
            // The name passed in becomes the file name on the printer, with .cmb added.
            Job.SendCMB(ip, cmb, "first");
            // The engine keeps one progress callback, and the packing program's button panel takes
            // it when its Cancel turns on: tests of that program may have run before in this
            // process, so the interop's callback is put back as a fresh start leaves it.
            Type spdqProgress = typeof(InsightAPI).Assembly.GetType("Telnedex.Insight.Interop.SpdqProgress");
            // Forces SpdqProgress's static constructor to run, so the private static field read
            // next has been set.
            RuntimeHelpers.RunClassConstructor(spdqProgress.TypeHandle);
            SpdqInterop.SetSpdqProgressCallback((SpdqInterop.SpdqInteropProgressHandler)spdqProgress
                .GetField("progDelegate", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null));

            var reports = new ConcurrentQueue<InsightProgressChangedEventArgs>();
            EventHandler<InsightProgressChangedEventArgs> onProgress = (s, e) => reports.Enqueue(e);
            Job.InsightProgressChanged += onProgress;
            try
            {
                Assert.Null(Await<SendCMBCompletedEventArgs>(h => Job.SendCMBCompleted += h, h => Job.SendCMBCompleted -= h,
                    () => Job.SendCMBAsync(ip, cmb, "second")).Error);
                // Waits for the 100 percent send report, because the completed event may come
                // before the last progress report is queued.
                Assert.True(SpinWait.SpinUntil(() => reports.Any(r => r.Message == "Sending file to the printer: 100%"), 5000));
            }
            finally
            {
                Job.InsightProgressChanged -= onProgress;
            }
            Assert.Equal(JobOperations.ToolpathOptimization, reports.First().Operation);
            Assert.Equal(new[] { "first.cmb", "second.cmb" }, printer.Files("jobs").Select(Path.GetFileName).OrderBy(n => n));
            // Both sends used the same CMB, so whichever file is first must match its bytes.
            Assert.Equal(File.ReadAllBytes(cmb), File.ReadAllBytes(printer.Files("jobs")[0]));

            // Nothing listens at .22. The sync call throws, and the async call puts the same
            // exception type in Error.
            Assert.Throws<InteropBadResultException>(() => Job.SendCMB(nobody, cmb, "third"));
            Assert.IsType<InteropBadResultException>(Await<SendCMBCompletedEventArgs>(h => Job.SendCMBCompleted += h,
                h => Job.SendCMBCompleted -= h, () => Job.SendCMBAsync(nobody, cmb, "third")).Error);
        }

        [Fact]
        public void CancelStopsTheRunningStepAndTheNextJobRunsAfterClearInterrupts()
        {
            PrinterStandIn printer = TestEnvironment.Printer("127.0.0.23", name: "afterCancel");
            Job.LoadJob(Box("tall.stl", 1, 1, 5, false));
            var started = new ManualResetEvent(false);
            // The first progress report shows slicing is under way, so the cancel reaches a
            // running step.
            EventHandler<InsightProgressChangedEventArgs> onProgress = (s, e) => started.Set();
            Job.InsightProgressChanged += onProgress;
            DoSliceCompletedEventArgs sliced;
            try
            {
                sliced = Await<DoSliceCompletedEventArgs>(h => Job.DoSliceCompleted += h, h => Job.DoSliceCompleted -= h, () =>
                {
                    Job.DoSliceAsync();
                    // If this assert fails inside start, Await's finally still removes the
                    // completion handler.
                    Assert.True(started.WaitOne(5000));
                    Job.CancelAsync();
                });
            }
            finally
            {
                Job.InsightProgressChanged -= onProgress;
            }
            Assert.True(sliced.Cancelled);
            // A cancelled slice leaves no slices and sets ProgressResult to Interrupted.
            Assert.False(Vars.SlicesExist);
            Assert.Equal(ProgressResultStates.Interrupted, Vars.ProgressResult);

            Vars.ClearInterrupts();
            Assert.Equal(ProgressResultStates.OK, Vars.ProgressResult);
            // The cancel also stopped the Spdq engine; after ClearInterrupts a send goes through.
            Job.SendCMB(IPAddress.Parse("127.0.0.23"), Saved("after.cmb"), "after");
            // Only the send made after ClearInterrupts reaches the printer's jobs folder.
            Assert.Single(printer.Files("jobs"));
        }

        [Fact]
        public void DeleteStepsDefaultCloseAndCleanUpTheJob()
        {
            Job.LoadJob(Box("part.stl", 1, 2, 0.5, false));
            Job.DoSlice();
            Job.DoSupports();
            Job.DoToolpath();
            // Removing the toolpath also drops the volume estimate back to negative.
            Job.DeleteToolpath();
            Assert.False(Vars.ToolpathsExist);
            Assert.True(Vars.EstimatedModelVolume < 0);
            // Removing supports keeps the slices, which are then removed on their own.
            Job.DeleteSupports();
            Assert.False(Vars.SupportsExist);
            Assert.True(Vars.SlicesExist);
            Job.DeleteSlices();
            Assert.False(Vars.SlicesExist);

            // Turning 90 degrees about Z swaps x and y. The next checks show that DefaultJob
            // brings the size back to 1 x 2 x 0.5 and drops the slices.
            api.STL.RotateSTL(RotationDirections.ZPos, 90);
            Job.DoSlice();
            Job.DefaultJob();
            Assert.Equal(new Size3D(1, 2, 0.5), Vars.StlSize);
            Assert.False(Vars.SlicesExist);
            Job.CleanupScratchFiles();
            Job.CloseJob();
            Assert.Equal("", Vars.StlPath);
            // After CloseJob the path is empty and no job is loaded, so slicing throws
            // UnmErrorException.
            Assert.Throws<UnmErrorException>(() => Job.DoSlice());
        }

        [Fact]
        public void AdministerThePrinterThroughTheAdminEngine()
        {
            // Registers a kona printer with serial S24 under the admin name admin1. The config
            // files written below are what GetConfigFilesAsync later copies into the local saved
            // folder.
            PrinterStandIn printer = TestEnvironment.Printer("127.0.0.24", "kona", "S24", "admin1");
            string config = Path.Combine(printer.Folder, "config");
            Directory.CreateDirectory(config);
            File.WriteAllText(Path.Combine(config, "modeler.cfg"), "speed = 1");
            File.WriteAllText(Path.Combine(config, "tips.cfg"), "T12");
            string upg = Path.Combine(folder, "update.upg");
            File.WriteAllText(upg, "software");
            string saved = Path.Combine(folder, "saved");

            var reports = new ConcurrentQueue<AdminProgressChangedEventArgs>();
            EventHandler<AdminProgressChangedEventArgs> onProgress = (s, e) => reports.Enqueue(e);
            Job.AdminProgressChanged += onProgress;
            try
            {
                Assert.Null(Await<SendUPGCompletedEventArgs>(h => Job.SendUPGCompleted += h, h => Job.SendUPGCompleted -= h,
                    () => Job.SendUPGAsync(IPAddress.Parse("127.0.0.24"), "admin1", upg)).Error);
                // GetConfigFilesAsync finishes through SendUPGCompleted as well, so the same event
                // is awaited.
                Assert.Null(Await<SendUPGCompletedEventArgs>(h => Job.SendUPGCompleted += h, h => Job.SendUPGCompleted -= h,
                    () => Job.GetConfigFilesAsync("admin1", saved)).Error);
                Assert.True(SpinWait.SpinUntil(() => reports.Any(r => r.Message == "Getting configuration files"), 5000));
            }
            finally
            {
                Job.AdminProgressChanged -= onProgress;
            }
            Assert.Contains(reports, r => r.Message == "Sending software to the printer: 100%");
            Assert.Equal("software", File.ReadAllText(Path.Combine(printer.Folder, "software", "update.upg")));
            Assert.Equal(new[] { "modeler.cfg", "tips.cfg" }, Directory.GetFiles(saved).Select(Path.GetFileName).OrderBy(n => n));
            // Both passwords the test expects contain the printer's serial S24.
            Assert.Equal("admin-S24", Job.GetAdminPassword("admin1"));
            Assert.Equal("update-S24", Job.GetUpdatePassword());
            // No printer is registered at .25, so the upgrade completes with
            // InteropBadResultException in Error.
            Assert.IsType<InteropBadResultException>(Await<SendUPGCompletedEventArgs>(h => Job.SendUPGCompleted += h,
                h => Job.SendUPGCompleted -= h, () => Job.SendUPGAsync(IPAddress.Parse("127.0.0.25"), "admin1", upg)).Error);
        }

        [Fact]
        public void RotationAndSizeChecksAgainstTheEnvelope()
        {
            Job.LoadJob(Box("long.stl", 7, 1, 1, false));
            Assert.Equal("ok", api.STL.StlFitsInEnvelope());
            // Turning 90 degrees about Y swaps x and z, so the 7 in length becomes the height. The
            // part then no longer fits.
            api.STL.RotateSTL(RotationDirections.YPos, 90);
            Assert.Equal(ModelSizes.Oversized, Vars.ModelSize);
            Assert.Contains("does not fit", api.STL.StlFitsInEnvelope());

            // As inches, 254 would not fit, so AutoDetect takes millimetres: 254 / 25.4 = 10 in,
            // longer than the 8 in side of the envelope.
            string big = Box("big.stl", 254, 25.4, 25.4, true);
            Assert.Throws<UnmSTLOversizedException>(() => Job.LoadJob(big));
            Vars.CheckStlSize = false;
            // With CheckStlSize off, the same file loads without throwing and is marked Oversized
            // instead.
            Job.LoadJob(big);
            Assert.Equal(ModelSizes.Oversized, Vars.ModelSize);
        }

        #region helpers

        /// <summary>
        /// The handler stores the event args and sets the event. WaitOne gives up after 10 seconds
        /// and fails the test. The handler is removed in finally so it never stays on the shared
        /// events. Reading args after WaitOne sees the value the handler wrote.
        /// </summary>
        private static T Await<T>(Action<EventHandler<T>> add, Action<EventHandler<T>> remove, Action start) where T : EventArgs
        {
            T args = null;
            var done = new ManualResetEvent(false);
            EventHandler<T> handler = (s, e) => { args = e; done.Set(); };
            add(handler);
            try
            {
                start();
                Assert.True(done.WaitOne(10000), "no completion");
            }
            finally
            {
                remove(handler);
            }
            return args;
        }

        /// <summary>
        /// Loads a 1 x 2 x 0.5 in part, processes it and saves it to a CMB in the test folder.
        /// </summary>
        private string Saved(string name)
        {
            Job.LoadJob(Box("part.stl", 1, 2, 0.5, false));
            Job.DoSlice();
            Job.DoSupports();
            Job.DoToolpath();
            string path = Path.Combine(folder, name);
            // Saved uses the sync save, so the file is complete when the path is returned.
            Job.SaveJobToCMB(path);
            return path;
        }

        /// <summary>
        /// The binary flag picks a binary or an ASCII STL, written into this test's folder.
        /// </summary>
        private string Box(string name, double x, double y, double z, bool binary)
        {
            return TestEnvironment.Box(Path.Combine(folder, name), x, y, z, binary);
        }

        #endregion
    }
}
