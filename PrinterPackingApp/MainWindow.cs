using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using System.Windows.Forms;
using ButtonPanel;
using commonnet;
using ModelServerTypes;
using PrinterOptions;
using PrinterPacking;
using PrinterSelect;
using Telnedex;
using Telnedex.Insight.Interop;
using Telnedex.Units;

namespace PrinterPackingApp
{
    /// <summary>
    /// The program's main window: the command buttons with the printer and layer resolution
    /// choices, the packing tab and the status bar.
    /// </summary>
    public class MainWindow : Form
    {
        private readonly ButtonPanelControl buttons;
        private readonly PrinterSelectControl printerSelect = new PrinterSelectControl();
        private readonly PrinterOptionsControl printerOptions = new PrinterOptionsControl();
        private readonly TabControl tabs;
        private readonly DuluthStatusBar statusBar;
        private readonly ModelerInfo modelerInfo = new ModelerInfo();
        private readonly commonnet.DisplayUnits displayUnits = new commonnet.DisplayUnits();
        private readonly LayerResolution layerResolution = new LayerResolution();

        public MainWindow(Dictionary<string, string> settings)
        {
            Text = "Printer Packing";
            ClientSize = new Size(1000, 720);
            KeyPreview = true;

            PackingControl = new PrinterPackingControl { Dock = DockStyle.Fill };
            var packingTab = new TabPage("Packing");
            // Added once the window is laid out: grown from its own size, never shrunk below it,
            // the tab keeps its anchored layout under Mono.
            Load += (s, e) => packingTab.Controls.Add(PackingControl);
            tabs = new TabControl { Dock = DockStyle.Fill };
            tabs.TabPages.Add(packingTab);
            buttons = new ButtonPanelControl { Context = CommandContext.PackingTab };
            var commands = new FlowLayoutPanel { Dock = DockStyle.Top, Height = 34, WrapContents = false };
            commands.Controls.AddRange(new Control[] { buttons, printerSelect, printerOptions });
            statusBar = new DuluthStatusBar();
            Controls.Add(tabs);
            Controls.Add(commands);
            Controls.Add(statusBar);

            modelerInfo.ModelerName = settings["name"];
            modelerInfo.ModelerIP = settings["address"];
            string materials;
            if (settings.TryGetValue("materials", out materials)) modelerInfo.Materials = materials;
            string units;
            displayUnits.SetUnits(this, settings.TryGetValue("units", out units) && units == "Metric" ? UnitSystems.Metric : UnitSystems.USA);
            AddToPrinterList(settings);
            var subjects = new ArrayList { modelerInfo, displayUnits, layerResolution, new RandDOptions(), new ModelerStatusData() };
            PackingControl.ImportSubjects(subjects);
            printerSelect.ImportSubjects(subjects);
            printerOptions.ImportSubjects(subjects);
            printerOptions.LayerResolutionChosen += (s, e) => buttons.updateButtons();
            PackingControl.AddToScheduleEvent += AddToSchedule;
            RestorePackingSettings();

            // The engine works for the printer's type, at its layer height; the tab then reads
            // the envelope and gutters.
            InsightAPI.API.Vars.PrinterType = PrinterTypesExtensions.Parse(settings["type"]);
            layerResolution.layerResolution = displayUnits.LengthToDisplayUnits(InsightAPI.API.Vars.SliceHeight).ToString();
            modelerInfo.SetModelerType(this, settings["type"]);
            FormClosing += (s, e) => SavePackingSettings();
        }

        public PrinterPackingControl PackingControl { get; private set; }

        /// <summary>
        /// The printer the settings name joins the program's printer list (its modeler.setup),
        /// which the printer choice offers, when the list does not hold it yet.
        /// </summary>
        private static void AddToPrinterList(Dictionary<string, string> settings)
        {
            string setupFile = Path.Combine(DuluthUtil.StrataDatadir, "modelers", "modeler.setup");
            using (var setup = new ModelerSetupCollection(setupFile))
            {
                if (setup.ModelerList.ContainsKey(settings["name"])) return;
                setup.ModelerList.Add(new Modeler { Name = settings["name"], InternalModel = settings["type"], IPAddress = settings["address"] });
                setup.SaveModelerList(setupFile);
            }
        }

        /// <summary>
        /// The merged pack the tab schedules; the program has no schedule of its own to add it to,
        /// so it tells where the file is.
        /// </summary>
        private void AddToSchedule(string cmbPath)
        {
            DuluthStatusBar.SetStatusText("Scheduled: " + cmbPath, StatusMsgType.status);
        }

        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            return PackingControl.ProcessAccelKey(ref msg, keyData) || base.ProcessCmdKey(ref msg, keyData);
        }

        private static string SettingsFile
        {
            get { return Path.Combine(DuluthUtil.StrataDatadir, "PrinterPacking.settings"); }
        }

        private void RestorePackingSettings()
        {
            if (!File.Exists(SettingsFile)) return;
            using (FileStream fs = File.OpenRead(SettingsFile))
                PackingControl.RestoreSettings(new BinaryFormatter(), fs);
        }

        private void SavePackingSettings()
        {
            Directory.CreateDirectory(DuluthUtil.StrataDatadir);
            using (FileStream fs = File.Create(SettingsFile))
                PackingControl.SaveSettings(new BinaryFormatter(), fs);
        }
    }
}
