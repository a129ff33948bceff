using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using Telnedex.Insight.Interop;
using Telnedex.Media3D;
using Telnedex.Parts.STLPacking;
using Telnedex.Printers;
using Telnedex.ServiceLayer.STLPacking;
using Telnedex.ServiceTypes.PrinterStatus;
using Telnedex.Units;
using Xunit;

namespace Telnedex.Tests
{
    public class STLPackingTests
    {
        /// <summary>
        /// Each test gets its own folder with a random suffix, so files named a.stl in different
        /// tests never collide.
        /// </summary>
        private readonly string folder = TestEnvironment.NewFolder("stlpacking");
        private readonly STLPackingService service = new STLPackingService();

        [Fact]
        public void ValidStlFiles()
        {
            // The same 1 x 1 x 1 box is checked in ASCII form (false) and binary form (true); both
            // must pass.
            Assert.True(service.IsValidSTLFile(TestEnvironment.Box(Path.Combine(folder, "a.stl"), 1, 1, 1, false)));
            Assert.True(service.IsValidSTLFile(TestEnvironment.Box(Path.Combine(folder, "b.stl"), 1, 1, 1, true)));
            string text = Path.Combine(folder, "c.stl");
            // A text file that is not STL, and a path that does not exist, both return false
            // rather than throwing.
            File.WriteAllText(text, "not a model");
            Assert.False(service.IsValidSTLFile(text));
            Assert.False(service.IsValidSTLFile(Path.Combine(folder, "missing.stl")));
        }

        [Fact]
        public void SessionPlacesPartsInsideWithoutOverlap()
        {
            PackedParts session = NewSession(UnitSystems.English);
            PartInPack a = service.LoadPart(session, TestEnvironment.Box(Path.Combine(folder, "a.stl"), 5, 3, 1, false));
            PartInPack b = service.LoadPart(session, TestEnvironment.Box(Path.Combine(folder, "b.stl"), 4, 2, 2, true));
            Pack pack = session.PackList[0];
            Assert.Equal(2, pack.PartCopies.Count);
            BuildEnvelope env = session.Envelope;
            foreach (Pack.PartCopy c in pack.PartCopies)
            {
                // Each copy's footprint, taken from its position plus the part's bounds, must lie
                // inside the envelope's width and depth.
                Assert.True(c.X >= 0 && c.Y >= 0 && c.X + c.Part.Bounds.SizeX <= env.Width && c.Y + c.Part.Bounds.SizeY <= env.Depth);
            }
            Pack.PartCopy first = pack.PartCopies[0], second = pack.PartCopies[1];
            // The 5 x 3 box is loaded first, so the second copy must start past its 5-inch width
            // plus GutterX, or past its 3-inch depth plus GutterY.
            Assert.True(second.X >= first.X + 5 + env.GutterX || second.Y >= first.Y + 3 + env.GutterY);

            // A third part that finds no room opens a second pack; unloading it closes it again.
            PartInPack c3 = service.LoadPart(session, TestEnvironment.Box(Path.Combine(folder, "c.stl"), 7, 5, 1, false));
            // The 7 x 5 box did not fit beside the two loaded parts, so the session now has two
            // packs.
            Assert.Equal(2, session.PackList.Count);
            service.UnloadPart(session, c3);
            service.UnloadPart(session, a);
            Assert.Single(session.PackList);
            // Removing c3 drops the second pack, and removing a leaves only part b in the first
            // pack; the name list uses the file name without ".stl".
            Assert.Equal(new[] { "b" }, session.PackList[0].PartNameList);
            Assert.Equal(new List<PartInPack> { b }, session.Parts);

            // Millimetre parts are scaled to inches; one larger than the envelope is refused.
            PackedParts metric = NewSession(UnitSystems.Metric);
            // In a Metric session a 25.4 mm box loads as 1.0 inch, checked to four decimals.
            Assert.Equal(1.0, service.LoadPart(metric, TestEnvironment.Box(Path.Combine(folder, "mm.stl"), 25.4, 25.4, 25.4, true)).Bounds.SizeX, 4);
            // 500 mm is about 19.7 inches, too large for the envelope, so LoadPart throws instead
            // of opening a pack.
            Assert.Throws<InvalidOperationException>(() => service.LoadPart(metric, TestEnvironment.Box(Path.Combine(folder, "big.stl"), 500, 10, 10, true)));
        }

        [Fact]
        public void PrintSendsEachPackToThePrinterAndRaisesEachEventOnce()
        {
            PrinterStandIn printer = TestEnvironment.Printer("127.0.0.61", "hana", "S610", "packer");
            // An earlier session of the same service adds no second set of events.
            NewSession(UnitSystems.English);
            PackedParts session = NewSession(UnitSystems.English);
            service.LoadPart(session, TestEnvironment.Box(Path.Combine(folder, "a.stl"), 5, 3, 1, false));
            // The 6 x 4 box does not share a pack with the 5 x 3 box, which gives two packs and so
            // two jobs.
            service.LoadPart(session, TestEnvironment.Box(Path.Combine(folder, "b.stl"), 6, 4, 1, false));
            var events = new List<string>();
            var finished = new ManualResetEvent(false);
            List<JobProgressInfo> started = null;
            // The job list is kept from ProcessingStarted so it can be checked after the jobs have
            // run.
            Attach(events, finished, e => started = e.JobList);
            service.Print(session, new PrintOptions(0.010f, PartInteriorStyles.sparse, SupportTypes.basic), Item(printer), false);
            // finished is set by completion, abort or error; the 30-second limit stops a stalled
            // print from hanging the run.
            Assert.True(finished.WaitOne(30000));

            // Progress is posted to the thread pool, so it is counted rather than ordered.
            Assert.Contains("progress", events);
            // Each event must appear exactly once per job, in this order: started, one pair for
            // each of the two packs, then completed. A second set of handlers would show up here
            // as repeated entries.
            Assert.Equal(new[] { "started", "job", "job done", "job", "job done", "completed" }, events.Where(e => e != "progress").ToArray());
            Assert.Equal(2, printer.Files("jobs").Length);
            Assert.All(started, j => Assert.True(j.Processed && j.Sent && j.EstimatedBuildTime > TimeSpan.Zero && j.EstimatedModelMaterialVolume > 0));
            foreach (string cmb in printer.Files("jobs"))
            {
                var header = new Telnedex.IO.CMB.CmbHeaderInfo(cmb);
                Assert.Equal("hana", header.MachineType);
                // Each delivered job names the hana machine, and its X and Y extent stays within 8
                // by 6.
                Assert.True(header.MaxX - header.MinX <= 8 && header.MaxY - header.MinY <= 6);
            }
        }

