using System;
using System.Collections.Generic;

namespace Telnedex.Units
{
    /// <summary>
    /// A named unit of one dimension, with its size in the SI unit of that dimension.
    /// </summary>
    public class Unit
    {
        private static readonly Dictionary<string, Unit> known = new Dictionary<string, Unit>
        {
            { "in", new Unit("in", DimensionTypes.Length, 0.0254) },
            { "mm", new Unit("mm", DimensionTypes.Length, 0.001) },
            { "in³", new Unit("in³", DimensionTypes.Volume, 0.0254 * 0.0254 * 0.0254) },
            { "in^3", new Unit("in^3", DimensionTypes.Volume, 0.0254 * 0.0254 * 0.0254) },
            { "cm³", new Unit("cm³", DimensionTypes.Volume, 1e-6) },
        };

        private Unit(string name, DimensionTypes dimension, double siFactor)
        {
            Name = name;
            Dimension = dimension;
            SIFactor = siFactor;
        }

        public string Name { get; private set; }
        public DimensionTypes Dimension { get; private set; }
        public double SIFactor { get; private set; }

        public static Unit FromName(string name)
        {
            Unit unit;
            if (!known.TryGetValue(name, out unit))
                throw new ArgumentException("Unknown unit: " + name, "name");
            return unit;
        }
    }

    public class UnitConverter
    {
        public double Convert(double value, Unit from, Unit to)
        {
            if (from.Dimension != to.Dimension)
                throw new ArgumentException(string.Format("Cannot convert {0} to {1}", from.Name, to.Name));
            return value * from.SIFactor / to.SIFactor;
        }
    }

    /// <summary>
    /// The unit of one measure in each unit system.
    /// </summary>
    public class DisplayUnitCollection : Dictionary<UnitSystems, Unit>
    {
        public void Add(UnitSystems system, string unitName)
        {
            Add(system, Unit.FromName(unitName));
        }
    }

    /// <summary>
    /// The units of each measure, indexed by the measure's type.
    /// </summary>
    public class DisplayUnitTable<T> : Dictionary<T, DisplayUnitCollection>
    {
    }
}
