// Stand-in for the printers (devices) the engines talk to. A printer "answers" at a loopback
// address when the folder named by the setting TELNEDEX_PRINTERS (an environment variable; by
// default <temp>/telnedex-printers) holds a folder named after that address with a
// printer.txt: "key = value" lines for type, serial, name, adminPassword and updatePassword.
// Files sent to it land in its jobs/ (CMB) and software/ (upgrades) folders; its config/ folder
// holds the configuration files it hands out. Any other address never answers.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;

namespace Telnedex.Insight.Interop
{
    public class PrinterStandIn
    {
        public static string Root
        {
            get
            {
                return Environment.GetEnvironmentVariable("TELNEDEX_PRINTERS")
                    ?? Path.Combine(Path.GetTempPath(), "telnedex-printers");
            }
        }

        public string Folder { get; private set; }
        public IDictionary<string, string> Settings { get; private set; }

        public string Setting(string key)
        {
            string value;
            return Settings.TryGetValue(key, out value) ? value : "";
        }

        /// <summary>
        /// The printer answering at an address, or null.
        /// </summary>
        public static PrinterStandIn At(string address)
        {
            IPAddress ip;
            if (!IPAddress.TryParse(address, out ip) || !IPAddress.IsLoopback(ip)) return null;
            string folder = Path.Combine(Root, ip.ToString());
            string file = Path.Combine(folder, "printer.txt");
            if (!File.Exists(file)) return null;
            var settings = new Dictionary<string, string>();
            foreach (string line in File.ReadAllLines(file))
            {
                int eq = line.IndexOf('=');
                if (eq > 0) settings[line.Substring(0, eq).Trim()] = line.Substring(eq + 1).Trim();
            }
            return new PrinterStandIn { Folder = folder, Settings = settings };
        }

        /// <summary>
        /// The printer of that name (or address), or null.
        /// </summary>
        public static PrinterStandIn Named(string name)
        {
            if (!Directory.Exists(Root)) return null;
            return Directory.GetDirectories(Root).Select(d => At(Path.GetFileName(d)))
                .FirstOrDefault(p => p != null && (p.Setting("name") == name || Path.GetFileName(p.Folder) == name));
        }

        /// <summary>
        /// Creates a printer answering at address; for tests and runs.
        /// </summary>
        public static PrinterStandIn Install(string address, string type, string serial, string name)
        {
            string folder = Path.Combine(Root, address);
            Directory.CreateDirectory(folder);
            File.WriteAllLines(Path.Combine(folder, "printer.txt"), new[]
            {
                "type = " + type, "serial = " + serial, "name = " + name,
                "adminPassword = admin-" + serial, "updatePassword = update-" + serial
            });
            return At(address);
        }

        /// <summary>
        /// Stores a file the printer received into one of its folders; returns the stored path.
        /// </summary>
        public string Receive(string kind, string sourcePath, string fileName)
        {
            string folder = Path.Combine(Folder, kind);
            Directory.CreateDirectory(folder);
            string target = Path.Combine(folder, fileName);
            File.Copy(sourcePath, target, true);
            return target;
        }

        /// <summary>
        /// The status lines the printer reports.
        /// </summary>
        public string[] Status()
        {
            return new[]
            {
                "-modelerName : {" + Setting("name") + "}",
                "-modelerType : " + Setting("type"),
                "-productSerialNumber : {" + Setting("serial") + "}",
            };
        }

        public string[] Files(string kind)
        {
            string folder = Path.Combine(Folder, kind);
            return Directory.Exists(folder) ? Directory.GetFiles(folder) : new string[0];
        }
    }
}
