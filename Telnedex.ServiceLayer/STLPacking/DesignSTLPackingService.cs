/*
 * Implements the STL packing service by handing its work to a PackedParts object. The session call
 * builds that object from the build envelope and default unit system. It returns the object along
 * with its first pack view and pack and a viewpoint fitted to the envelope. Later load and unload
 * calls work on the same instance, which the caller passes back in.
 */
using Telnedex.Parts.STLPacking;
using Telnedex.Parts.STLUtility;
using Telnedex.Jobs;
using Telnedex.Units;
using Telnedex.Media3D;


namespace Telnedex.ServiceLayer.STLPacking
{
    public class DesignSTLPackingService : ISTLPackingService
    {
        #region ISTLPackingService Members

        public void CancelPrint()
        {

        }

        public bool IsValidSTLFile(string filename)
        {
            return true;
        }

        /// <summary>
        /// Call this first, because LoadPart and UnloadPart both need the PackedParts it returns.
        /// </summary>
        public PackedParts NewSTLPackingSession(BuildEnvelope benv, Telnedex.Units.UnitSystems defaultUnitSystem, out PackViewInfo packViewInfo, out Viewpoint viewpoint, out PackView3D packView3D, out Pack pack)
        {
            PackedParts packedParts = new PackedParts(benv, defaultUnitSystem);

            packViewInfo = packedParts.PackViewInfo;

            // Takes the first view and the first pack, so a new PackedParts must already hold at
            // least one of each.
            packView3D = packedParts.PackViewList[0];
            pack = packedParts.PackList[0];
            // Width, depth and height are passed in that order to set the camera around the
            // envelope's box.
            viewpoint = Viewpoint.GetViewpointRelativeToBoundingBox(benv.Width, benv.Depth, benv.Height);

            return packedParts;
        }

        public PartInPack LoadPart(PackedParts packedParts, string filename)
        {
            // The returned PartInPack is what the caller later passes to UnloadPart.
            return packedParts.LoadPart(filename);
        }

        public void Print(PackedParts packedParts, PrintOptions printOptions, Telnedex.ServiceTypes.PrinterStatus.PrinterItem printer, bool doDebug)
        {

        }

        public void UnloadPart(PackedParts packedParts, PartInPack partToUnload)
        {
            packedParts.UnloadPart(partToUnload);
        }

        public bool VerifyPrinter(System.Net.IPAddress ipAddress)
        {
            return false;
        }
        #endregion

        #region ISTLPackingService Events
        public event JobProcessingEventHandler JobProcessingCompleted;

        public event JobProcessingEventHandler JobProcessingStarted;

        public event OperationProgressEventHandler OperationProgress;

        public event ProcessingAbortedEventHandler ProcessingAborted;

        public event ProcessingCompletedEventHandler ProcessingCompleted;

        public event ProcessingErrorEventHandler ProcessingError;

        public event ProcessingStartedEventHandler ProcessingStarted;
        #endregion
    }
}
