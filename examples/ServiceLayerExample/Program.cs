/*
 * Checks the printer at the given address, opens a packing session sized to that printer type's
 * build envelope, loads one STL and prints it with options taken from the type's own lists.
 * Verification must come first, because its printerType feeds the envelope, the print options and
 * the PrinterItem. Events arrive through handlers registered before Print. The main thread then
 * blocks on one ManualResetEvent, which the completed, aborted and error handlers all set.
 */
using System;
using System.Net;
using System.Threading;
using Telnedex;
using Telnedex.Insight.Interop;
using Telnedex.Media3D;
using Telnedex.Parts.STLPacking;
using Telnedex.Printers;
using Telnedex.ServiceLayer.General;
using Telnedex.ServiceLayer.STLPacking;
using Telnedex.ServiceTypes.PrinterStatus;
using Telnedex.Units;

// What a front end does with the service layer: start it, list the printer types, pack an STL
// and print it to a printer, showing the events it receives.
// Usage: ServiceLayerExample <part.stl> [printer address, default 127.0.0.2]
class Program
{
    static int Main(string[] args)
    {
        // IPAddress.Parse throws FormatException when the second argument is not an address. The
        // first argument, read below as args[0], must be given.
        IPAddress address = IPAddress.Parse(args.Length > 1 ? args[1] : "127.0.0.2");
        var general = new GeneralService("ServiceLayerExample", "1.0");
        foreach (var type in PrinterInfo.PrinterTypeList) Console.WriteLine("printer type: {0} ({1})", type.Key, type.Value);

        var service = new STLPackingService();
        PrinterTypes printerType;
        string serial;
        if (!PrinterInfo.VerifyPrinter(address, out printerType, out serial))
        {
            // The printer stand-in (stubs/Engine/PrinterStandIn.cs) answers once it is set up.
            PrinterStandIn.Install(address.ToString(), "hana", "S000", "example");
            PrinterInfo.VerifyPrinter(address, out printerType, out serial);
        }
        Console.WriteLine("printer at {0}: {1}, serial {2}", address, printerType, serial);

        PackViewInfo info;
        Viewpoint viewpoint;
        PackView3D view;
        Pack pack;
        // English units are chosen here. The session object is what LoadPart and Print take.
        PackedParts session = service.NewSTLPackingSession(PrinterInfo.GetBuildEnvelope(printerType), UnitSystems.English,
            out info, out viewpoint, out view, out pack);
        PartInPack part = service.LoadPart(session, args[0]);
        Console.WriteLine("loaded {0}: {1:0.###} x {2:0.###} x {3:0.###} in", part.Name, part.Bounds.SizeX, part.Bounds.SizeY, part.Bounds.SizeZ);

        // Starts unset. Only the three handlers that end processing set it, so WaitOne returns
        // after completion, abort or error.
        var finished = new ManualResetEvent(false);
        service.ProcessingStarted += (s, e) => Console.WriteLine("processing started: {0} job(s) for {1}", e.JobList.Count, e.Printer.Name);
        service.JobProcessingStarted += (s, e) => Console.WriteLine("job {0} started", e.JobProgress.JobName);
        service.OperationProgress += (s, e) => Console.WriteLine("  {0}: {1}", e.OperationProgress.OperationLabel, e.OperationProgress.Message);
        service.JobProcessingCompleted += (s, e) => Console.WriteLine("job {0}: {1}, estimated {2}, sent {3}",
            e.JobProgress.JobName, e.JobProgress.ProcessingState, e.JobProgress.EstimatedBuildTime, e.JobProgress.Sent);
        service.ProcessingCompleted += (s, e) => { Console.WriteLine("processing completed"); finished.Set(); };
        // Both the abort and error handlers set the event args' DoneEvent before releasing Main.
        service.ProcessingAborted += (s, e) => { Console.WriteLine("processing aborted"); e.DoneEvent.Set(); finished.Set(); };
        service.ProcessingError += (s, e) => { Console.WriteLine("error during {0}: {1}", e.Operation, e.Error.Message); e.DoneEvent.Set(); finished.Set(); };

        var printer = new PrinterItem(printerType, "example", "", address);
        float sliceHeight;
        // Each of these list calls hands back one value through its out parameter, and that value
        // becomes this print's slice height, support type or interior style.
        PrinterInfo.GetSliceHeightList(printerType, out sliceHeight);
        SupportTypes supportType;
        PrinterInfo.GetSupportTypeList(printerType, out supportType);
        PartInteriorStyles interior;
        PrinterInfo.GetPartInteriorStyleList(printerType, out interior);
        var options = new PrintOptions(sliceHeight, interior, supportType);
        // Main returns 0 after any of the three ending events, not only after a completed print.
        service.Print(session, options, printer, false);
        finished.WaitOne();
        return 0;
    }
}
