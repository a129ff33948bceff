using System;
using System.Reflection;

namespace Telnedex
{
    /// <summary>
    /// represents an attribute class created to validate properties
    /// </summary>
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false)]
    public abstract class PropertyValidator : Attribute
    {
        /// <summary>
        /// throws an exception if the given value to the given property are not valid
        /// </summary>
        /// <param name="propInfo">info about the property being validated against</param>
        /// <param name="value">the value that was/is/will be in propInfo.Name// being validated</param>
        public abstract void Validate(PropertyInfo propInfo, object value);
    }
}
