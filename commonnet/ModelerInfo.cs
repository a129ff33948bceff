using System;
using System.Globalization;

namespace commonnet
{
    /// <summary>
    /// The printer the program works with: name, address, type, the model materials it holds,
    /// its state and the CMB version its controller reads. The tabs import it as a subject.
    /// </summary>
    public class ModelerInfo
    {
        public delegate void ModelerTypeEventHandler(object subj, object owner);

        public event ModelerTypeEventHandler ModelerTypeChangeEvent;

        private string _modelerType = "";

        public string ModelerType
        {
            get { return _modelerType; }
        }

        public string ModelerName { get; set; } = "";

        public string ModelerIP { get; set; } = "";

        /// <summary>
        /// The model materials loaded in the printer, separated by spaces.
        /// </summary>
        public string Materials { get; set; } = "";

        public ModelerState ModelerState { get; set; }

        /// <summary>
        /// The newest CMB version the printer's controller reads; 9.1 until the printer tells.
        /// </summary>
        public int CMBMajorVersion { get; set; } = 9;

        public int CMBMinorVersion { get; set; } = 1;

        /// <summary>
        /// The controller's CMB version as "major.minor", the version a merged pack is written in.
        /// </summary>
        public string ControllerCMBVersion
        {
            get { return string.Format(CultureInfo.InvariantCulture, "{0}.{1}", CMBMajorVersion, CMBMinorVersion); }
        }

        /// <summary>
        /// Sets the printer type (an engine name such as "hana"); subscribers hear of a change,
        /// with the owner that made it.
        /// </summary>
        public void SetModelerType(object owner, string modelerType)
        {
            if (string.Equals(_modelerType, modelerType))
                return;
            _modelerType = modelerType;
            ModelerTypeEventHandler handler = ModelerTypeChangeEvent;
            if (handler != null)
                handler(this, owner);
        }
    }
}
