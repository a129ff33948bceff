using System;
using System.Collections.Generic;
using System.Text;
using Telnedex.Units;

namespace Telnedex.Insight.Interop
{
    /// <summary>
    /// Helper class to convert internally stored units to display units of a certain type.
    /// </summary>
    public static class InsightUnits
    {
        public static void InternalToDisplay(double value, InsightUnitTypes unitType, out double convValue, out string convUnits)
        {
            // Stored values are in internal units, so Internal is the source unit and the user's
            // unit system is the target. InsightDisplayUnits is set when the engines start.
            Unit srcUnit = InsightDisplayUnits[unitType][UnitSystems.Internal];
            Unit trgUnit = InsightDisplayUnits[unitType][InsightUnitSystem];

            convValue = converter.Convert(value, srcUnit, trgUnit);

            convUnits = trgUnit.Name;
        }

        #region InternalUnits, InsightDisplayUnits, InsightUnitSystem

        /// <summary>
        /// A hard-coded dictionary, providing the unit name for internal units conversion, indexed by unit type.
        /// </summary>
        public static Dictionary<InsightUnitTypes, string> InternalUnits = new Dictionary<InsightUnitTypes, string>
            { { InsightUnitTypes.ProgressLengthUnits, "in" }, { InsightUnitTypes.ProgressVolumeUnits, "in^3" } };

        // the user configured 'selected' units list
        public static DisplayUnitTable<InsightUnitTypes> InsightDisplayUnits = null;

        /// <summary>
        /// A single converter is shared by all conversions.
        /// </summary>
        private static UnitConverter converter = new UnitConverter();

        /// <summary>
        /// Unit System Selected by the user in the UI
        /// </summary>
        public static UnitSystems InsightUnitSystem = UnitSystems.US;

        #endregion
    }
}
