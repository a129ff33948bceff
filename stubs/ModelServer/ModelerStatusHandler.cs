// Part of the status server stand-in (see Status.cs).
namespace ModelServer
{
    /// <summary>
    /// One status of a printer: FileName holds the status (a DataSet XML with its schema) when
    /// CmdResultLength is 0; otherwise CmdResult says why there is none.
    /// </summary>
    public delegate void ModelerStatusHandler(string PrinterName, string FileName, string CmdResult, int CmdResultLength, bool DataCached, string Source);
}
