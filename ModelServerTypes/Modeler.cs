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

        /// <summary>
        /// The name the user knows the printer by; unique in a modeler.setup.
        /// </summary>
        public string Name { get; set; } = "";
        /// <summary>
        /// The engine's printer type name, for example "hana" or "200mc".
        /// </summary>
        public string InternalModel { get; set; } = "";
        public string IPAddress { get; set; } = "";
        public string SerialNumber { get; set; } = "";
        public string UDN { get; set; } = "";
        public string Location { get; set; } = "";

        /// <summary>
        /// The short label of the printer's type, as PrinterGender names it.
        /// </summary>
        public string ShortDisplayType
        {
            get { return PrinterGender.FromPrinterType(InternalModel.Parse()).GenderShortString; }
        }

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
