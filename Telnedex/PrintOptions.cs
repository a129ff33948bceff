using System;

namespace Telnedex
{
    /// <summary>
    /// The options for printing.
    /// </summary>
    public class PrintOptions
    {
        /// <summary>
        /// Height of each slice in mm.
        /// </summary>
        public float SliceHeight { get; set; }
        /// <summary>
        /// Solid, Half or Quarter
        /// </summary>
        public PartInteriorStyles PartInterior { get; set; }
        /// <summary>
        /// Linear, Like, or None
        /// </summary>
        public SupportTypes SupportType { get; set; }

        /// <summary>
        /// Values are stored as given. Slice height is not range-checked, so zero or negative
        /// values pass through.
        /// </summary>
        public PrintOptions(float sliceHeight, PartInteriorStyles partInterior, SupportTypes supportType)
        {
            SliceHeight = sliceHeight;
            PartInterior = partInterior;
            SupportType = supportType;
        }

        public override string ToString()
        {
            // Enums format by member name, and slice height uses the current culture's decimal
            // separator.
            return String.Format("PrintOptions: SliceHeight:{0}, PartInterior:{1}, SupportType:{2}", SliceHeight, PartInterior, SupportType);
        }
    }
}