        [Fact]
        public void CancelPrintDeliversNothing()
        {
            PrinterStandIn printer = TestEnvironment.Printer("127.0.0.62", "hana", "S620", "cancelled");
            PackedParts session = NewSession(UnitSystems.English);
            // A 5.5-inch tall box gives the slicing stage enough work for the cancel to arrive
            // while it runs.
            service.LoadPart(session, TestEnvironment.Box(Path.Combine(folder, "tall.stl"), 2, 2, 5.5, false));
            var events = new List<string>();
            var finished = new ManualResetEvent(false);
            // The service stays on the job processor's events, so the cancel goes with the test.
            OperationProgressEventHandler cancel = (s, e) =>
            {
                // The cancel is queued on the thread pool so that CancelPrint does not run inside
                // the handler on the thread that raised the progress event.
                if (e.OperationProgress.Operation == JobOperations.Slice) ThreadPool.QueueUserWorkItem(_ => service.CancelPrint());
            };
            service.OperationProgress += cancel;
            Attach(events, finished, null);
            service.Print(session, new PrintOptions(0.010f, PartInteriorStyles.sparse, SupportTypes.basic), Item(printer), false);
            Assert.True(finished.WaitOne(30000));
            service.OperationProgress -= cancel;
            // Progress events can still arrive after the abort, so only the last event that is not
            // progress is checked.
            Assert.Equal("aborted", events.Last(e => e != "progress"));
            // A job cancelled during slicing must leave no file on the printer.
            Assert.Empty(printer.Files("jobs"));
        }

        [Fact]
        public void DesignServiceRunsOnPackedParts()
        {
            ISTLPackingService design = new DesignSTLPackingService();
            PackViewInfo info;
            Viewpoint viewpoint;
            PackView3D view;
            Pack pack;
            // Here the design service gets its own 10 x 10 x 10 envelope with 0.2 gutters. Its out
            // parameters give the live pack, view and viewpoint, and the test checks these
            // directly.
            PackedParts session = design.NewSTLPackingSession(new BuildEnvelope(10, 10, 10, 0.2, 0.2), UnitSystems.English, out info, out viewpoint, out view, out pack);
            PartInPack part = design.LoadPart(session, TestEnvironment.Box(Path.Combine(folder, "d.stl"), 2, 3, 4, true));
            Assert.Single(pack.PartCopies);
            // The view's single box holds the minimum corner and then the maximum corner of the 2
            // x 3 x 4 box placed at the origin.
            Assert.Equal(new[] { 0.0, 0, 0, 2, 3, 4 }, view.Boxes.Single());
            // The camera sits above the envelope's 10-inch height.
            Assert.True(viewpoint.Position[2] > 10);
            design.UnloadPart(session, part);
            // The pack returned when the session opened is the same one that the unload empties.
            Assert.Empty(pack.PartCopies);
        }

        private PackedParts NewSession(UnitSystems units)
        {
            PackViewInfo info;
            Viewpoint viewpoint;
            PackView3D view;
            Pack pack;
            // Every session here uses the hana build envelope; the view, viewpoint and pack
            // outputs are discarded.
            return service.NewSTLPackingSession(PrinterInfo.GetBuildEnvelope(PrinterTypes.hana), units, out info, out viewpoint, out view, out pack);
        }

        private static PrinterItem Item(PrinterStandIn printer)
        {
            return new PrinterItem(PrinterTypes.hana, printer.Setting("name"), "lab", IPAddress.Parse(Path.GetFileName(printer.Folder)));
        }

        private void Attach(List<string> events, ManualResetEvent finished, Action<ProcessingStartedEventArgs> onStarted)
        {
            // Handlers can run on thread-pool threads at the same time, so each add is made under
            // a lock on the list.
            Action<string> add = e => { lock (events) events.Add(e); };
            service.ProcessingStarted += (s, e) => { add("started"); if (onStarted != null) onStarted(e); };
            service.JobProcessingStarted += (s, e) => add("job");
            service.OperationProgress += (s, e) => add("progress");
            service.JobProcessingCompleted += (s, e) => add("job done");
            service.ProcessingCompleted += (s, e) => { add("completed"); finished.Set(); };
            // Abort and error also set the args' DoneEvent as well as finished.
            service.ProcessingAborted += (s, e) => { add("aborted"); e.DoneEvent.Set(); finished.Set(); };
            // The error text is recorded with the entry, so a failed order assertion shows the
            // error that ended the run.
            service.ProcessingError += (s, e) => { add("error " + e.Error); e.DoneEvent.Set(); finished.Set(); };
        }
    }
}
