/*
 * Drives the pack engine's job handling through PackMethod the way the packing tab does: adding,
 * checking, placing, copying, rotating, merging and sending jobs built by TestEnvironment.Job in a
 * folder of the test's own. The constructor resets the engine's interrupt, sets a kona printer
 * with a 10 by 10 envelope and a 0.2 gutter, then gives the printer and options subjects to the
 * pack. Dispose removes every part so the next test starts from an empty pack. The helpers copy
 * the tab's steps, and boxes are [corner, axis] arrays: row 0 is the minimum corner, row 1 the
 * maximum, column 0 is X and column 1 is Y.
 */
using System;
using System.Collections;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using commonnet;
using PackMethods;
using Telnedex.Insight.Interop;
using Xunit;

namespace Telnedex.Tests
{
    /// <summary>
    /// The packing tab's jobs, driven through PackMethod as PrinterPackingControl drives it, on
    /// the engine stand-in. Each test clears its pack, as the tab does, so the engine's tray
    /// holds no jobs of another test.
    /// </summary>
    public class PackTests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so each test gets its own folder for jobs and
        /// merged files.
        /// </summary>
        private readonly string folder = TestEnvironment.NewFolder("pack");
        private readonly ModelerInfo printer = new ModelerInfo { ModelerName = "printer1", ModelerIP = "127.0.0.40" };
        /// <summary>
        /// The same object is set as RndOptions and is also imported below.
        /// OtherTypesOnlyWhereOptionsAndTheEngineAllowThem changes AllowVT2Sharing on it mid-test
        /// and expects the pack to act on the change.
        /// </summary>
        private readonly RandDOptions options = new RandDOptions();
        private readonly PackMethod pack = new PackMethod();

        public PackTests()
        {
            // As the button panel does before an operation Cancel can stop: no interrupt left by
            // an earlier test's cancel stops this test's merge or send.
            Module1.doSpdqCmd("resetInterrupt", null, 0);
            // The kona printer with a 10 by 10 envelope and a 0.2 gutter is what the tests'
            // Inside(…, 10, 10) and Apart(…, 0.2) checks assume.
            Printer("kona", 10, 10, 0.2);
            pack.RndOptions = options;
            pack.ImportSubjects(new ArrayList { printer, options, new commonnet.DisplayUnits() });
        }

        public void Dispose()
        {
            // Removes the entry at index 0 until none is left. RemovePart takes the model number
            // as text, so it is formatted with the invariant culture. Tests also call this partway
            // through to empty the pack before they change the printer type.
            while (pack.PartCount() > 0)
                pack.RemovePart(pack.ModelNumberAt(0).ToString(CultureInfo.InvariantCulture));
        }

        /// <summary>
        /// The tab's printer-type change: envelope and gutter to the engine and the pack.
        /// </summary>
        private void Printer(string type, double width, double depth, double gutter)
        {
            // No form is passed as the owner here, unlike the windowed tests.
            printer.SetModelerType(null, type);
            // The invariant culture writes 0.2 with a decimal point whatever the machine's culture
            // is, so the engine reads the command the same way on every machine.
            Module1.doSpdqCmd(string.Format(CultureInfo.InvariantCulture, "SetGutter {0}", gutter), null, 0);
            Module1.doSpdqCmd(string.Format(CultureInfo.InvariantCulture, "SetEnvelopeSize {0} {1}", width, depth), null, 0);
            // The pack takes depth before width and the gutter twice, while the engine command
            // above takes width then depth.
            pack.printerDimensions(depth, width, gutter, gutter);
        }

        /// <summary>
        /// The tab's AddModel: restricted packing, then the job added to the pack.
        /// </summary>
        private PackCompatInfo Add(string path, int partID = 1)
        {
            // Set again on each Add because several tests switch to unrestricted packing before a
            // rotate or copy. Without this, a later Add would place jobs unrestricted.
            pack.UnrestrictedPack = false;
            // The same path is passed as both of the first two arguments.
            return pack.AddModelToPack(path, path, partID);
        }

