/*
 * Checks the engine-facing lookups with no job loaded: printer profiles from PrinterInfo, reading
 * and writing the shared InsightAPI.API.Vars, checking a printer registered at a loopback address,
 * and reading back a CMB written by CmbFile. PrinterInfo.Initialize runs in the static
 * constructor, so every test here runs after it.
 */
using System;
using System.Linq;
using System.Net;
using Telnedex.Insight.Interop;
using Telnedex.Printers;
using Xunit;

namespace Telnedex.Tests
{
    public class EngineTests
    {
        /// <summary>
        /// A static constructor runs once, before the first instance is made, and xUnit makes an
        /// instance for each test, so Initialize precedes every test in this class.
        /// </summary>
        static EngineTests()
        {
            PrinterInfo.Initialize("TestProduct", "9.9");
        }

        [Fact]
        public void PrinterProfilesThroughPrinterInfo()
        {
            var types = PrinterInfo.PrinterTypeList;
            Assert.Contains(PrinterTypes.hana, types.Keys);
            Assert.Contains(PrinterTypes._200mc, types.Keys);
            BuildEnvelope envelope = PrinterInfo.GetBuildEnvelope(PrinterTypes.kona);
            Assert.Equal(10, envelope.Width);
            float defaultHeight;
            // The list and its default come back from one call. The default 0.010 must be one of
            // the three listed heights.
            var heights = PrinterInfo.GetSliceHeightList(PrinterTypes.kona, out defaultHeight);
            Assert.Equal(new[] { 0.007f, 0.010f, 0.013f }, heights.ToArray());
            Assert.Equal(0.010f, defaultHeight);
            SupportTypes defaultSupport;
            Assert.Contains(SupportTypes.surround, PrinterInfo.GetSupportTypeList(PrinterTypes.kona, out defaultSupport).Keys);
            Assert.Equal(SupportTypes.sparse, defaultSupport);
            PartInteriorStyles defaultInterior;
            Assert.Contains(PartInteriorStyles.semisparse, PrinterInfo.GetPartInteriorStyleList(PrinterTypes.hana, out defaultInterior).Keys);
            Assert.Equal(PartInteriorStyles.sparse, defaultInterior);
            // Assert.Throws matches the exact type, so only a plain Exception passes here, not a
            // subclass of it.
            Assert.Throws<Exception>(() => PrinterInfo.GetSupportTypeList(PrinterTypes.fox, out defaultSupport));
        }
        [Fact]
        public void VariablesReadAndWritten()
        {
            IInsightVars vars = InsightAPI.API.Vars;
            vars.PrinterType = PrinterTypes.kona;
            Assert.Equal(PrinterTypes.kona, vars.PrinterType);
            vars.SliceHeight = 0.007f;
            Assert.Equal(0.007f, vars.SliceHeight);
            // 0.02 is not among kona's heights 0.007, 0.010 and 0.013, so the setter rejects it.
            // The next line checks that a rejected set keeps the earlier value.
            Assert.Throws<ArgumentOutOfRangeException>(() => vars.SliceHeight = 0.02f);
            Assert.Equal(0.007f, vars.SliceHeight);
            vars.StlUnits = StlUnitStringTypes.Metric;
            Assert.Equal(StlUnitStringTypes.Metric, vars.StlUnits);
            Assert.Contains(StlUnitStringTypes.English, vars.StlUnitsList.Keys);
            vars.SupportType = SupportTypes.surround;
            Assert.Equal(SupportTypes.surround, vars.SupportType);
            vars.PartInteriorStyle = PartInteriorStyles.semisparse;
            Assert.Equal(PartInteriorStyles.semisparse, vars.PartInteriorStyle);
            vars.AutoCenterToolpath = false;
            Assert.False(vars.AutoCenterToolpath);
            vars.AutoCenterToolpath = true;
            Assert.True(vars.AutoCenterToolpath);
            // UserName is not set by the test, so it must come from Environment.UserName.
            Assert.Equal(Environment.UserName, vars.UserName);

            vars.CurrentPrinter = "printer1";
            Assert.Equal("printer1", vars.CurrentPrinter);
            // LastErrorMsg becomes the empty string rather than null.
            vars.ClearLastError();
            Assert.Equal("", vars.LastErrorMsg);
            // After ClearInterrupts, ProgressResult reads OK.
            vars.ClearInterrupts();
            Assert.Equal(ProgressResultStates.OK, vars.ProgressResult);
        }

