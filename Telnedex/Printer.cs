using System;
using System.Linq;

namespace Telnedex
{
    /// <summary>
    /// data class encapsulating all known info about a single printer
    /// </summary>
    public class Printer
    {
#region props

        /// <summary>
        /// the printer's category
        /// </summary>
        public PrinterGender Gender { get; set; }

        public string Name { get; set; }
        public string NameAndTypeLabel
        {
            // Throws if Gender is null.
            get { return string.Format("{0} ({1})", Name, Gender.TypeLabel); }
        }

        public string Location { get; set; }
        public System.Net.IPAddress IPAddress { get; set; }
        public string UDN { get; set; }

        string serialNumber;
        public string SerialNumber
        {
            get
            {
                // An unset or empty serial falls back to one derived from UDN. That value is not
                // stored, so it is derived again on every read.
                if (serialNumber == null || serialNumber.Equals(""))
                {
                    if (UDN != null && !UDN.Equals(""))
                        return SerialNumberFromUDN();
                }
                return serialNumber;
            }

            set { serialNumber = value; }
        }


#endregion props

#region ctors

        public Printer(PrinterTypes type, string name, string location, System.Net.IPAddress ip)
        {
            Gender = PrinterGender.FromPrinterType(type);
            Name = name;
            Location = location;
            IPAddress = ip;
        }

        public Printer(PrinterGender gender, string name, string location, System.Net.IPAddress ip)
        {
            Gender = gender;
            Name = name;
            Location = location;
            IPAddress = ip;
        }

#endregion ctors

#region publicmembers

        public override string ToString()
        {
            return string.Format("Printer: Gender={0}, {1}, {2}, {3}", Gender.Type.ToString(), NameAndTypeLabel, Location, IPAddress);
        }

#endregion publicmembers

#region privatemembers

        /// <summary>
        /// Attempts to extract the serial number from a printer UDN.
        /// 
        /// assumes that the printer can be uniquely identified (if two
        /// printers have the same SN, this will have an error, probably both
        /// would have same UDN in that case anyway...)
        /// </summary>
        string SerialNumberFromUDN()
        {
            string SN = "";
            if (UDN != null && !UDN.Equals(""))
            {
                SN = "";
                // Case-sensitive, and it finds the last P, T, M or K anywhere in the UDN. For
                // example, "uuid:abcP12345" yields "12345".
                int found = UDN.LastIndexOfAny(new char[] { 'P', 'T', 'M', 'K' });

                // A match at index 0 or 1, or no match, leaves SN empty. A match on the final
                // character gives an empty SN.
                if (found > 1 && found < UDN.Length)
                {
                    // we found the SN identifier, as well as where
                    // it begins in this UDN...
                    found++; // position becomes where the SN begins
                    SN = UDN.Substring(found, UDN.Length - found);
                }
            }
            return SN;
        }
#endregion privatemembers
    }
}
