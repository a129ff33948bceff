// Part of the status server stand-in (see Status.cs): the status file of one printer, a DataSet
// written as XML with its schema, so the reader gets typed columns back. What it reports comes
// from the printer stand-in: type, serial and name, and these optional printer.txt keys:
// state (default Idle), version, modelMaterial, supportMaterial, modelTip, supportTip,
// modelRemaining and supportRemaining (cubic inches left of a full cartridge, default full) and
// jobProgress (percent of the current job built, default 0).
// Each CMB file in the printer's jobs/ folder, oldest first, is a queued job; while the state is
// Building the first one is the current job instead.
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using Telnedex.Insight.Interop;

namespace ModelServer
{
    internal static class StatusFile
    {
        /// <summary>
        /// Cubic inches in a full cartridge.
        /// </summary>
        private const double Cartridge = 60.0;

        internal static void Write(PrinterStandIn printer, string path)
        {
            string type = printer.Setting("type");
            string state = Or(printer.Setting("state"), "Idle");
            string modelTip = printer.Setting("modelTip"), supportTip = printer.Setting("supportTip");
            string[] materials = { printer.Setting("modelMaterial"), printer.Setting("supportMaterial") };
            double[] remaining = { Amount(printer.Setting("modelRemaining")), Amount(printer.Setting("supportRemaining")) };
            List<KeyValuePair<string, CmbFile>> jobs = Jobs(printer);
            KeyValuePair<string, CmbFile> current = state == "Building" && jobs.Count > 0 ? jobs[0] : default(KeyValuePair<string, CmbFile>);
            if (current.Value != null) jobs.RemoveAt(0);
            double[] needed = current.Value == null ? new double[2] : new[] { current.Value.PartVolume, current.Value.SupportVolume };

            var ds = new DataSet("Status");
            Row(ds, "ExtractedStatus", "modelerState", state, "statusExplanation", "", "explanationType", "",
                "partName", current.Value == null ? "" : JobName(current.Key), "controllerVersion", printer.Setting("version"),
                "modelMatlRemainingSpool", Percent(remaining[0]), "supportMatlRemainingSpool", Percent(remaining[1]),
                "modelMatlRemainingPart", Percent(needed[0]), "supportMatlRemainingPart", Percent(needed[1]),
                "jobProgress", Or(printer.Setting("jobProgress"), "0"), "timeRemaining", current.Value == null ? "" : Hours(current.Value.TimeEstimate));
            Row(ds, "General", "modelerType", type, "serverTime", DateTime.Now, "partTip", modelTip, "supportTip", supportTip);
            Row(ds, type, "productSerialNumber", printer.Setting("serial"), "productVersion", printer.Setting("version"),
                "materials", string.Join(" ", materials.Where(m => m != "")));
            if (current.Value == null) Row(ds, "MachineStatusCurrentJob", "jobName", "");
            else Job(ds, "MachineStatusCurrentJob", current).SetField("thumbnail", current.Value.Thumbnail);
            for (int spool = 0; spool < 2; spool++)
            {
                Row(ds, "Cassette", "spool", (spool + 1).ToString(CultureInfo.InvariantCulture),
                    "status", materials[spool] == "" ? "Not Loaded" : state == "Building" ? "Active" : "Loaded",
                    "name", materials[spool], "initialMatl", (float)Cartridge, "remainingMatl", (float)remaining[spool],
                    "mfgDate", Directory.GetCreationTime(printer.Folder), "mfgLot", "",
                    "serialNumber", printer.Setting("serial") + "-" + (spool + 1));
            }
            foreach (KeyValuePair<string, CmbFile> job in jobs) Job(ds, "QueueItem", job);
            ds.WriteXml(path, XmlWriteMode.WriteSchema);
        }

        /// <summary>
        /// The readable CMB files of jobs/, oldest first, by path.
        /// </summary>
        private static List<KeyValuePair<string, CmbFile>> Jobs(PrinterStandIn printer)
        {
            var jobs = new List<KeyValuePair<string, CmbFile>>();
            foreach (string file in printer.Files("jobs").OrderBy(File.GetLastWriteTime))
            {
                try
                {
                    jobs.Add(new KeyValuePair<string, CmbFile>(file, CmbFile.Read(file)));
                }
                catch (Exception)
                {
                    // Not a CMB file: not a job.
                }
            }
            return jobs;
        }

        private static DataRow Job(DataSet ds, string table, KeyValuePair<string, CmbFile> job)
        {
            CmbFile cmb = job.Value;
            int owner = cmb.Comment.IndexOf("!!!!!", StringComparison.Ordinal);
            return Row(ds, table, "jobName", JobName(job.Key), "submitTime", File.GetLastWriteTime(job.Key),
                "estimatedBuildTime", Hours(cmb.TimeEstimate), "partTotalMatl", (float)cmb.PartVolume, "supportTotalMatl", (float)cmb.SupportVolume,
                "partMatlName", cmb.PartMaterial, "supportMatlName", cmb.SupportMaterial, "partTip", cmb.PartTip, "supportTip", cmb.SupportTip,
                "owner", owner < 0 ? "" : cmb.Comment.Substring(owner + 5), "pack", string.Join(" ", cmb.PackList), "comment", cmb.Comment,
                "partMinX", (float)cmb.MinX, "partMinY", (float)cmb.MinY, "partMinZ", (float)cmb.MinZ,
                "partMaxX", (float)cmb.MaxX, "partMaxY", (float)cmb.MaxY, "partMaxZ", (float)cmb.MaxZ);
        }

        /// <summary>
        /// Adds a row of (column, value) pairs; a column is created with its value's type.
        /// </summary>
        private static DataRow Row(DataSet ds, string table, params object[] pairs)
        {
            DataTable t = ds.Tables[table] ?? ds.Tables.Add(table);
            DataRow row = t.NewRow();
            for (int i = 0; i < pairs.Length; i += 2)
            {
                string column = (string)pairs[i];
                if (!t.Columns.Contains(column)) t.Columns.Add(column, pairs[i + 1].GetType());
                row[column] = pairs[i + 1];
            }
            t.Rows.Add(row);
            return row;
        }

        private static void SetField(this DataRow row, string column, object value)
        {
            if (!row.Table.Columns.Contains(column)) row.Table.Columns.Add(column, value.GetType());
            row[column] = value;
        }

        /// <summary>
        /// The file name without .cmb or .cmb.gz.
        /// </summary>
        private static string JobName(string path)
        {
            string name = Path.GetFileName(path);
            if (name.EndsWith(".gz", StringComparison.OrdinalIgnoreCase)) name = Path.GetFileNameWithoutExtension(name);
            return Path.GetFileNameWithoutExtension(name);
        }

        private static string Or(string value, string fallback)
        {
            return value == "" ? fallback : value;
        }

        private static double Amount(string value)
        {
            return value == "" ? Cartridge : double.Parse(value, CultureInfo.InvariantCulture);
        }

        private static float Percent(double cubicInches)
        {
            return (float)(100.0 * cubicInches / Cartridge);
        }

        /// <summary>
        /// Seconds as "h:mm".
        /// </summary>
        private static string Hours(double seconds)
        {
            TimeSpan t = TimeSpan.FromSeconds(seconds);
            return string.Format(CultureInfo.InvariantCulture, "{0}:{1:00}", (int)t.TotalHours, t.Minutes);
        }
    }
}
