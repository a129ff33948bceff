// Part of the engine stand-in (see Engine.cs): start-up, variables, printer profiles and the
// printer check.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Telnedex.Insight.Interop
{
    internal partial class Engine
    {
        partial void InitJob();
        partial void InitPack();

        /// <summary>
        /// The main call: the product and version come from the environment variables the caller
        /// set (STRATAPROD, STRATAVER).
        /// </summary>
        internal void Start(string[] argv)
        {
            this["productName"] = Environment.GetEnvironmentVariable("STRATAPROD") ?? "";
            this["productVersion"] = Environment.GetEnvironmentVariable("STRATAVER") ?? "";
            int app = Array.IndexOf(argv, "-applicationName");
            if (app >= 0 && app + 1 < argv.Length) this["applicationName"] = argv[app + 1];
        }

        private string CurrentType
        {
            get { return this["modelerType"]; }
        }

        private void InitInsight()
        {
            foreach (string v in new[] { "lastErrorMsg", "unmHiddenCmdErrMsg", "unmExceptionMsg", "lastMessage" }) this[v] = "";
            this["modelerType"] = Profiles.Types.First();
            this["userName"] = Environment.UserName;
            this["calledByLauncher"] = "false";
            this["checkStlSize"] = "false";
            this["autoSilentStlUnits"] = "false";
            this["autoCenterToolpath"] = "true";
            this["autoMinWall"] = "false";
            this["doSectionAfterSlicing"] = "false";
            this["defaultStlUnits"] = "AutoDetect";
            this["progressResult"] = "ok";
            ApplyType();

            commands["confirmModelerSetup"] = a =>
            {
                if (!Profiles.IsType(CurrentType)) return Fail("unknown modeler type \"" + CurrentType + "\"");
                ApplyType();
                return "ok";
            };
            commands["updateSupportTypes"] = a => { ApplyType(); return ""; };
            commands["vardata"] = a =>
            {
                if (a[1] == "modelerType" && a[2] == "-modes")
                    return string.Join(" ", Profiles.Types.Select(t => t + " {" + Profiles.Value(t, "name") + "}"));
                return Profiles.Value(CurrentType, a[1] + "." + a[2].TrimStart('-')) ?? Fail("no " + a[2] + " for " + a[1]);
            };
            commands["getPossibleValuesList"] = a => Profiles.Value(CurrentType, a[1] + ".values") ?? Fail("no values for " + a[1]);
            commands["interruptShow"] = a => { Interrupt(); return ""; };
            InitJob();
            InitPack();
        }

        /// <summary>
        /// Settles the per-type settings on the current type: a slice height, support style or
        /// interior style the type does not offer becomes the type's default.
        /// </summary>
        private void ApplyType()
        {
            string type = CurrentType;
            double height;
            string[] heights = Profiles.List(type, "sliceHeight.values");
            if (!double.TryParse(this["sliceHeight"], System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out height)
                || !heights.Any(h => Math.Abs(Dbl(h) - height) < 1e-6))
                this["sliceHeight"] = Profiles.Value(type, "sliceHeight.default");
            foreach (string name in new[] { "supportType", "partInteriorStyle" })
            {
                List<string> modes = Words(Profiles.Value(type, name + ".modes") ?? "");
                bool offered = false;
                for (int i = 0; i < modes.Count; i += 2) offered |= modes[i] == this[name];
                if (!offered) this[name] = Profiles.Value(type, name + ".default");
            }
        }

        private void InitSpdq()
        {
            string temp = Path.Combine(Path.GetTempPath(), "telnedex-spdq-" + System.Diagnostics.Process.GetCurrentProcess().Id);
            Directory.CreateDirectory(temp);
            this["tempFileDir"] = temp.Replace('\\', '/').TrimEnd('/');
            this["userName"] = Environment.UserName;
            this["currentModeler"] = "";
            commands["makeConnection"] = a => PrinterStandIn.At(a[1]) == null ? "error: no printer at " + a[1] : "";
            commands["setPingTimeout"] = a => "";
            commands["establishConnection"] = a => "";
            commands["currentModelerChanged"] = a => "";
            commands["interruptSpdq"] = a => { Interrupt(); return ""; };
            commands["getStatus"] = a =>
            {
                PrinterStandIn printer = PrinterStandIn.At(a[1]);
                if (printer == null) return "error: no printer answers at " + a[1];
                File.WriteAllLines(a[2], printer.Status());
                return "";
            };
            commands["cleanupTempFiles"] = a =>
            {
                foreach (string f in Directory.GetFiles(this["tempFileDir"])) File.Delete(f);
                return "";
            };
            commands["cleanupTempDir"] = commands["cleanupTempFiles"];
            InitJob();
            InitPack();
        }

        private void InitAdmin()
        {
            this["currentModeler"] = "";
            commands["setVar"] = a =>
            {
                this[VarName(a[1])] = a.Length > 2 ? a[2] : "";
                PrinterStandIn printer = PrinterStandIn.Named(this["currentModeler"]);
                this["serverPassword"] = printer == null ? "" : printer.Setting("updatePassword");
                return "";
            };
            commands["establishConnection"] = a => "";
            commands["getAdminModelerState"] = a => PrinterStandIn.Named(this["currentModeler"]) == null ? "error: no printer" : "idle";
            commands["getAdminPassword"] = a =>
            {
                PrinterStandIn printer = PrinterStandIn.Named(this["currentModeler"]);
                return printer == null ? "" : printer.Setting("adminPassword");
            };
            commands["interruptAdmin"] = a => { Interrupt(); return ""; };
            InitJob();
        }
    }
}
