/*
 * Holds two XML-serializable records for the processing history: a processed part file and the
 * specs of the host PC. Populate fills the host record from Environment, WMI queries, DNS and the
 * current cultures. Each class has a step that passes its identifying strings through
 * DbgEncrypt.Encrypt and leaves the other fields unchanged. Value equality compares every stored
 * property, the == operators route through Equals with null handling, and GetHashCode hashes only
 * a subset of the compared fields, which changes when those fields are re-encrypted.
 */
#region Using Directives

using System;
using System.Management;
using System.Xml.Serialization;
using System.Linq;

#endregion

namespace Telnedex.ProcessingHistory
{
    /// <summary>
    /// A part (file) that was processed, as stored in the 'printing history'.
    /// </summary>
    [Serializable()]
    public class ProcHistPart : IEquatable<ProcHistPart>
    {
        /// <summary>
        /// XmlSerializer needs a public parameterless constructor to rebuild a part; every property
        /// starts at its default.
        /// </summary>
        public ProcHistPart()
        {
            //-- left intentionally blank
        }

        public string Name { get; set; }
        public string FileType { get; set; }
        public string FullPath { get; set; }
        public double STLSizeX { get; set; }
        public double STLSizeY { get; set; }
        public double STLSizeZ { get; set; }
        public double STLScale { get; set; }
        public int VertexCount { get; set; }
        public double OrientX { get; set; }
        public double OrientY { get; set; }
        public double OrientZ { get; set; }
        public int OrientationChoice { get; set; }
        public double STLUnitScale { get; set; }
        public int NumCopies { get; set; }

        /// <summary>
        /// Only Name and FullPath change. Both feed Equals and GetHashCode, so afterwards the part
        /// no longer equals an unchanged copy, and it must not be a key in a hashed collection when
        /// this runs.
        /// </summary>
        public void AnonymizeYourself()
        {
            // don't anonymize the FileType field because it's part of the stats we
            // will collect
            Name = DbgEncrypt.Encrypt(Name, true);
            FullPath = DbgEncrypt.Encrypt(FullPath, true);
        }

        #region Equals and GetHashCode implementation
        /// <summary>
        /// Every property is compared with plain ==, doubles included, so a part whose double holds
        /// NaN is not equal even to itself through this method.
        /// </summary>
        public bool Equals(ProcHistPart other)
        {
            if (ReferenceEquals(other, null))
                return false;

            bool result = (Name == other.Name &&
                FileType == other.FileType &&
                FullPath == other.FullPath &&
                STLSizeX == other.STLSizeX &&
                STLSizeY == other.STLSizeY &&
                STLSizeZ == other.STLSizeZ &&
                STLScale == other.STLScale &&
                VertexCount == other.VertexCount &&
                OrientX == other.OrientX &&
                OrientY == other.OrientY &&
                OrientZ == other.OrientZ &&
                OrientationChoice == other.OrientationChoice &&
                STLUnitScale == other.STLUnitScale &&
                NumCopies == other.NumCopies
                );

            return result;
        }
        public override bool Equals(object obj)
        {
            return Equals(obj as ProcHistPart);
        }
        /// <summary>
        /// Both null gives true and only the left null gives false; otherwise Equals handles a null
        /// right side by returning false.
        /// </summary>
        public static bool operator ==(ProcHistPart php1, ProcHistPart php2)
        {
            if (ReferenceEquals(php1, null))
            {
                if (ReferenceEquals(php2, null))
                    return true;
                return false;
            }
            return php1.Equals(php2);
        }
        public static bool operator !=(ProcHistPart php1, ProcHistPart php2)
        {
            return !(php1 == php2);
        }
        /// <summary>
        /// Hashes the name and path that Equals compares, so value-equal parts hash alike.
        /// </summary>
        public override int GetHashCode()
        {
            // Null strings hash as "", so a part with both fields null hashes to 0, as does any
            // part whose Name equals its FullPath, because x ^ x is 0.
            return (Name ?? "").GetHashCode() ^ (FullPath ?? "").GetHashCode();
        }
        #endregion Equals and GetHashCode implementation
    }

    /// <summary>
    /// Specs of the host PC, as stored in the 'printing history'.
    /// </summary>
    [Serializable()]
    public class ProcHistHostPC : IEquatable<ProcHistHostPC>
    {
        /// <summary>
        /// Kept for XmlSerializer; numbers stay 0 and strings stay null until Populate runs.
        /// </summary>
        public ProcHistHostPC()
        {
            //-- left intentionally blank
        }