        private double[,] Box(int index)
        {
            // The index is the job's position in the pack list, not its model number.
            return pack.BBoxAt(index);
        }

        /// <summary>
        /// The tab's drag: the engine moves the job, the pack moves its box by the same.
        /// </summary>
        private void Drag(int index, double dx, double dy)
        {
            // The engine command names the job by its model number, while the pack is addressed by
            // list index. Drag(1, 2, 0) moves the job at index 1 (say model 2) 2 to the right in
            // both.
            Module1.doSpdqCmd(string.Format(CultureInfo.InvariantCulture, "MoveCmb {0} {1} {2}", pack.ModelNumberAt(index), dx, dy), null, 0);
            double[,] box = Box(index);
            // Both corners shift by the same amount, so the box keeps its size and only its
            // position changes.
            box[0, 0] += dx;
            box[1, 0] += dx;
            box[0, 1] += dy;
            box[1, 1] += dy;
            // Written back so the pack's overlap checks see the same placement the engine now has.
            pack.SetBBoxAt(index, box);
        }

        private static bool Apart(double[,] a, double[,] b, double gutter)
        {
            // Two boxes are apart when, along X or Y, one starts at least a gutter past the
            // other's far edge. For example, a box spanning X 0 to 4 and one starting at X 4.5
            // with gutter 0.2 are apart, because 4.5 >= 4.2.
            return a[0, 0] >= b[1, 0] + gutter || b[0, 0] >= a[1, 0] + gutter || a[0, 1] >= b[1, 1] + gutter || b[0, 1] >= a[1, 1] + gutter;
        }

        private static void Inside(double[,] box, double width, double depth)
        {
            // The minimum corner must be at 0 or above exactly, while the far sides get 1e-5 of
            // slack for rounding in placement.
            Assert.True(box[0, 0] >= 0 && box[0, 1] >= 0 && box[1, 0] <= width + 1e-5 && box[1, 1] <= depth + 1e-5, "outside the envelope");
        }

        /// <summary>
        /// The tab's save: the time factor to the engine, then the merge.
        /// </summary>
        private PackErrorCode Save(string jobName, string comment, bool estimateOnly = false)
        {
            // A factor of 1.0 keeps the merged estimates equal to the sums the tests assert, such
            // as 600 * 6.
            Module1.doSpdqCmd("set buildTimeEstFactor 1.0", null, 0);
            // The three trailing flags are all passed as false, and estimateOnly is passed through
            // from the caller.
            return pack.savePackFile(jobName, comment, estimateOnly, false, false);
        }

        [Fact]
        public void AddJobsChecksPlacesAndRegistersThem()
        {
            // Job(folder, name, x, y) writes a job of that footprint. Both jobs fit together on
            // the 10 by 10 tray.
            Assert.Equal(PackErrorCode.Success, Add(TestEnvironment.Job(folder, "a", 4, 3)).PackStatus);
            Assert.Equal(PackErrorCode.Success, Add(TestEnvironment.Job(folder, "b", 5, 2)).PackStatus);

            Assert.Equal(2, pack.PartCount());
            // Model numbers are handed out in the order jobs are added, starting from 1.
            Assert.Equal(new[] { 1, 2 }, new[] { pack.ModelNumberAt(0), pack.ModelNumberAt(1) });
            Inside(Box(0), 10, 10);
            Inside(Box(1), 10, 10);
            // Automatic placement must leave at least the 0.2 gutter between the two jobs.
            Assert.True(Apart(Box(0), Box(1), 0.2));
            Assert.Equal(PackErrorCode.Success, pack.jobFits(1));
            Assert.Equal(PackErrorCode.Success, pack.jobFits(2));
            // The expected pack comment has the same two-part form, joined by "!!!!!", as the
            // comments the merge tests pass to findJobName and Save.
            Assert.Equal("made by hand!!!!!a", pack.CmbComment);
            Assert.Equal(600 * 9, pack.CumulativeBuildTime, 6);
            // -1 is the "no overlapping pair" answer that the overlap tests contrast with a real
            // overlap.
            Assert.Equal(-1, pack.partsOverlap());
        }

