// Part of the engine stand-in (see Engine.cs): the printer profiles it answers from, read from
// the embedded printers.profile.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Telnedex.Insight.Interop
{
    internal static class Profiles
    {
        private static readonly Dictionary<string, Dictionary<string, string>> sections = Load();

        private static Dictionary<string, Dictionary<string, string>> Load()
        {
            var result = new Dictionary<string, Dictionary<string, string>>();
            Dictionary<string, string> current = null;
            using (var reader = new StreamReader(typeof(Profiles).Assembly.GetManifestResourceStream("printers.profile")))
            {
                string line;
                while ((line = reader.ReadLine()) != null)
                {
                    line = line.Trim();
                    if (line.Length == 0 || line.StartsWith("#")) continue;
                    if (line.StartsWith("["))
                        result[line.Trim('[', ']')] = current = new Dictionary<string, string>();
                    else
                    {
                        int eq = line.IndexOf('=');
                        current[line.Substring(0, eq).Trim()] = line.Substring(eq + 1).Trim();
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// The printer types, in the order of the file.
        /// </summary>
        internal static IEnumerable<string> Types
        {
            get { return sections.Keys.Where(k => k != "global"); }
        }

        internal static bool IsType(string type)
        {
            return type != "global" && sections.ContainsKey(type);
        }

        /// <summary>
        /// A type's value of key, then the global one; null when neither has it.
        /// </summary>
        internal static string Value(string type, string key)
        {
            Dictionary<string, string> section;
            string value;
            if (sections.TryGetValue(type, out section) && section.TryGetValue(key, out value)) return value;
            if (sections["global"].TryGetValue(key, out value)) return value;
            return null;
        }

        internal static string[] List(string type, string key)
        {
            return (Value(type, key) ?? "").Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
        }
    }
}
