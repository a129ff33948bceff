using System;

namespace Telnedex.ServiceTypes.PrinterStatus
{
    /// <summary>
    /// Carries a copy of a printer's status item after a status update.
    /// </summary>
    public class NextStatusEventArgs : EventArgs
    {
        public PrinterStatusItem PrinterStatus { get; private set; }

        public NextStatusEventArgs(PrinterStatusItem printerStatus)
        {
            this.PrinterStatus = printerStatus;
        }
    }
}