        [Fact]
        public void CopyRemoveReorderAndClearJobs()
        {
            Add(TestEnvironment.Job(folder, "a", 3, 3));
            // The copy is taken from the first entry of the pack list itself, as the tab's copy
            // button does, rather than read again from a file.
            CmbInfo copy = pack.DeepCopyCmb(pack._cmbList[0]);
            Assert.False(copy.packString.ToString().StartsWith("{"));
            // addModelToGrid places an existing CmbInfo directly, so the copy skips the file
            // checks that AddModelToPack does.
            Assert.Equal(PackErrorCode.Success, pack.addModelToGrid(copy, true).PackStatus);
            Add(TestEnvironment.Job(folder, "b", 2, 2));
            Assert.Equal(3, pack.PartCount());
            // The copy took model number 2 at index 1, so job "b" is model 3 at index 2.
            Assert.Equal(2, pack.ModelNumberAt(1));
            Assert.True(Apart(Box(0), Box(1), 0.2));

            // Moves the entry at index 2 to index 0, and the others shift down, giving 3, 1, 2.
            pack.ReorderCmbList(2, 0);
            Assert.Equal(new[] { 3, 1, 2 }, Enumerable.Range(0, 3).Select(pack.ModelNumberAt));
            pack.RemovePart("1");
            Assert.Equal(new[] { 3, 2 }, Enumerable.Range(0, 2).Select(pack.ModelNumberAt));
            // The cumulative time is recomputed on removal, so only the copy and "b" count now.
            Assert.Equal(600 * 5, pack.CumulativeBuildTime, 6);

            pack.RemovePart("3");
            pack.RemovePart("2");
            Assert.Equal(0, pack.PartCount());
            Add(TestEnvironment.Job(folder, "c", 1, 1));
            // Once the pack is empty, model numbers start again from 1.
            Assert.Equal(1, pack.ModelNumberAt(0));
        }

        [Fact]
        public void OverlapCentreRepackRotateAndMove()
        {
            Add(TestEnvironment.Job(folder, "a", 4, 2));
            Add(TestEnvironment.Job(folder, "b", 3, 3));
            // The X offset puts b's minimum corner 1 to the right of a's, and the Y offset lines
            // them up, so b lies inside a's 4 by 2 box.
            Drag(1, Box(0)[0, 0] - Box(1)[0, 0] + 1, Box(0)[0, 1] - Box(1)[0, 1]);
            // Unlike the -1 "no overlap" answer, an overlapping pair gives 1 here, and both
            // entries are flagged.
            Assert.Equal(1, pack.partsOverlap());
            Assert.True(pack.overlapAt(0) && pack.overlapAt(1));

            // Repacking succeeds and clears the overlap, with the gutter kept between the jobs
            // again.
            Assert.True(pack.autoPackJob());
            Assert.Equal(-1, pack.partsOverlap());
            Assert.True(Apart(Box(0), Box(1), 0.2));

            // Centering moves the jobs together so the middle of their combined box lies at (5,
            // 5), half of the 10 by 10 envelope.
            pack.autoCenterJob();
            // The [2, 3] shape matches the [corner, axis] layout with a Z column. Only X and Y are
            // checked here.
            var all = new double[2, 3];
            pack.PackBoundingBox(all);
            Assert.Equal(5, (all[0, 0] + all[1, 0]) / 2, 6);
            Assert.Equal(5, (all[0, 1] + all[1, 1]) / 2, 6);
            Assert.Equal(-1, pack.partsOverlap());

            double[,] before = Box(0);
            // Rotation in this test runs with unrestricted packing, set just before the turn.
            pack.UnrestrictedPack = true;
            // A 90 degree turn swaps the 4 by 2 footprint to 2 wide and 4 deep. The last check
            // shows it turns about the box's centre.
            Assert.True(pack.doRotateModel("1", 90));
            Assert.Equal(90, pack._cmbList[0].rotateAngle);
            Assert.Equal(2, Box(0)[1, 0] - Box(0)[0, 0], 5);
            Assert.Equal(4, Box(0)[1, 1] - Box(0)[0, 1], 5);
            Assert.Equal((before[0, 0] + before[1, 0]) / 2, (Box(0)[0, 0] + Box(0)[1, 0]) / 2, 5);
            // The engine turned its job too: beside the turned job is clear of it, though within
            // the gutter of where the unturned job reached.
            Drag(1, Box(0)[1, 0] + 0.3 - Box(1)[0, 0], Box(0)[0, 1] - Box(1)[0, 1]);
            Assert.Equal(-1, pack.partsOverlap());
        }

