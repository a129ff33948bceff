using System;
using Telnedex;

namespace ModelServerTypes
{
    /// <summary>
    /// A printer (modeler) the status server knows.
    /// </summary>
    public class Modeler
    {
        #region instance

        #endregion

        #region display

        /// <summary>
        /// The label shown for an engine type name ("hana", "200mc"); a name that is no known
        /// printer type is shown as it is.
        /// </summary>
        public static string DisplayTypeFromInternalMType(string internalType)
        {
            string name = internalType == "200mc" ? "_200mc" : internalType;
            if (string.IsNullOrEmpty(name) || !Enum.IsDefined(typeof(PrinterTypes), name))
                return internalType;
            return PrinterGender.FromPrinterType((PrinterTypes)Enum.Parse(typeof(PrinterTypes), name)).TypeLabel;
        }

        #endregion
    }
}
