using System;

namespace Telnedex
{
    public static class FloatExtensions
    {
        /// <summary>
        /// determine whether this float resides within the given range
        /// </summary>
        /// <param name="value"></param>
        /// <param name="range"></param>
        /// <returns></returns>
        public static bool InRange(this float value, NumericRange range)
        {
            // Whether the bounds are inclusive is decided by NumericRange.Contains.
            return range.Contains(value);
        }
    }
}
