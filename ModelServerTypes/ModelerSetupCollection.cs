using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Serialization;

namespace ModelServerTypes
{
    /// <summary>
    /// The printers of a modeler.setup file: an XML list of modelers. A missing file is an empty
    /// list; a file that cannot be read throws.
    /// </summary>
    public class ModelerSetupCollection : IDisposable
    {
        private static readonly XmlSerializer serializer = new XmlSerializer(typeof(List<Modeler>), new XmlRootAttribute("Modelers"));

        public ModelerSetupCollection(string modelerSetupFile)
        {
            ModelerList = new ModelersByName();
            if (File.Exists(modelerSetupFile))
            {
                using (Stream stream = File.OpenRead(modelerSetupFile))
                {
                    foreach (Modeler m in (List<Modeler>)serializer.Deserialize(stream))
                    {
                        ModelerList.Add(m);
                    }
                }
            }
        }

        public ModelersByName ModelerList { get; private set; }

        public IList<Modeler> ModelersIList
        {
            get { return ModelerList.Values; }
        }

        /// <summary>
        /// Writes the list, creating the file's folder when needed.
        /// </summary>
        public void SaveModelerList(string modelerSetupFile)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(modelerSetupFile)));
            using (Stream stream = File.Create(modelerSetupFile))
            {
                serializer.Serialize(stream, ModelerList.Values.ToList());
            }
        }

        /// <summary>
        /// Adds the other list's printers whose name and address are not in this list yet.
        /// </summary>
        public void MergeFrom(ModelerSetupCollection other)
        {
            foreach (Modeler m in other.ModelersIList)
            {
                if (!ModelerList.ContainsKey(m.Name) && !ModelersIList.Any(known => known.IPAddress == m.IPAddress))
                {
                    ModelerList.Add(m);
                }
            }
        }

        public void Dispose()
        {
            ModelerList.Clear();
        }
    }
}