        [Fact]
        public void MergeEstimateReuseAndChangedInput()
        {
            // The footprints are 4 by 3 and 2 by 1.
            string a = TestEnvironment.Job(folder, "a", 4, 3), b = TestEnvironment.Job(folder, "b", 2, 1);
            Add(a);
            Add(b);
            pack.UnrestrictedPack = true;
            // Job 2 is turned before the merge, so the merged file has to record a rotated job.
            Assert.True(pack.doRotateModel("2", 90));
            const string comment = "program!!!!!user";

            // The first call gives the path the merge will write to.
            string jobName = pack.findJobName(true, comment);
            Assert.EndsWith("/pack.cmb.gz", jobName);
            Assert.Equal(PackErrorCode.Success, Save(jobName, comment));
            // Reads the merged file back as a job. Its box, comment and estimates are compared
            // with the pack's.
            var merged = new CmbInfo(jobName, false, -1);
            var all = new double[2, 3];
            pack.PackBoundingBox(all);
            // Only the X and Y columns are compared, to 4 decimal places.
            for (int i = 0; i < 2; i++)
            {
                Assert.Equal(all[0, i], merged.boundingBox[0, i], 4);
                Assert.Equal(all[1, i], merged.boundingBox[1, i], 4);
            }
            Assert.Equal(comment, merged.comment.ToString());
            Assert.Equal(600 * 6, merged.timeEstimate, 3);
            // 12 + 2 matches the 4 by 3 and 2 by 1 footprints given to TestEnvironment.Job.
            Assert.Equal(12 + 2, merged.partVolume, 4);
            Assert.Equal(600 * 6, pack.CumulativeBuildTime, 3);
            // The merged job itself must pass the same envelope check as a single job.
            Assert.Equal(PackErrorCode.Success, pack.envelopeCheck(merged).PackStatus);

            // Unchanged jobs and comment: the merged file is used again; a new comment drops it.
            Assert.Equal(jobName, pack.findJobName(true, comment));
            Assert.True(File.Exists(jobName));
            // A new comment gives back the same path, but the merged file on disk is deleted, so
            // the next save merges again.
            Assert.Equal(jobName, pack.findJobName(true, "other!!!!!comment"));
            Assert.False(File.Exists(jobName));

            // After the estimates are cleared, an estimate-only save must fill them in again
            // without writing a file.
            pack.ClearCumulativeEstimates();
            Assert.Equal(PackErrorCode.Success, Save(Path.Combine(folder, "estimate.cmb"), "estimateOnly", true));
            Assert.False(File.Exists(Path.Combine(folder, "estimate.cmb")));
            Assert.Equal(600 * 6, pack.CumulativeBuildTime, 3);
            // The support volume is filled in by the estimate-only pass as well.
            Assert.Equal(2, pack.CumulativeSupportVolume, 4);

            // Moving b's write time a minute ahead makes the merge see the job as changed since it
            // was added, so it refuses.
            File.SetLastWriteTime(b, DateTime.Now.AddMinutes(1));
            Assert.Equal(PackErrorCode.FileTimeModification, Save(jobName, comment));
        }

