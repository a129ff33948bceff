using System;

namespace Telnedex
{
    /// <summary>
    /// Individual item (non-color) for setting print options.
    /// </summary>
    public class PartInteriorStyleItem : ICloneable
    {
        /// <summary>
        /// Every value is stored as given with no checks, so a null name passes through.
        /// </summary>
        public PartInteriorStyleItem(PartInteriorStyles partInteriorStyle, string name, string description, Uri image, bool isDefault)
        {
            this.PartInteriorStyle = partInteriorStyle;
            this.Name = name;
            this.Description = description;
            this.Image = image;
            this.IsDefault = isDefault;
        }

        /// <summary>
        /// Lists that display items by ToString show Name here; a null Name yields null.
        /// </summary>
        public override string ToString()
        {
            return Name;
        }

        /// <summary>
        /// Human-friendly description of how the parts will be printed.
        /// </summary>
        public string Description { get; set; }
        /// <summary>
        /// Image depicting the part interior style.
        /// </summary>
        public Uri Image { get; set; }
        /// <summary>
        /// Is this the default print style.
        /// </summary>
        public bool IsDefault { get; set; }
        public string Name { get; set; }
        public PartInteriorStyles PartInteriorStyle { get; set; }

        /// <summary>
        /// A shallow copy of this instance
        /// </summary>
        /// <returns>A shallow copy of this instance</returns>
        public object Clone()
        {
            // The clone shares the original's Uri and string instances; only the fields themselves
            // are copied.
            return this.MemberwiseClone();
        }
    }
}
