using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Text;
using System.Windows.Forms;
using commonnet;
using ModelServerTypes;
using PackingGrid;
using PrinterOptions;
using PrinterSelect;
using Telnedex.Insight.Interop;
using Xunit;

namespace Telnedex.Tests
{
    /// <summary>
    /// The rules of the packing tab's sibling controls that the tab itself does not reach: the
    /// grid's mouse selection and drag, and the printer and option changes that clear the pack.
    /// </summary>
    public class PackingControlsTests
    {
        private class Grid : PackingGridControl
        {
            public void Press(Point p) { OnMouseDown(new MouseEventArgs(MouseButtons.Left, 1, p.X, p.Y, 0)); }
            public void Drag(Point p) { OnMouseMove(new MouseEventArgs(MouseButtons.Left, 0, p.X, p.Y, 0)); }
            public void Release(Point p) { OnMouseUp(new MouseEventArgs(MouseButtons.Left, 1, p.X, p.Y, 0)); }
        }

        [Fact]
        public void GridSelectsByClickAndDragsTheSelectionInPixels()
        {
            var grid = new Grid();
            grid.printerDimensions(10, 10);
            grid.setEnvelopePixel(400);
            grid.SizingFactor = 40;
            var square = new List<PointF[]> { new[] { new PointF(-1, -1), new PointF(1, -1), new PointF(1, 1), new PointF(-1, 1) } };
            grid.drawPackModel(1, new PointF(80, 320), 2, square, false);
            grid.drawPackModel(2, new PointF(300, 300), 2, square, false);
            grid.selectGridNode("2", true);

            ArrayList selected = null;
            PointF? moved = null;
            PackingGridControl.GridSelectionChangedEventHandler onSelect = s => selected = s;
            PackingGridControl.SelectedPartsMovedEventHandler onMove = d => moved = d;
            PackingGridControl.GridSelectionChangedEvent += onSelect;
            PackingGridControl.SelectedPartsMovedEvent += onMove;
            try
            {
                grid.Press(new Point(100, 300));
                grid.Release(new Point(100, 300));
                Assert.Equal(new object[] { 1 }, selected.ToArray());
                Assert.Null(moved);

                grid.Press(new Point(90, 330));
                grid.Drag(new Point(110, 320));
                grid.Release(new Point(130, 310));
                Assert.Equal(new PointF(40, -20), moved);
                Assert.Equal(new PointF(120, 300), grid.findCurrentLocation(1));
                Assert.Equal(new PointF(300, 300), grid.findCurrentLocation(2));

                grid.allowDrop = false;
                moved = null;
                grid.Press(new Point(120, 300));
                grid.Drag(new Point(160, 300));
                grid.Release(new Point(160, 300));
                Assert.Null(moved);

                grid.Press(new Point(5, 5));
                Assert.Empty(selected);
                Assert.Equal(new PointF(-1, -1), grid.findCurrentLocation(3));
            }
            finally
            {
                PackingGridControl.GridSelectionChangedEvent -= onSelect;
                PackingGridControl.SelectedPartsMovedEvent -= onMove;
            }
        }