        [Fact]
        public void SendPackToPrinter()
        {
            // Points the data folder at the test's own folder, so the download trace read at the
            // end is written there.
            DuluthUtil.StrataDatadir = folder;
            PrinterStandIn standIn = TestEnvironment.Printer("127.0.0.40", "kona", "S40", "printer1");
            // partIDs 5 and -3 are given here and not the default 1.
            Add(TestEnvironment.Job(folder, "a", 4, 3), 5);
            Add(TestEnvironment.Job(folder, "b", 2, 2), -3);
            string jobName = pack.findJobName(true, "x!!!!!y");
            Save(jobName, "x!!!!!y");
            // The pack name is set only after the merge, yet the printer receives the file under
            // this name.
            pack.PackName = "tray1";

            Assert.Equal(PackErrorCode.Success, pack.sendToModeler(true, jobName, printer.ModelerIP).PackStatus);
            string received = Assert.Single(standIn.Files("jobs"));
            Assert.Equal("tray1.cmb.gz", Path.GetFileName(received));
            // The file reaches the printer byte for byte as merged.
            Assert.Equal(File.ReadAllBytes(jobName), File.ReadAllBytes(received));
            // The download trace in the data folder must hold this tab-delimited field.
            Assert.Contains("\t5,I3\t", File.ReadAllText(Path.Combine(folder, ModelServerTypes.MSTrace.DownloadTraceFile)));
        }

        [Fact]
        public void SacrificialTowerGoesFrontRight()
        {
            Add(TestEnvironment.Job(folder, "a", 4, 4));
            CmbInfo first = pack._cmbList[0];
            var towerPath = new StringBuilder(200);
            // Builds a 102-layer tower from the first job's slice and layer settings. The engine
            // writes the tower's file path into the StringBuilder.
            Module1.makeSacrificeCMB(first.fullPath, 102, 0, first.sliceHeight, first.zFirstLayer, first.zSecondLayer, first.zShrink, first.firstLayerBeadArea, towerPath);

            // The tower is added as an ordinary job with partID 0, and the pack marks it as the
            // sacrificial part.
            Assert.Equal(PackErrorCode.Success, Add(towerPath.ToString(), 0).PackStatus);
            CmbInfo tower = pack._cmbList[1];
            Assert.True(tower.sacrificePart);
            Assert.Equal(102, tower.numLayers);
            // Row 1, column 2 of boundingBox is the maximum Z, which is the tower's top.
            Assert.Equal(0.01 * 100 + 0.02, tower.boundingBox[1, 2], 5);
            // The tower sits level in Y with the job's minimum corner and at least a gutter to its
            // right, inside the envelope.
            Assert.Equal(Box(0)[0, 1], Box(1)[0, 1], 5);
            Assert.True(Box(1)[0, 0] >= Box(0)[1, 0] + 0.2);
            Inside(Box(1), 10, 10);
        }

        [Fact]
        public void PrinterAndFileRefusals()
        {
            // Called directly, not through Add, so UnrestrictedPack is left as it was. An empty
            // path is refused as MissingCmb.
            Assert.Equal(PackErrorCode.MissingCmb, pack.AddModelToPack("", "", 1).PackStatus);
            // A missing file and a file of unreadable text both give ReadCMBFailed.
            Assert.Equal(PackErrorCode.ReadCMBFailed, Add(Path.Combine(folder, "none.cmb")).PackStatus);
            string garbage = Path.Combine(folder, "garbage.cmb");
            File.WriteAllText(garbage, "not a toolpath");
            Assert.Equal(PackErrorCode.ReadCMBFailed, Add(garbage).PackStatus);
            // The configure callback edits the job's header before it is written. Version 10 is
            // refused as FutureCMBVersion.
            Assert.Equal(PackErrorCode.FutureCMBVersion, Add(TestEnvironment.Job(folder, "future", 1, 1, c => c.Version = 10)).PackStatus);

            // A refused type reports both sides: what the pack needs (kona) and what the job holds
            // (lffs).
            PackCompatInfo other = Add(TestEnvironment.Job(folder, "lffs", 1, 1, c => c.MachineType = "lffs"));
            Assert.Equal(PackErrorCode.IncompatibleModeler, other.PackStatus);
            Assert.Equal("kona", other.ModelerPrereq);
            Assert.Equal("lffs", other.CMBActual);
            // With no printer IP, even a kona job is refused as IncompatibleModeler. The IP is put
            // back for the rest of the test.
            printer.ModelerIP = "";
            Assert.Equal(PackErrorCode.IncompatibleModeler, Add(TestEnvironment.Job(folder, "noprinter", 1, 1)).PackStatus);
            printer.ModelerIP = "127.0.0.40";

            // 10.5 is wider than the 10 inch envelope. CmbXSize reports the job's own width.
            PackCompatInfo large = Add(TestEnvironment.Job(folder, "large", 10.5, 2));
            Assert.Equal(PackErrorCode.PartLargerThanEnvelope, large.PackStatus);
            Assert.Equal(10.5, large.CmbXSize, 5);

            // The handler refuses only jobs whose build version is "old". It stays on this pack
            // for the rest of the test.
            pack.DisallowCmbPriorVersionEvent += version => version == "old";
            Assert.Equal(PackErrorCode.PriorSWVersion, Add(TestEnvironment.Job(folder, "old", 1, 1, c => c.BuildVersion = "old")).PackStatus);
            // None of the refused jobs was added.
            Assert.Equal(0, pack.PartCount());
        }

