/*
 * Declares the printer-status contract: adding a printer by IP address with an error message on
 * failure, listing observable status items, removing an item, shutting down, and a settable unit
 * system.
 */
namespace Telnedex.ServiceLayer.PrinterStatus
{
    using Telnedex.ServiceTypes.PrinterStatus;
    using System.Collections.ObjectModel;
    using Telnedex.Units;
    using ModelServerTypes;
    using Telnedex.ServiceTypes;
    using System.Net;

    public interface IPrinterStatusService
    {
        bool AddPrinter(IPAddress newIPAddress, out string errorString);
        ObservableCollection<PrinterStatusItem> GetPrinterStatus();
        event NextStatusEventHandler NextStatus;
        ModelerSetupCollection PrinterList { get; }
        void RemovePrinter(PrinterStatusItem psi);
        void Shutdown();
        UnitSystems UnitSystem { get; set; }
    }
}
