using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Telnedex.ProcessingHistory
{
    /// <summary>
    /// This is a class for reading the 'printing history' information
    /// out of an XML file and into the memory.
    /// For this very first version, only the minimum fields we need are
    /// being read in.  We'll add more as needed in the future.
    /// </summary>
    [System.Serializable()]
    public class ProcHistPrintOperation 
        : IEquatable<ProcHistPrintOperation>
    {
        /// <summary>
        /// Every new record gets a fresh ID, so two default-constructed operations never compare
        /// equal. XmlSerializer also calls this constructor, and the ID read from the file then
        /// overwrites the generated one.
        /// </summary>
        public ProcHistPrintOperation()
        {
            // default constructor that sets up a dummy record
            HostPC = new ProcHistHostPC();
            this.Printer = new ProcHistPrinter();
            Parts = new List<ProcHistPart>();
            Packs = new List<ProcHistPack>();
            ID = Guid.NewGuid();
        }

        public Guid ID { get; set; }

        // App info
        public String AppName { get; set; }
        public String AppVersion { get; set; }
        // Operation info
        public DateTime PrintDateTime { get; set; }
        public String OperationResult { get; set; }
        public string ErrorString { get; set; }
        public string LastOperation { get; set; }
        public string LastOperationProgress { get; set; }
        public String Domain { get; set; }
        public String User { get; set; }

        #region Printer and build parameters
        public ProcHistPrinter Printer { get; set; }
        public String SupportStyle { get; set; }
        public String PartInteriorStyle { get; set; }

        // Build parameters
        public float SliceHeight { get; set; }
        public double GutterX { get; set; }
        public double GutterY { get; set; }
        #endregion Printer and build parameters

        // List of the files we were printing
        public List<ProcHistPart> Parts { get; set; }

        // List of the packs we printed
        public List<ProcHistPack> Packs { get; set; }

        // Host PC specs
        public ProcHistHostPC HostPC { get; set; }

        /// <summary>
        /// Opens the file with FileMode.Open, so a missing file throws here. The stream is closed
        /// even if deserialization throws.
        /// </summary>
        public static ProcHistPrintOperation ReadFromXML(string fullPath)
        {
            // create a serializer
            System.Xml.Serialization.XmlSerializer serializer = new System.Xml.Serialization.XmlSerializer(typeof(ProcHistPrintOperation));

            // open a stream
            using (Stream stream = new FileStream(fullPath, FileMode.Open))
            {
                // do the deserialization, without resolving DTDs or external entities
                var settings = new System.Xml.XmlReaderSettings { DtdProcessing = System.Xml.DtdProcessing.Prohibit, XmlResolver = null };
                // The reader forbids DTDs and resolves no external entities, so a history file cannot
                // pull in outside content while it is read.
                ProcHistPrintOperation phpo = (ProcHistPrintOperation)serializer.Deserialize(System.Xml.XmlReader.Create(stream, settings));

                // close the stream
                stream.Close();

                // return the data
                return phpo;
            }
        }

        /// <summary>
        /// Serializes this operation to the disk
        /// </summary>
        /// <param name="path"></param>
        /// <param name="debugPath"></param>
        /// <param name="doDebug"></param>
        public void SaveToXML(string path, string debugPath, bool doDebug)
        {
            try
            {
                System.Diagnostics.Trace.WriteLine("=> ProcHistPrintOperation.SaveToXML");

                // build the file name
                var now = System.DateTime.Now;
                // The file is named from the local time to the second, e.g. "240315-142907.xml".
                // Two saves within the same second write to the same name, and FileMode.Create
                // overwrites the first.
                var filePrefix = String.Format("{0:yyMMdd}-{0:HHmmss}", now);
                String fullPath = Path.Combine(path, filePrefix + ".xml");

                // write the normal xml file
                System.Xml.Serialization.XmlSerializer serializer = new System.Xml.Serialization.XmlSerializer(this.GetType());
                using (System.IO.Stream stream = new FileStream(fullPath, FileMode.Create, FileAccess.Write, FileShare.None))
                {
                    serializer.Serialize(stream, this);
                }

                // The plain XML is written before anonymizing, so it keeps the real names. Only
                // the debug copy is anonymized.
                if (doDebug)
                {
                    // create a debug file using encryption/obfuscation
                    string fullDebugPath = Path.Combine(debugPath, "Debug.dat");
                    // encrypt (key and IV placeholders; supply the real values)
                    byte[] key = new byte[32];
                    // The key is 32 bytes, which gives AES-256 with Rijndael's default 128-bit
                    // block. The IV must be 16 bytes to match that block size.
                    byte[] iv = new byte[16];

                    // anonymize before saving
                    AnonymizeYourself();

                    // now save
                    using (MemoryStream ms = new MemoryStream())
                    {
                        var rijndael = System.Security.Cryptography.Rijndael.Create();
                        using (System.Security.Cryptography.CryptoStream cs = new System.Security.Cryptography.CryptoStream(ms, rijndael.CreateEncryptor(key, iv), System.Security.Cryptography.CryptoStreamMode.Write))
                        {
                            // The order is serialize, then gzip, then encrypt, then base64.
                            // Anything reading Debug.dat must undo the steps in reverse order.
                            using (System.IO.Compression.GZipStream gs = new System.IO.Compression.GZipStream(cs, System.IO.Compression.CompressionMode.Compress))
                            {
                                serializer.Serialize(gs, this);
                            }//end of gzipstream
                        }//end of cryptostream
                        // ms is read only after the GZip and crypto streams are disposed.
                        // Disposing them flushes the last compressed block and the final padded
                        // cipher block; reading earlier would truncate the data.
                        byte[] result = ms.ToArray();
                        using (System.IO.StreamWriter sw = new System.IO.StreamWriter(fullDebugPath, false))
                        {
                            // encode and write as base64
                            sw.Write(Convert.ToBase64String(result));
                        }
                    }//end of memorystream
                }
                System.Diagnostics.Trace.WriteLine("<= ProcHistPrintOperation.SaveToXML");
            }
            catch (Exception ex)
            {
                // Every failure is only traced and never rethrown, so callers cannot tell a failed
                // save from a good one.
                System.Diagnostics.Trace.WriteLine(String.Format("*** Exception in ProcHistPrintOperation.SaveToXML for {0}. {1}",
                    path, ex.ToString()));
            }
        }

        #region Encryption/Decryption
        /// <summary>
        /// Each nested record anonymizes its own identifying fields. Printer, HostPC and every list
        /// element must be non-null, or this throws, and the outer catch in SaveToXML only traces
        /// it.
        /// </summary>
        private void AnonymizeYourself()
        {
            Domain = DbgEncrypt.Encrypt(Domain, true);
            User = DbgEncrypt.Encrypt(User, true);
            // anonymize printer ids
            this.Printer.AnonymizeYourself();
            // anonymize the participants
            foreach(ProcHistPart php in Parts)
            {
                php.AnonymizeYourself();
            }
            foreach (var php in Packs)
            {
                php.AnonymizeYourself();
            }
            HostPC.AnonymizeYourself();
        }
        #endregion Encryption/Decryption        

        #region Equals and GetHashCode implementation
        /// <summary>
        /// Every field takes part in the comparison. Printer and HostPC use their == operators, and
        /// the lists use element-wise SequenceEqual in order. A null Parts or Packs list on this
        /// side throws.
        /// </summary>
        public bool Equals(ProcHistPrintOperation other)
        {
            if (ReferenceEquals(other, null))
                return false;
            bool result;
            result = (ID == other.ID &&
                AppName == other.AppName &&
                AppVersion == other.AppVersion &&
                PrintDateTime == other.PrintDateTime &&
                OperationResult == other.OperationResult &&
                ErrorString == other.ErrorString &&
                LastOperation == other.LastOperation &&
                LastOperationProgress == other.LastOperationProgress &&
                Domain == other.Domain &&
                User == other.User &&
                this.Printer == other.Printer &&
                SupportStyle == other.SupportStyle &&
                PartInteriorStyle == other.PartInteriorStyle &&
                SliceHeight == other.SliceHeight &&
                GutterX == other.GutterX &&
                GutterY == other.GutterY &&

                // now test the list of parts
                Parts.SequenceEqual<ProcHistPart>(other.Parts) &&
                Packs.SequenceEqual<ProcHistPack>(other.Packs) &&
                HostPC == other.HostPC
                );

            return result;
        }
        public override bool Equals(object obj)
        {
            return Equals(obj as ProcHistPrintOperation);
        }
        public static bool operator ==(ProcHistPrintOperation phpo1, ProcHistPrintOperation phpo2)
        {
            if (ReferenceEquals(phpo1, null))
            {
                if (ReferenceEquals(phpo2, null))
                    return true;
                return false;
            }
            return phpo1.Equals(phpo2);
        }
        public static bool operator !=(ProcHistPrintOperation phpo1, ProcHistPrintOperation phpo2)
        {
            return !(phpo1 == phpo2);
        }
        /// <summary>
        /// This is the reference-based hash, so two instances that are Equals can still hash
        /// differently. Do not use these objects as keys in hashed collections.
        /// </summary>
        public override int GetHashCode()
        {
            return base.GetHashCode();
        }
        #endregion Equals and GetHashCode implementation
    }
}