        /// <summary>
        /// Machine name of the host PC
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// True if the host pc is 64-bit OS, false otherwise
        /// </summary>
        public bool Is64BitOS { get; set; }

        /// <summary>
        /// Name of company / brand of the cpu, e.g. GenuineIntel
        /// </summary>
        public string ProcessorManufacturer { get; set; }

        /// <summary>
        /// Family name of CPU e.g. Intel Core 2 DUO CPU
        /// </summary>
        public string ProcessorName { get; set; }

        /// <summary>
        /// Number of logical processors on this PC
        /// </summary>
        public int ProcessorCount { get; set; }

        /// <summary>
        /// Max Clock Speed in MHz e.g. 2992 is 3 GHz, 1200 is 1.2 GHz, etc.
        /// </summary>
        public UInt32 ClockSpeed { get; set; }

        public string Description { get; set; }

        public string Model { get; set; }

        public string SystemType { get; set; }

        /// <summary>
        /// Holds megabytes, not bytes, once Populate has run.
        /// </summary>
        public UInt64 PhysicalMemory { get; set; }

        /// <summary>
        /// Holds the first IPv4 address found; it stays null on a host with no IPv4 address.
        /// </summary>
        public string IPAddress { get; set; }

        public string OSVersionLong { get; set; }

        public string OSVersion { get; set; }

        public string OSServicePack { get; set; }
        
        public string CurrentUICulture { get; set; }

        public string CurrentCulture { get; set; }

        public string VideoCard { get; set; }

        public UInt32 GraphicsRAM { get; set; }

        public UInt32 HorizResolution { get; set; }

        public UInt32 VertResolution { get; set; }

        public UInt32 BitsPerPixel { get; set; }

        /// <summary>
        /// Only the machine name changes; hardware, OS, network address and culture fields are
        /// stored as read.
        /// </summary>
        public void AnonymizeYourself()
        {
            // anonymize the machine name
            Name = DbgEncrypt.Encrypt(Name, true);
        }

        /// <summary>
        /// Name must be set first, because the WMI object path below is built from it.
        /// </summary>
        public void Populate()
        {
            Name = System.Environment.MachineName;
            Is64BitOS = System.Environment.Is64BitOperatingSystem;
            ProcessorCount = System.Environment.ProcessorCount;

            // Win32_ComputerSystem is keyed by the NetBIOS name, which Name holds; the DNS host name
            // can differ from it.
            using (ManagementObject myWin32Comp = new ManagementObject("Win32_ComputerSystem.Name=\"" + Name + "\""))
            {
                // This query is outside the try further down, so a WMI failure here throws out of
                // Populate and leaves every later field unset.
                Model = (string)myWin32Comp["Model"];
                SystemType = (string)myWin32Comp["SystemType"];
                // Bytes are divided by 1024 twice with integer division to give MiB: 17179869184
                // bytes gives 16384.
                PhysicalMemory = (UInt64)myWin32Comp["TotalPhysicalMemory"]/1024/1024;
            }

            #region Get IP Address
            // An empty host name asks DNS for the addresses of the local machine.
            var ipaddresses = System.Net.Dns.GetHostAddresses("");
            if ((ipaddresses != null) && (ipaddresses.Count() >= 1))
            {
                for (int i = 0; i < ipaddresses.Count(); i++)
                {
                    // IPv6 entries are skipped, and the loop stops at the first IPv4 address.
                    if (ipaddresses[i].AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork)
                    {
                        IPAddress = ipaddresses[i].ToString();
                        break;
                    }
                }
            }
#endregion Get IP Address

            OSVersionLong = Environment.OSVersion.ToString();
            var os = Environment.OSVersion;
            Version version = os.Version;
            // Keeps only major, minor and build numbers, for example 10.0.19045, and drops the
            // revision that OSVersionLong still has.
            OSVersion = string.Format("{0}.{1}.{2}", version.Major, version.Minor, version.Build);
            OSServicePack = os.ServicePack;

            // Culture names take the form "en-US".
            CurrentUICulture = System.Globalization.CultureInfo.CurrentUICulture.ToString();
            CurrentCulture = System.Globalization.CultureInfo.CurrentCulture.ToString();

            #region Get Video Card Info
            // One try covers both the video and the CPU queries, so a failure in either stops all
            // later assignments; values already set are kept and the rest stay at their defaults.
            try
            {
                // Get video card info
                // With several adapters or CPUs, each one overwrites the fields, so the last
                // instance returned wins.
                using (ManagementClass mc = new ManagementClass("Win32_VideoController"))
                using (ManagementObjectCollection videoControllers = mc.GetInstances())
                foreach (ManagementObject o in videoControllers)
                {
                    // A property that WMI reports as null is skipped, so an earlier instance's
                    // value stays in place.
                    if (o["Name"] != null)
                    {
                        VideoCard = (string)o["Name"];
                    }
                    if (o["AdapterRAM"] != null)
                    {
                        // Integer division to MiB: an AdapterRAM of 4294967295 gives 4194303 and
                        // then 4095.
                        GraphicsRAM = (UInt32)o["AdapterRAM"] / 1024 / 1024;
                    }
                    if (o["CurrentHorizontalResolution"] != null)
                    {
                        HorizResolution = (UInt32)o["CurrentHorizontalResolution"];
                    }
                    if (o["CurrentVerticalResolution"] != null)
                    {
                        VertResolution = (UInt32)o["CurrentVerticalResolution"];
                    }
                    if (o["CurrentBitsPerPixel"] != null)
                    {
                        BitsPerPixel = (UInt32)o["CurrentBitsPerPixel"];
                    }
                }

            #endregion Get Video Card Info

                #region Get CPU Info
                // As with the video adapters, on a machine with several processor instances the
                // last one returned sets the CPU fields.
                using (ManagementClass cpuClass = new ManagementClass("Win32_Processor"))
                {
                    using (ManagementObjectCollection moc = cpuClass.GetInstances())
                    foreach (ManagementObject mo in moc)
                    {
                        if (mo["Description"] != null)
                        {
                            Description = (string)mo["Description"];
                        }
                        if (mo["MaxClockSpeed"] != null)
                        {
                            // MaxClockSpeed is in MHz.
                            ClockSpeed = (UInt32)mo["MaxClockSpeed"];
                        }
                        if (mo["Name"] != null)
                        {
                            ProcessorName = (string)mo["Name"];
                        }
                        if (mo["Manufacturer"] != null)
                        {
                            ProcessorManufacturer = (string)mo["Manufacturer"];
                        }
                    }
                }
                #endregion Get CPU Info 
            }
            catch
            {
                //-- hardware queries may fail; ignore so that job processing
                //-- doesn't get compromised
            }
        }


