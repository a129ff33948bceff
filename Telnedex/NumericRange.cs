using System;
using System.Text;

namespace Telnedex
{
    /// <summary>Defines a numeric range.</summary>
    public class NumericRange
    {
        /// <summary>Initialize a new instance with lower and upper range limits. If MinIncl is true the minimum value is included in the range.
        /// If MaxIncl is true the maximum value is included in the range.</summary>
        /// <param name="min">The lower range limit.</param>
        /// <param name="minIncl">If true the lower limit is included in the range.</param>
        /// <param name="max">The upper range limit.</param>
        /// <param name="maxIncl">If true the supper limit is included in the range.</param>
        public NumericRange(object min, bool minIncl, object max, bool maxIncl)
        {
            Min= min;
            Max = max;
            MinIncl = minIncl;
            MaxIncl = maxIncl;
        }

        /// <summary>Gets or sets the numeric range lower limit.</summary>
        /// <value>The lower limit value.</value>
        public object Min { get; set; }

        /// <summary>Gets or sets the numeric range upper limit.</summary>
        /// <value>The upper limit value.</value>
        public object Max { get; set; }

        /// <summary>Gets or sets if the lower limit is included in the range.</summary>
        /// <value>If true the lower limit is part of the range.</value>
        public bool MinIncl { get; set; }

        /// <summary>Gets or sets if the upper limit is included in the range.</summary>
        /// <value>If true the upper limit is part of the range.</value>
        public bool MaxIncl { get; set; }

        /// <summary>
        /// Gets if the value is within this range.
        /// </summary>
        /// <param name="value">The value to test.</param>
        /// <returns>True if the value is withing this range.</returns>
        public bool Contains(object value)
        {
            dynamic v = value;
            return
                (MinIncl ? v >= (dynamic)Min : v > (dynamic)Min) &&
                (MaxIncl ? v <= (dynamic)Max : v < (dynamic)Max);
        }

        /// <summary>
        /// Converts the value of this instance to its equivalent string representation.
        /// </summary>
        /// <returns>The string representation of this instance.</returns>
        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append(MinIncl ? "[" : "(");
            sb.Append(String.Format("{0},{1}", Min, Max));
            sb.Append(MaxIncl ? "]" : ")");
            return sb.ToString();
        }
    }
}