        [Fact]
        public void PrinterAndOptionChangesClearOnlyAPackTheyMakeIncompatible()
        {
            string dataDir = DuluthUtil.StrataDatadir;
            var engine = new StringBuilder(64);
            InsightInterop.doInsightCmd("set modelerType", engine, engine.Capacity);
            string engineType = engine.ToString();
            DuluthUtil.StrataDatadir = TestEnvironment.NewFolder("controls");
            var setup = new ModelerSetupCollection("");
            setup.ModelerList.Add(new Modeler { Name = "a", InternalModel = "kona", IPAddress = "127.0.0.61" });
            setup.ModelerList.Add(new Modeler { Name = "b", InternalModel = "kona", IPAddress = "127.0.0.62" });
            setup.ModelerList.Add(new Modeler { Name = "c", InternalModel = "hana", IPAddress = "127.0.0.63" });
            setup.SaveModelerList(Path.Combine(DuluthUtil.StrataDatadir, "modelers", "modeler.setup"));
            InsightInterop.doInsightCmd("setVar modelerType {kona}", null, 0);
            InsightInterop.doInsightCmd("setVar sliceHeight 0.010", null, 0);

            var printer = new ModelerInfo { ModelerName = "a" };
            printer.SetModelerType(null, "kona");
            var resolution = new LayerResolution();
            var subjects = new ArrayList { printer, new commonnet.DisplayUnits(), resolution };
            var select = new PrinterSelectControl();
            var options = new PrinterOptionsControl();
            select.ImportSubjects(subjects);
            options.ImportSubjects(subjects);
            var printers = (ComboBox)select.Controls["cbPrinter"];
            var heights = (ComboBox)options.Controls["cbLayerResolution"];

            int parts = 2, cleared = 0;
            double packHeight = 0.010;
            PrinterOptionsControl.PartsInPackEventHandler optionParts = () => parts;
            PrinterOptionsControl.PackCompatibleEventHandler optionCompatible = () => Math.Abs(double.Parse(resolution.layerResolution) - packHeight) < 1e-4;
            PrinterOptionsControl.ClearPackEventHandler optionClear = () => cleared++;
            PrinterSelectControl.PartsInPackEventHandler selectParts = () => parts;
            PrinterSelectControl.PackCompatibleEventHandler selectCompatible = () => Math.Abs(double.Parse(resolution.layerResolution) - packHeight) < 1e-4;
            PrinterSelectControl.ClearPackEventHandler selectClear = () => cleared++;
            PrinterOptionsControl.PartsInPackEvent += optionParts;
            PrinterOptionsControl.PackCompatibleEvent += optionCompatible;
            PrinterOptionsControl.ClearPackEvent += optionClear;
            PrinterSelectControl.PartsInPackEvent += selectParts;
            PrinterSelectControl.PackCompatibleEvent += selectCompatible;
            PrinterSelectControl.ClearPackEvent += selectClear;
            try
            {
                Assert.Equal(0, printers.SelectedIndex);
                Assert.Equal(new object[] { 0.007.ToString("0.000"), 0.010.ToString("0.000"), 0.013.ToString("0.000") }, new ArrayList(heights.Items).ToArray());
                Assert.Equal(0.010.ToString("0.000"), resolution.layerResolution);

                heights.SelectedIndex = 2;
                Assert.Equal(1, cleared);
                engine.Length = 0;
                InsightInterop.doInsightCmd("set sliceHeight", engine, engine.Capacity);
                Assert.Equal("0.013", engine.ToString());

                packHeight = 0.007;
                heights.SelectedIndex = 0;
                printers.SelectedIndex = 1;
                Assert.Equal(1, cleared);
                Assert.Equal("127.0.0.62", printer.ModelerIP);

                printers.SelectedIndex = 2;
                Assert.Equal(2, cleared);
                Assert.Equal("hana", printer.ModelerType);
                Assert.Equal(new object[] { 0.010.ToString("0.000") }, new ArrayList(heights.Items).ToArray());

                parts = 0;
                printers.SelectedIndex = 0;
                Assert.Equal(2, cleared);
            }
            finally
            {
                PrinterOptionsControl.PartsInPackEvent -= optionParts;
                PrinterOptionsControl.PackCompatibleEvent -= optionCompatible;
                PrinterOptionsControl.ClearPackEvent -= optionClear;
                PrinterSelectControl.PartsInPackEvent -= selectParts;
                PrinterSelectControl.PackCompatibleEvent -= selectCompatible;
                PrinterSelectControl.ClearPackEvent -= selectClear;
                DuluthUtil.StrataDatadir = dataDir;
                InsightInterop.doInsightCmd("setVar modelerType {" + engineType + "}", null, 0);
                InsightInterop.doInsightCmd("confirmModelerSetup dontCheck", null, 0);
            }
        }
    }
}