        [Fact]
        public void JobsMustMatchThePackSettings()
        {
            // After this first job, each job that differs from it in one setting is refused with
            // that setting's code.
            Add(TestEnvironment.Job(folder, "a", 1, 1));
            Assert.Equal(PackErrorCode.IncompatibleLayerResolution, Add(TestEnvironment.Job(folder, "slice", 1, 1, c => c.SliceHeight = 0.013)).PackStatus);
            Assert.Equal(PackErrorCode.IncompatiblePartMaterial, Add(TestEnvironment.Job(folder, "mat", 1, 1, c => c.PartMaterial = "ASA")).PackStatus);
            Assert.Equal(PackErrorCode.IncompatibleSupportMaterial, Add(TestEnvironment.Job(folder, "sup", 1, 1, c => c.SupportMaterial = "SR20")).PackStatus);
            Assert.Equal(PackErrorCode.IncompatiblePartTip, Add(TestEnvironment.Job(folder, "tip", 1, 1, c => c.PartTip = "T12")).PackStatus);
            PackCompatInfo tip = Add(TestEnvironment.Job(folder, "suptip", 1, 1, c => c.SupportTip = "T12"));
            Assert.Equal(PackErrorCode.IncompatibleSupportTip, tip.PackStatus);
            // The refusal reports the tip the pack needs, T10.
            Assert.Equal("T10", tip.CMBPrereq);
            // This printer type takes no build mode, so modes need not match.
            Assert.Equal(PackErrorCode.Success, Add(TestEnvironment.Job(folder, "mode", 1, 1, c => c.BuildMode = "draft")).PackStatus);

            // Empties the pack before the printer type changes.
            Dispose();
            // An lffs printer with a 36 by 24 envelope and a 0.5 gutter.
            Printer("lffs", 36, 24, 0.5);
            Func<CmbFile, CmbFile> lffs = c => { c.MachineType = "lffs"; c.PartTip = "T12"; c.SupportTip = "T12"; c.BuildMode = "fine"; return c; };
            // With only PC available, the job's own material is refused as UnavailableMaterial.
            // "ABS PC" lets the next job in.
            printer.Materials = "PC";
            Assert.Equal(PackErrorCode.UnavailableMaterial, Add(TestEnvironment.Job(folder, "abs", 1, 1, c => lffs(c))).PackStatus);
            printer.Materials = "ABS PC";
            Assert.Equal(PackErrorCode.Success, Add(TestEnvironment.Job(folder, "fine", 1, 1, c => lffs(c))).PackStatus);
            // On this printer type the build mode must match, so a draft job next to a fine one is
            // refused.
            Assert.Equal(PackErrorCode.IncompatibleBuildMode, Add(TestEnvironment.Job(folder, "draft", 1, 1, c => lffs(c).BuildMode = "draft")).PackStatus);
        }

