using System;

namespace Telnedex.ProcessingHistory
{
    /// <summary>
    /// Info about a printer used for processing a job.
    /// </summary>
    [Serializable()]
    public class ProcHistPrinter: IEquatable<ProcHistPrinter>
    {
        /// <summary>
        /// Printer name used on network.
        /// </summary>
        public string Name { get; set; }
        /// <summary>
        /// User supplied description.
        /// </summary>
        public string Location { get; set; }
        /// <summary>
        /// IP address used on network.
        /// </summary>
        public string IPAddress { get; set; }
        /// <summary>
        /// Universal device number on network.
        /// </summary>
        public string UDN { get; set; }
        /// <summary>
        /// Device serial: BFBmmmSSS
        /// </summary>
        public string SerialNumber { get; set; }
        /// <summary>
        /// Male or Female printer.
        /// </summary>
        public string Gender { get; set; }
        /// <summary>
        /// Build envelope width (x) in mm.
        /// </summary>
        public double BEnvWidth { get; set; }
        /// <summary>
        /// Build envelope depth (y) in mm.
        /// </summary>
        public double BEnvDepth { get; set; }
        /// <summary>
        /// Build envelope height (z) in mm.
        /// </summary>
        public double BEnvHeight { get; set; }

        /// <summary>
        /// Constructor. Initializes to empty values.
        /// </summary>
        public ProcHistPrinter()
        {
        }

        /// <summary>
        /// Encrypts all identifying fields of this instance.
        /// </summary>
        public void AnonymizeYourself()
        {
            this.Name = DbgEncrypt.Encrypt(this.Name, true);
            this.Location = DbgEncrypt.Encrypt(this.Location, true);
            this.SerialNumber = DbgEncrypt.Encrypt(this.SerialNumber, true);
            this.UDN = DbgEncrypt.Encrypt(this.UDN, true);
        }

        public bool Equals(ProcHistPrinter other)
        {
            if (Object.ReferenceEquals(other, null))
            {
                return false;
            }
            return Name == other.Name
                && Location == other.Location
                && IPAddress == other.IPAddress
                && UDN == other.UDN
                && SerialNumber == other.SerialNumber
                && Gender == other.Gender
                && BEnvWidth == other.BEnvWidth
                && BEnvDepth == other.BEnvDepth
                && BEnvHeight == other.BEnvHeight
                ;
        }
        
        public override bool Equals(Object obj)
        {
            return this.Equals(obj as ProcHistPrinter);
        }

        public static bool operator ==(ProcHistPrinter php1, ProcHistPrinter php2)
        {
	        if (Object.ReferenceEquals(php1, null))
	        {
		        if (!Object.ReferenceEquals(php2, null))
		        {
			        return false;
		        }
		        return true;
	        }

	        return php1.Equals(php2);
        }
        
        public static bool operator !=(ProcHistPrinter php1, ProcHistPrinter php2)
        {
	        return !(php1 == php2);
        }

        public override int GetHashCode()
        {
            // The name is one of the values Equals compares, so equal printers hash alike.
            return (Name ?? "").GetHashCode();
        }
    }
}
