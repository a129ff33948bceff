using System;
using System.Collections.Generic;

namespace ModelServerTypes
{
    /// <summary>
    /// Modelers keyed and ordered by name, in the order the status list sorts printer names
    /// (string.CompareTo), so an index here is the same printer's index there.
    /// </summary>
    public class ModelersByName : SortedList<string, Modeler>
    {
        public ModelersByName() : base(StringComparer.CurrentCulture)
        {
        }

        public void Add(Modeler modeler)
        {
            Add(modeler.Name, modeler);
        }

        public Modeler GetByIndex(int index)
        {
            return Values[index];
        }
    }
}