        [Fact]
        public void OtherTypesOnlyWhereOptionsAndTheEngineAllowThem()
        {
            Printer("lffs", 36, 24, 0.5);
            printer.Materials = "ABS";
            // Builds a 1 by 1 job of the given type and part tip, always with support tip T12,
            // named from type and tip.
            Func<string, string, string> job = (type, tip) => TestEnvironment.Job(folder, type + tip, 1, 1, c => { c.MachineType = type; c.PartTip = tip; c.SupportTip = "T12"; });

            // Without AllowVT2Sharing, a 200mc job is refused on lffs.
            Assert.Equal(PackErrorCode.IncompatibleModeler, Add(job("200mc", "T12")).PackStatus);
            options.AllowVT2Sharing = true;
            PackCompatInfo shared = Add(job("200mc", "T12"));
            Assert.Equal(PackErrorCode.Success, shared.PackStatus);
            Assert.True(shared.TypeMismatchAllowed);
            Assert.Equal(PackErrorCode.IncompatiblePartTip, Add(job("200mc", "T10")).PackStatus);
            // Two sizes of one printer share jobs without the option.
            options.AllowVT2Sharing = false;
            Assert.Equal(PackErrorCode.Success, Add(job("mercury", "T12")).PackStatus);
        }

        [Fact]
        public void PlacementRefusals()
        {
            // A 7 by 10 job takes the full depth. If "wide" is placed beside it, 7 + 0.2 + 2.9 =
            // 10.1 is more than 10, while turned it needs 7 + 0.2 + 2 = 9.2.
            Add(TestEnvironment.Job(folder, "a", 7, 10));
            Assert.Equal(PackErrorCode.PartDoesNotFit, Add(TestEnvironment.Job(folder, "wide", 2.9, 2)).PackStatus);
            // With auto-rotate on, the same job is accepted at 90 degrees and fits.
            pack.AllowAutoRotate = true;
            Assert.Equal(PackErrorCode.Success, Add(TestEnvironment.Job(folder, "wide", 2.9, 2)).PackStatus);
            Assert.Equal(90, pack._cmbList[1].rotateAngle);
            Assert.Equal(PackErrorCode.Success, pack.jobFits(2));

            // Turning the 7 by 10 job is refused, and its angle stays 0.
            Assert.False(pack.doRotateModel("1", 90));
            Assert.Equal(0, pack._cmbList[0].rotateAngle);

            // Empties the pack and starts from one 0.5 by 0.5 job, so the count limit is reached
            // before space runs out.
            Dispose();
            Add(TestEnvironment.Job(folder, "small", 0.5, 0.5));
            pack.UnrestrictedPack = true;
            // Starts at 1 because the first job already counts toward MaxPackCount.
            for (int i = 1; i < PackMethod.MaxPackCount; i++)
                Assert.Equal(PackErrorCode.Success, pack.addModelToGrid(pack.DeepCopyCmb(pack._cmbList[0]), true).PackStatus);
            Assert.Equal(PackErrorCode.maxCount, pack.addModelToGrid(pack.DeepCopyCmb(pack._cmbList[0]), true).PackStatus);
        }

        [Fact]
        public void SendRefusals()
        {
            // The file's own extents are checked: MinX of -1 is refused as EnvelopeMinX, and 12
            // deep on the 10 deep tray as EnvelopeMaxY.
            string outside = TestEnvironment.Job(folder, "outside", 2, 2, c => { c.MinX = -1; c.MaxX = 1; });
            Assert.Equal(PackErrorCode.EnvelopeMinX, pack.sendToModeler(true, outside, "127.0.0.40").PackStatus);
            Assert.Equal(PackErrorCode.EnvelopeMaxY, pack.sendToModeler(true, TestEnvironment.Job(folder, "far", 2, 12), "127.0.0.40").PackStatus);

            string job = TestEnvironment.Job(folder, "a", 2, 2);
            // No printer answers at .41 yet, so the send is refused as UnableToConnect.
            Assert.Equal(PackErrorCode.UnableToConnect, pack.sendToModeler(true, job, "127.0.0.41").PackStatus);
            TestEnvironment.Printer("127.0.0.41", "kona", "S41", "printer2");
            File.Delete(job);
            Assert.Equal(PackErrorCode.PrintFailed, pack.sendToModeler(true, job, "127.0.0.41").PackStatus);
        }
    }
}
