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
        /// The short label of the printer's type, for example "uPrint".
        /// </summary>
        public string ShortDisplayType
        {
            get { return PrinterGender.FromPrinterType(InternalModel.Parse()).GenderShortString; }
        }

        #endregion

        #region display

        #endregion
    }
}
