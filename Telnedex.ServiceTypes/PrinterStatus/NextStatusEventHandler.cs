/*
 * Defines the handler signature taking a sender and NextStatusEventArgs, matching the usual .NET
 * event pattern.
 */
namespace Telnedex.ServiceTypes.PrinterStatus
{
    public delegate void NextStatusEventHandler(object sender, NextStatusEventArgs e);
}
