using Telnedex.Units;

namespace Telnedex.Parts.STLPacking
{
    /// <summary>
    /// What the views of a packing session show: the build envelope, the unit system it is shown
    /// in, and how many packs there are.
    /// </summary>
    public class PackViewInfo
    {
        public PackViewInfo(BuildEnvelope envelope, UnitSystems unitSystem)
        {
            Envelope = envelope;
            UnitSystem = unitSystem;
        }

        public BuildEnvelope Envelope { get; private set; }
        public UnitSystems UnitSystem { get; private set; }
        public int PackCount { get; set; }
    }
}
