/*
 * Pairs a name with a scale value; the constructor sets both, and either can change later.
 */
namespace Telnedex.ServiceTypes.General
{
    public class STLUnitInfo
    {
        public string Name { get; set; }
        public double STLUnitScale { get; set; }

        public STLUnitInfo(string name, double scale)
        {
            this.Name = name;
            this.STLUnitScale = scale;
        }
    }
}
