using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using Telnedex.Insight.Interop;
using Telnedex.ServiceLayer.General;

namespace PrinterPackingApp
{
    public static class Program
    {
        public const string Product = "PrinterPacking";
        public const string Version = "1.0";

        /// <summary>
        /// Starts the engines the way the service layer does, so both families share one engine,
        /// then opens the main window for the printer named in the settings file (the first
        /// argument, or printer.settings beside the program).
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            string settingsFile = args.Length > 0 ? args[0] : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "printer.settings");
            Dictionary<string, string> settings = ReadSettings(settingsFile);
            new GeneralService(Product, Version);
            IInsightAPI engines = InsightAPI.API;
            Application.EnableVisualStyles();
            Application.Run(new MainWindow(settings));
        }

        /// <summary>
        /// "key = value" lines; lines starting with # are comments.
        /// </summary>
        public static Dictionary<string, string> ReadSettings(string file)
        {
            var settings = new Dictionary<string, string>();
            foreach (string line in File.ReadAllLines(file))
            {
                int eq = line.IndexOf('=');
                if (eq > 0 && !line.TrimStart().StartsWith("#"))
                    settings[line.Substring(0, eq).Trim()] = line.Substring(eq + 1).Trim();
            }
            return settings;
        }
    }
}
