/*
 * Checks that display-unit conversions and scales to internal inches hold in each unit system.
 */
using Telnedex;
using Telnedex.Units;
using Xunit;

namespace Telnedex.Tests
{
    public class UnitsTests
    {
        [Fact]
        public void DisplayUnitsConvertInEachSystem()
        {
            DisplayUnits.ConvertFromInternalToDisplay(UnitSystems.Metric, DisplayUnitTypes.STLUnits, 2.0, out double mm, out string mmName);
            // Two internal inches show as 50.8 mm.
            Assert.Equal(50.8, mm, 9);
            Assert.Equal("mm", mmName);
            DisplayUnits.ConvertFromInternalToDisplay(UnitSystems.USA, DisplayUnitTypes.MaterialVolumeUnits, 3.0, out double cubicInches, out string inName);
            Assert.Equal(3.0, cubicInches, 9);
            Assert.Equal("in³", inName);
            Assert.Equal(0.0610237, DisplayUnits.ScaleToInternal(DisplayUnitTypes.MaterialVolumeUnits, UnitSystems.SI), 6);
            // Metric slice heights are in millimetres, so 0.254 mm scales to 0.01 inch.
            Assert.Equal(0.01, 0.254 * DisplayUnits.ScaleToInternal(DisplayUnitTypes.SliceHeightUnits, UnitSystems.Metric), 9);
        }
    }
}
