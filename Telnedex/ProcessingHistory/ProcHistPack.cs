using System;
using System.Collections.Generic;
using System.Linq;
using Telnedex.Extensions;

namespace Telnedex.ProcessingHistory
{
    /// <summary>
    /// Two packs are equal only when every property below matches and PartsInPack holds equal parts
    /// in the same order.
    /// </summary>
    [Serializable]
    public class ProcHistPack : IEquatable<ProcHistPack>
    {
        public ProcHistPack()
        {
            // Starts with an empty list so Equals and AnonymizeYourself can use PartsInPack
            // without a null check; assigning null later makes both throw.
            PartsInPack = new List<PartInPackInfo>();
        }

        /// <summary>
        /// filename of source (original) STL
        /// </summary>
        public string STLFilename { get; set; }

        /// <summary>
        /// filename of CMB
        /// </summary>
        public string CMBFilename { get; set; }

        /// <summary>
        /// total number of copies of all parts in the pack
        /// </summary>
        public int TotalPartCopies { get; set; }

        /// <summary>
        /// list of individual parts and their part-specific information
        /// </summary>
        public List<PartInPackInfo> PartsInPack { get; set; }

        /// <summary>
        /// bounds of entire pack after all changes are made, in inch units
        /// </summary>
        public double BoundsMinX { get; set; }

        /// <summary>
        /// bounds of entire pack after all changes are made, in inch units
        /// </summary>
        public double BoundsMaxX { get; set; }

        /// <summary>
        /// bounds of entire pack after all changes are made, in inch units
        /// </summary>
        public double BoundsMinY { get; set; }

        /// <summary>
        /// bounds of entire pack after all changes are made, in inch units
        /// </summary>
        public double BoundsMaxY { get; set; }

        /// <summary>
        /// bounds of entire pack after all changes are made, in inch units
        /// </summary>
        public double BoundsMinZ { get; set; }

        /// <summary>
        /// bounds of entire pack after all changes are made, in inch units
        /// </summary>
        public double BoundsMaxZ { get; set; }

        /// <summary>
        /// whether or not this pack was sliced and had TPs and supports removed, and then a 
        /// a CMB file was written
        /// </summary>
        public bool Processed { get; set; }

        /// <summary>
        /// whether or not this pack was successfully sent to a printer
        /// </summary>
        public bool Sent { get; set; }

        /// <summary>
        /// human-readable formatted time estimate
        /// </summary>
        public string EstBuildTime { get; set; }

        /// <summary>
        /// estimated volume of model material used to build this, in cubic inches
        /// </summary>
        public double EstModelMatlVolume { get; set; }

        /// <summary>
        /// estimated volume of support material used to build this, in cubic inches
        /// </summary>
        public double EstSupportMatlVolume { get; set; }

        /// <summary>
        /// Replaces both filenames and every part name with DbgEncrypt.Encrypt output, in place;
        /// the pack stays changed afterwards.
        /// </summary>
        public void AnonymizeYourself()
        {
            STLFilename = DbgEncrypt.Encrypt(STLFilename, true);
            CMBFilename = DbgEncrypt.Encrypt(CMBFilename, true);
            foreach (PartInPackInfo ppi in PartsInPack)
                ppi.AnonymizeYourself();
        }

        public bool Equals(ProcHistPack other)
        {
            if ((object)other == null)
                return false;
            // SequenceEqual is order-sensitive and compares parts through PartInPackInfo.Equals,
            // so the same parts in a different order make the packs unequal.
            return STLFilename == other.STLFilename
                && CMBFilename == other.CMBFilename
                && TotalPartCopies == other.TotalPartCopies
                && PartsInPack.SequenceEqual(other.PartsInPack)
                && BoundsMinX == other.BoundsMinX
                && BoundsMaxX == other.BoundsMaxX
                && BoundsMinY == other.BoundsMinY
                && BoundsMaxY == other.BoundsMaxY
                && BoundsMinZ == other.BoundsMinZ
                && BoundsMaxZ == other.BoundsMaxZ
                && Processed == other.Processed
                && Sent == other.Sent
                && EstBuildTime == other.EstBuildTime
                && EstModelMatlVolume == other.EstModelMatlVolume
                && EstSupportMatlVolume == other.EstSupportMatlVolume;
        }

        /// <summary>
        /// Any object that is not a ProcHistPack becomes null through "as", so this returns false.
        /// </summary>
        public override bool Equals(Object obj)
        {
            return Equals(obj as ProcHistPack);
        }

        /// <summary>
        /// The casts to object avoid calling this operator again. Two nulls are equal, and null
        /// versus a pack is false.
        /// </summary>
        public static bool operator ==(ProcHistPack php1, ProcHistPack php2)
        {
            if ((object)php1 == null)
            {
                if ((object)php2 != null)
                    return false;
                return true;
            }
            return php1.Equals(php2);
        }

        public static bool operator !=(ProcHistPack php1, ProcHistPack php2)
        {
            return !(php1 == php2);
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }
    }
}
