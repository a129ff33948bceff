/*
 * Declares the STL packing contract. NewSTLPackingSession returns a PackedParts together with
 * view, viewpoint and pack objects through out parameters. LoadPart, UnloadPart and Print each
 * take a PackedParts, which only NewSTLPackingSession hands out, so a session is created first.
 * Progress, start, completion, abort and error are reported through events, while CancelPrint and
 * VerifyPrinter cover the printing side.
 */
namespace Telnedex.ServiceLayer.STLPacking
{
    using Telnedex.Media3D;
    using Telnedex.Parts.STLPacking;
    using Telnedex.Parts.STLUtility;
    using Telnedex.ServiceTypes.PrinterStatus;
    using Telnedex.Units;
    using System.Net;

    public interface ISTLPackingService
    {
        event JobProcessingEventHandler JobProcessingCompleted;
        event JobProcessingEventHandler JobProcessingStarted;
        event OperationProgressEventHandler OperationProgress;
        event ProcessingAbortedEventHandler ProcessingAborted;
        event ProcessingCompletedEventHandler ProcessingCompleted;
        event ProcessingErrorEventHandler ProcessingError;
        event ProcessingStartedEventHandler ProcessingStarted;
        void CancelPrint();
        bool IsValidSTLFile(string filename);
        PackedParts NewSTLPackingSession(BuildEnvelope benv, UnitSystems defaultUnitSystem, out PackViewInfo packViewInfo, out Viewpoint viewpoint, out PackView3D packView3D, out Pack pack);
        PartInPack LoadPart(PackedParts packedParts, string filename);
        void Print(PackedParts packedParts, PrintOptions printOptions, PrinterItem printer, bool doDebug);
        void UnloadPart(PackedParts packedParts, PartInPack partToUnload);
        bool VerifyPrinter(IPAddress ipAddress);
    }
}