        #region Equals and GetHashCode implementation
        /// <summary>
        /// Compares all 21 properties, so two snapshots from one machine differ once any value such
        /// as the IP address or the resolution changes.
        /// </summary>
        public bool Equals(ProcHistHostPC other)
        {
            if (ReferenceEquals(other, null))
                return false;
            bool result;
            result = (Name == other.Name &&
                Is64BitOS == other.Is64BitOS &&
                ProcessorManufacturer == other.ProcessorManufacturer &&                
                ProcessorName == other.ProcessorName &&
                ProcessorCount == other.ProcessorCount &&
                ClockSpeed == other.ClockSpeed &&
                Description == other.Description &&
                Model == other.Model &&
                SystemType == other.SystemType &&
                PhysicalMemory == other.PhysicalMemory &&
                IPAddress == other.IPAddress &&
                OSVersionLong == other.OSVersionLong &&
                OSVersion == other.OSVersion &&
                OSServicePack == other.OSServicePack &&
                CurrentUICulture == other.CurrentUICulture && 
                CurrentCulture == other.CurrentCulture && 
                VideoCard == other.VideoCard && 
                GraphicsRAM == other.GraphicsRAM && 
                HorizResolution == other.HorizResolution && 
                VertResolution == other.VertResolution && 
                BitsPerPixel == other.BitsPerPixel);

            return result;
        }
        public override bool Equals(object obj)
        {
            return Equals(obj as ProcHistHostPC);
        }
        /// <summary>
        /// Both null gives true and only the left null gives false; otherwise Equals handles a null
        /// right side.
        /// </summary>
        public static bool operator ==(ProcHistHostPC phhp1, ProcHistHostPC phhp2)
        {
            if (ReferenceEquals(phhp1, null))
            {
                if (ReferenceEquals(phhp2, null))
                    return true;
                return false;
            }
            return phhp1.Equals(phhp2);
        }
        public static bool operator !=(ProcHistHostPC phhp1, ProcHistHostPC phhp2)
        {
            return !(phhp1 == phhp2);
        }
        /// <summary>
        /// Hashes the name that Equals compares, so equal host records hash alike.
        /// </summary>
        public override int GetHashCode()
        {
            // Records that differ only in fields other than Name share a hash, which still agrees
            // with Equals; encrypting Name changes the hash.
            return (Name ?? "").GetHashCode();
        }
        #endregion Equals and GetHashCode implementation
    }
}
