using System;
using System.Linq;
using System.Reflection;
using Telnedex.Extensions;

namespace Telnedex
{
    /// <summary>
    /// A validator attribute used to limit a string to only have a restricted number of values
    /// </summary>
    public sealed class DiscreteStringValidatorAttribute : PropertyValidator
    {
        #region ctors
        /// <summary>
        /// Create a DiscreteStringValidator
        /// </summary>
        /// <param name="allowedValues">the values the string is allowed to have</param>
        public DiscreteStringValidatorAttribute(string[] allowedValues)
        {
            this.AllowedValues = allowedValues;
        }
        #endregion ctors

        /// <summary>
        /// Array of valid values for this string
        /// </summary>
        public string[] AllowedValues { get; set; }

        /// <summary>
        /// performs the Validation for the DiscreteStringValidator
        /// </summary>
        /// <param name="propInfo">the property being validated against</param>
        /// <param name="value">value to test</param>
        public override void Validate(PropertyInfo propInfo, object value)
        {
            // Any non-string value throws InvalidCastException here. A null value passes only if
            // AllowedValues itself contains null.
            string val = (string)value;
            // The match is exact and case-sensitive. A null AllowedValues makes Contains throw
            // ArgumentNullException.
            bool isContained = AllowedValues.Contains(val);
            if (!isContained)
            {
                // The exception's parameter name is the property name, and the message lists every
                // allowed value.
                throw new ArgumentOutOfRangeException(propInfo.Name, string.Format("{0} property (string) must be one of [{1}], Value was '{2}'", propInfo.Name, AllowedValues.ToStringDelimited(), val));
            }
        }
    }
}