        [Fact]
        public void PrinterCheckAtAnAddress()
        {
            // Registers a kona printer with serial S321 at this address. The lookups below reach
            // it by IP.
            TestEnvironment.Printer("127.0.0.21", "kona", "S321");
            PrinterTypes type;
            string serial;
            Assert.True(PrinterInfo.VerifyPrinter(IPAddress.Parse("127.0.0.21"), out type, out serial));
            Assert.Equal(PrinterTypes.kona, type);
            Assert.Equal("S321", serial);
            // No printer is registered at .22, so the check fails and the out type falls back to
            // UnknownPrinterType.
            Assert.False(InsightAPI.API.Printer.VerifyPrinter(IPAddress.Parse("127.0.0.22"), out type, out serial));
            Assert.Equal(PrinterTypes.UnknownPrinterType, type);

            // A printer of a type the engine does not know is not a good printer.
            TestEnvironment.Printer("127.0.0.23", "fox", "S322");
            Assert.False(InsightAPI.API.Printer.VerifyPrinter(IPAddress.Parse("127.0.0.23"), out type, out serial));
        }

        [Fact]
        public void CmbInfoFromTheEngine()
        {
            string path = System.IO.Path.Combine(TestEnvironment.NewFolder("cmb"), "part.cmb.gz");
            new CmbFile
            {
                MachineType = "200mc", PartMaterial = "ABS", SupportMaterial = "SR10", PartTip = "T12", SupportTip = "T12",
                SliceHeight = 0.01, PartVolume = 1.5, SupportVolume = 0.25, TimeEstimate = 3600, NumLayers = 100,
                MinX = 1, MinY = 2, MinZ = 0, MaxX = 3, MaxY = 5, MaxZ = 1, Comment = "a part", BuildMode = "normal",
                PackList = { "a.cmb", "b.cmb" },
            }.Write(path);

            string packString, comment, partMaterial, partTip, supportMaterial, supportTip, buildVersion, buildMode;
            PrinterTypes machineType;
            double sliceHeight, timeEstimate, partVolume, supportVolume;
            int major, minor, numContour, numPts, numLayers, errCode;
            double[,] box;
            int[] counts;
            float[][,] contours;
            InsightAPI.API.CMB.GetCmbInfo(path, out packString, out comment, out machineType, out partMaterial, out partTip,
                out supportMaterial, out supportTip, out buildVersion, out buildMode, out sliceHeight, out major, out minor,
                out timeEstimate, out partVolume, out supportVolume, out box, out numContour, out counts, out numPts,
                out contours, out numLayers, out errCode);
            Assert.Equal(PrinterTypes._200mc, machineType);
            // The two PackList names come back space-joined inside braces.
            Assert.Equal("{a.cmb b.cmb}", packString);
            Assert.Equal("a part", comment);
            Assert.Equal(new[] { "ABS", "T12", "SR10", "T12", "normal" }, new[] { partMaterial, partTip, supportMaterial, supportTip, buildMode });
            // The major number matches the 9 in the version string given to Initialize.
            Assert.Equal(9, major);
            Assert.Equal(3600, timeEstimate);
            Assert.Equal(1.5, partVolume, 5);
            // Row 0 is the min corner (MinX, MinY, MinZ) and row 1 is the max corner.
            Assert.Equal(new double[,] { { 1, 2, 0 }, { 3, 5, 1 } }, box);
            Assert.Equal(1, numContour);
            // With one contour, its point count is the whole numPts.
            Assert.Equal(numPts, counts[0]);
            // Point 2 of the contour has x = 3 and y = 5, the file's MaxX and MaxY.
            Assert.Equal(3f, contours[0][2, 0]);
            Assert.Equal(5f, contours[0][2, 1]);
            Assert.Equal(100, numLayers);
        }
    }
}
