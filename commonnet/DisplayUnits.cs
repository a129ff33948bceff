using Telnedex;
using Telnedex.Units;

namespace commonnet
{
    /// <summary>
    /// The unit system values are shown in: inches or millimetres. Values inside the program are
    /// inches and cubic inches; the conversion is Telnedex.DisplayUnits'.
    /// </summary>
    public class DisplayUnits
    {
        public delegate void DisplayUnitEventHandler(object subj, object owner);

        public event DisplayUnitEventHandler UnitChangeEvent;

        private UnitSystems _system = UnitSystems.USA;

        /// <summary>
        /// "inches" or "mm".
        /// </summary>
        public string Units
        {
            get { return _system == UnitSystems.Metric ? "mm" : "inches"; }
        }

        public string CubicVolumeUnits
        {
            get
            {
                double value;
                string units;
                Telnedex.DisplayUnits.ConvertFromInternalToDisplay(_system, DisplayUnitTypes.MaterialVolumeUnits, 0, out value, out units);
                return units;
            }
        }

        public double LengthToDisplayUnits(double inches)
        {
            return Convert(DisplayUnitTypes.STLUnits, inches);
        }

        public double VolumeToDisplayUnits(double cubicInches)
        {
            return Convert(DisplayUnitTypes.MaterialVolumeUnits, cubicInches);
        }

        /// <summary>
        /// Switches between USA (inches) and Metric (mm); subscribers hear of a change.
        /// </summary>
        public void SetUnits(object owner, UnitSystems system)
        {
            if (system == _system)
                return;
            _system = system;
            DisplayUnitEventHandler handler = UnitChangeEvent;
            if (handler != null)
                handler(this, owner);
        }

        private double Convert(DisplayUnitTypes type, double value)
        {
            double display;
            string units;
            Telnedex.DisplayUnits.ConvertFromInternalToDisplay(_system, type, value, out display, out units);
            return display;
        }
    }
}
