using System;
using System.Linq;
using Telnedex.Units;

namespace Telnedex
{
    public static class DisplayUnits
    {
        #region ctors

        /// <summary>
        /// Base uses inches and cubic inches, so internal values are in the same units as
        /// ProcHistPack's bounds and volumes.
        /// </summary>
        static DisplayUnits()
        {
            dut = new DisplayUnitTable<DisplayUnitTypes>();

            dut.Add(DisplayUnitTypes.STLUnits, new DisplayUnitCollection()
            {
                { UnitSystems.USA, "in" },
                { UnitSystems.Metric, "mm" },
                { UnitSystems.Base, "in" }
            });

            dut.Add(DisplayUnitTypes.MaterialVolumeUnits, new DisplayUnitCollection()
            {
                { UnitSystems.USA, "in³" },
                { UnitSystems.Metric, "cm³" },
                { UnitSystems.Base, "in³" }
            });

            dut.Add(DisplayUnitTypes.SliceHeightUnits, new DisplayUnitCollection()
            {
                { UnitSystems.USA, "in" },
                { UnitSystems.Metric, "mm" },
                { UnitSystems.Base, "in" }
            });
        }
        #endregion ctors

        #region publicmembers

        /// <summary>
        /// Converts an internal (Base) value for display. For example, 2.0 with Metric STLUnits
        /// should give 50.8 and "mm"; with USA or Base the value is returned unchanged.
        /// </summary>
        public static void ConvertFromInternalToDisplay(UnitSystems systemDisplay, DisplayUnitTypes displayUnitType, double value, out double dispValue, out string dispUnits)
        {
            Unit internalUnits = dut[displayUnitType][UnitSystems.Base];
            Unit displayUnits = dut[displayUnitType][systemDisplay];
            UnitConverter uc = new UnitConverter();

            dispValue = uc.Convert(value, internalUnits, displayUnits);
            dispUnits = displayUnits.Name;
        }

        /// <summary>
        /// Returns a multiplier to get from the supplied systems's units to the Base'd system.
        /// 
        /// If the system's native value was 2.0 you would multiply this number by that value to get that same measure
        /// of the next type down the line of DisplayUnits
        /// </summary>
        /// <param name="displayUnitType">Specific type of measure, such as Materialvolume or Position</param>
        /// <param name="unitSystem">the incoming system to convert from</param>
        /// <returns>a multiplier to transform this value to base display units(i.e. if your number was going to be entered in Metric,
        /// and we were going to write it out as a cmb (our native unit) we'd supply Metric as the parameter and multiply result by our number                 
        /// </returns>
        public static double ScaleToInternal(DisplayUnitTypes displayUnitType, UnitSystems unitSystem)
        {
            Unit currentUnits = dut[displayUnitType][unitSystem];
            Unit internalUnits = dut[displayUnitType][UnitSystems.Base];
            UnitConverter uc = new UnitConverter();

            // Converting 1.0 gives the factor itself. For Metric SliceHeightUnits it is about
            // 0.03937, so 0.254 mm × factor = 0.01 in. For Metric volume it is about 0.06102 in³
            // per cm³.
            return uc.Convert(1.0, currentUnits, internalUnits);
        }

        #endregion

        #region memberdata

        static DisplayUnitTable<DisplayUnitTypes> dut;
        #endregion
    }
}
