/*
* The following source code uses ISO/IEC 80000-1:2009 nomenclature.
*/


namespace Telnedex.Units
{
    // See: ISO/IEC 80000-6 Quantities and units - Part 6: Electromagnetism
    //      ISO/IEC 80000-7 Quantities and units - Part 7: Light
    //      http://physics.nist.gov/cuu/Units/checklist.html
    public enum DimensionTypes
    {
        /// <summary>
        /// Members take implicit values by position from zero, so inserting or reordering shifts
        /// every later value.
        /// </summary>
        Length,
        Area,
        Volume,
        Mass,
        Frequency,
        Force,
        Torque,
        Pressure,
        Velocity,
        Acceleration,
        Angle,
        RotationSpeed,
        Energy,
        Power,
        Temperature,
    }


    public enum UnitSystems
    {
        /// <summary>
        /// Internal is zero, so it is the default of any unassigned UnitSystems field.
        /// </summary>
        Internal,

        SI,
        English,

        // The spellings other parts use for the same systems.
        Base = Internal,
        Metric = SI,
        USA = English,
        US = English
    }
}
