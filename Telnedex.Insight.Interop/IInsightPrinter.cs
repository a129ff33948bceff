using System.Net;

namespace Telnedex.Insight.Interop
{
    /// <summary>
    /// Commands on a printer at an address.
    /// </summary>
    public interface IInsightPrinter
    {
        bool VerifyPrinter(IPAddress ipAddress, out PrinterTypes printerType, out string serialNumber);
    }
}
