using Telnedex.Units;

namespace Telnedex.ServiceTypes.General
{
    /// <summary>
    /// Pairs a display name with the unit system it stands for.
    /// </summary>
    public class UnitSystemInfo
    {
        public string Name { get; set; }
        public UnitSystems UnitSystem { get; set; }

        public UnitSystemInfo(string name, UnitSystems unitSystem)
        {
            this.Name = name;
            this.UnitSystem = unitSystem;
        }
    }
}
