/*
 * Tests the general service and the shared service-layer rules: product registration with the
 * engines, unit lists, UI culture, launching the updater, saving and merging modeler setups,
 * material and tip matching, and cassette and job arithmetic. The engines keep process-wide state,
 * so every general service is built with the same product name and version that TestEnvironment
 * registers.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using ModelServerTypes;
using Telnedex.Insight.Interop;
using Telnedex.Jobs;
using Telnedex.ServiceLayer.General;
using Telnedex.ServiceTypes;
using Telnedex.ServiceTypes.General;
using Telnedex.ServiceTypes.PrinterStatus;
using Telnedex.Units;
using Xunit;

namespace Telnedex.Tests
{
    public class ServiceTests
    {
        // The engines start once per process, so every test registers the same product.
        private static GeneralService NewGeneralService()
        {
            return new GeneralService("TestProduct", "9.9");
        }

        [Fact]
        public void GeneralServiceRegistersTheProductForTheEngines()
        {
            NewGeneralService();
            // Building the service is enough for the engines' Vars to exist.
            Assert.NotNull(InsightAPI.API.Vars);
            var sb = new StringBuilder(512);
            // Reading back through interop into a 512-character buffer shows that the name and
            // version reached the engines; the same buffer is reused for both reads.
            InsightInterop.getInsightString("applicationName", sb, sb.Capacity);
            Assert.Equal("TestProduct", sb.ToString());
            InsightInterop.getInsightString("productVersion", sb, sb.Capacity);
            Assert.Equal("9.9", sb.ToString());
        }

        [Fact]
        public void GeneralServiceLists()
        {
            GeneralService service = NewGeneralService();
            // The display name "Metric" belongs to UnitSystems.SI, not to UnitSystems.Metric.
            Assert.Equal(new[] { "English", "Metric" }, service.GetDefaultUnitSystemList().Select(u => u.Name));
            Assert.Equal(new[] { UnitSystems.English, UnitSystems.SI }, service.GetDefaultUnitSystemList().Select(u => u.UnitSystem).ToArray());
            STLUnitInfo[] stlUnits = service.GetSTLUnitList().ToArray();
            Assert.Equal(new[] { "Inches", "Millimeters" }, stlUnits.Select(u => u.Name));
            Assert.Equal(1.0, stlUnits[0].STLUnitScale, 9);
            // The scale converts STL units to inches: 1 for inches, and 1/25.4 (about 0.03937) for
            // millimetres.
            Assert.Equal(1 / 25.4, stlUnits[1].STLUnitScale, 9);
        }

        [Fact]
        public void DesignGeneralServiceLists()
        {
            var service = new DesignGeneralService();
            // The design service calls the second system "SI" where the live service says
            // "Metric".
            Assert.Equal(new[] { "English", "SI" }, service.GetDefaultUnitSystemList().Select(u => u.Name));
            STLUnitInfo[] stlUnits = service.GetSTLUnitList().ToArray();
            Assert.Equal(new[] { "Inches", "Millimeters" }, stlUnits.Select(u => u.Name));
            Assert.Equal(1 / 25.4, stlUnits[1].STLUnitScale, 9);
        }

        [Fact]
        public void SetUICultureAppliesToJobProcessing()
        {
            NewGeneralService().SetUICulture(new CultureInfo("fr-FR"));
            // A culture set on the general service reaches the static JobProcessor.UICulture.
            Assert.Equal("fr-FR", JobProcessor.UICulture.Name);
        }

        [Fact]
        public void CheckForUpdatesStartsTheUpdater()
        {
            // The updater stand-in goes where the service looks for the updater.
            string brand = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), TelnedexApplication.FromProduct(TelnedexProducts.ModelWorks).Brand);
            string folder = Path.Combine(brand, "Check For Updates");
            // Whether the brand folder already existed decides the cleanup: only the folders this
            // test created are deleted.
            bool brandExisted = Directory.Exists(brand);
            string record = Path.Combine(folder, "started.txt");
            try
            {
                Directory.CreateDirectory(folder);
                File.Copy(Path.Combine(Path.GetDirectoryName(typeof(ServiceTests).Assembly.Location), "PWupdater.exe"), Path.Combine(folder, "PWupdater.exe"), true);
                GeneralService service = NewGeneralService();
                service.CheckForUpdates(true);
                // Waiting for the first line before the second call keeps the recorded arguments
                // in call order.
                WaitForLines(record, 1);
                service.CheckForUpdates(false);
                WaitForLines(record, 2);
                Assert.Equal(new[] { "/app /NOFOCUS", "/silent /NOFOCUS" }, File.ReadAllLines(record));
            }
            finally
            {
                Directory.Delete(brandExisted ? folder : brand, true);
            }
        }

        [Fact]
        public void ModelerSetupSavesLoadsAndMerges()
        {
            // The "modelers" subfolder is never created here, so a later successful load shows
            // that saving created it.
            string file = Path.Combine(TestEnvironment.NewFolder("setup"), "modelers", "modeler.setup");
            var setup = new ModelerSetupCollection(file);
            // A setup file that does not exist loads as an empty list.
            Assert.Empty(setup.ModelersIList);
            setup.ModelerList.Add(new Modeler { Name = "shop", InternalModel = "hana", IPAddress = "127.0.0.2", SerialNumber = "S2", UDN = "shop" });
            setup.ModelerList.Add(new Modeler { Name = "bench", InternalModel = "200mc", IPAddress = "127.0.0.3" });
            setup.SaveModelerList(file);

            var loaded = new ModelerSetupCollection(file);
            // ModelersIList is sorted by name, so "bench" comes before "shop" although it was
            // added later.
            Assert.Equal(new[] { "bench", "shop" }, loaded.ModelersIList.Select(m => m.Name));
            Modeler m2 = loaded.ModelerList.GetByIndex(1);
            // Index 1 after sorting is "shop". Location comes back as an empty string, and the
            // hana model shows as "uPrint".
            Assert.Equal(("hana", "127.0.0.2", "S2", "shop", "", "uPrint"), (m2.InternalModel, m2.IPAddress, m2.SerialNumber, m2.UDN, m2.Location, m2.ShortDisplayType));

            // A merge adds only printers whose name and address are both new.
            var other = new ModelerSetupCollection(Path.Combine(TestEnvironment.Root, "none.setup"));
            other.ModelerList.Add(new Modeler { Name = "shop", InternalModel = "hana", IPAddress = "127.0.0.9" });
            other.ModelerList.Add(new Modeler { Name = "copy", InternalModel = "hana", IPAddress = "127.0.0.3" });
            other.ModelerList.Add(new Modeler { Name = "new", InternalModel = "kona", IPAddress = "127.0.0.4" });
            loaded.MergeFrom(other);
            Assert.Equal(new[] { "bench", "new", "shop" }, loaded.ModelersIList.Select(m => m.Name));
            // The existing "shop" keeps its own address rather than taking the merged one.
            Assert.Equal("127.0.0.2", loaded.ModelerList["shop"].IPAddress);
        }

        [Fact]
        public void MachineAndJobMatchingRules()
        {
            // Material matching ignores case and spaces ("Model 1" matches "model1") and hyphens
            // ("SR-100" matches "sr100"). An empty machine support material does not match.
            Assert.True(ServiceLayerExtensions.MachineModelMaterialMatchesJobModelMaterial("Model 1", "model1"));
            Assert.False(ServiceLayerExtensions.MachineModelMaterialMatchesJobModelMaterial("ABS", "PC"));
            Assert.True(ServiceLayerExtensions.MachineSupportMaterialMatchesJobSupportMaterial("SR-100", "sr100"));
            Assert.False(ServiceLayerExtensions.MachineSupportMaterialMatchesJobSupportMaterial("", "SR30"));
            // The job's support tip may carry the support material after the 3-character tip.
            Assert.True(ServiceLayerExtensions.MachineSupportTipMatchesJobSupportTip("T12", "T12SR100"));
            Assert.True(ServiceLayerExtensions.MachineSupportTipMatchesJobSupportTip("T12SR30", "t12sr30"));
            Assert.False(ServiceLayerExtensions.MachineSupportTipMatchesJobSupportTip("T12", "T16SR100"));
            // "T120" is refused even though its first three characters are the machine's tip.
            Assert.False(ServiceLayerExtensions.MachineSupportTipMatchesJobSupportTip("T12", "T120"));
        }

        [Fact]
        public void CassetteAndJobRules()
        {
            // Spools are 1-based; the first half of the cassettes hold model material.
            var model = new CassetteItem(1, CassetteStatus.Active, 2);
            // Cassette 2 of 2 holds support material and cassette 1 holds model material. With 4
            // cassettes, numbers 1 and 2 are model and 3 and 4 are support.
            var support = new CassetteItem(2, CassetteStatus.Loaded, 2);
            Assert.Equal((0, MaterialTypes.Model), (model.Spool, model.MaterialType));
            Assert.Equal((1, MaterialTypes.Support), (support.Spool, support.MaterialType));
            Assert.Equal(MaterialTypes.Model, new CassetteItem(2, CassetteStatus.Loaded, 4).MaterialType);
            Assert.Equal(MaterialTypes.Support, new CassetteItem(3, CassetteStatus.Loaded, 4).MaterialType);

            // A cassette without material is not loaded; an emptied one is empty.
            support.ValidateStatus();
            // The support cassette has no name or material, so its Loaded status becomes
            // NotLoaded.
            Assert.Equal(CassetteStatus.NotLoaded, support.Status);
            model.Name = "ABS";
            model.RemainingMaterial = 12.5;
            model.ValidateStatus();
            Assert.Equal(CassetteStatus.Active, model.Status);
            model.RemainingMaterial = 0.0;
            model.ValidateStatus();
            // Remaining material of 0.0 turns the Active cassette Empty.
            Assert.Equal(CassetteStatus.Empty, model.Status);

            var job = new JobItem("part", DateTime.Now, 90, 10.0, 4.0, "T12", "T12SR100", "ABS", "SR100") { ModelMaterialConsumed = 2.5 };
            // Model remaining is 10.0 minus the 2.5 consumed, which is 7.5. No support has been
            // consumed, so its 4.0 stays whole.
            Assert.Equal(7.5, job.ModelMaterialRemaining);
            Assert.Equal(4.0, job.SupportMaterialRemaining);
        }

        private static void WaitForLines(string file, int lines)
        {
            var clock = Stopwatch.StartNew();
            // The file is polled every 100 ms for up to 30 seconds. On timeout the method returns
            // without error and leaves the failure to the caller's assertion.
            while (!(File.Exists(file) && File.ReadAllLines(file).Length >= lines) && clock.Elapsed < TimeSpan.FromSeconds(30))
            {
                Thread.Sleep(100);
            }
        }
    }
}
