using System;

namespace Telnedex.Insight.Interop
{
    /// <summary>
    /// Assists in mapping certain enum value strings to an enum type, because insight unfortunately
    /// specifies numeric enum values with a leading unused underscore, e.g. spectrumz_500_sys.1... -> _1 
    /// </summary>
    /// <typeparam name="TEnumType">The enum type to convert to and from.</typeparam>
    internal static class EnumMapper<TEnumType>
    {
        /// <summary>
        /// Translates the given enum value string to its TEnumType.
        /// </summary>
        /// <param name="value">The value string.</param>
        /// <returns></returns>
        internal static TEnumType FromString(string value)
        {
            string usevalue;
            // Values that start with a digit get an underscore to match the enum member names, so
            // "1" parses as _1. The parse ignores case, and an empty value throws an
            // IndexOutOfRangeException.
            if (Char.IsDigit(value[0]))    // first char is a digit...
                usevalue = "_" + value;    // must add the underscore before converting to the enum (case specific?)
            else
                usevalue = value;
            return (TEnumType)Enum.Parse(typeof(TEnumType), usevalue, true);
        }

    }
}
