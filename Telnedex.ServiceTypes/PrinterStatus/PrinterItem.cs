using System.Net;

namespace Telnedex.ServiceTypes.PrinterStatus
{
    /// <summary>
    /// The printer of a status item: a Telnedex.Printer plus the materials the printer reports.
    /// </summary>
    public class PrinterItem : Printer
    {
        /// <summary>
        /// Comma-separated material names, for example "ABS, PC".
        /// </summary>
        public string Materials { get; set; }

        public PrinterItem(PrinterTypes type, string name, string location, IPAddress ip)
            : base(type, name, location, ip)
        {
            Materials = "";
        }

        /// <summary>
        /// A copy as a plain Printer, for the job processing.
        /// </summary>
        public Printer ToPrinter()
        {
            return new Printer(Gender, Name, Location, IPAddress) { UDN = UDN, SerialNumber = SerialNumber };
        }

        internal PrinterItem Copy()
        {
            return (PrinterItem)MemberwiseClone();
        }
    }
}
