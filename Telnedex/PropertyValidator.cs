using System;
using System.Linq;
using System.Reflection;

namespace Telnedex
{
    #region ValidationMgr

    public static class ValidationMgr
    {
        /// <summary>
        /// parentClass is the parent object of the property. This method will grab the
        /// validation attributes on the property and if there are any, it will then validate the value.
        /// </summary>
        /// <param name="parentClass">Parent class of the property.</param>
        /// <param name="propertyName">Property name</param>
        /// <param name="value">property value</param>
        public static void ValidateProp(object parentClass, string propertyName, object value)
        {
            try
            {
                PropertyInfo info = parentClass.GetType().GetProperty(propertyName);
                object[] attrs = info.GetCustomAttributes(typeof(PropertyValidator), false);
                if (attrs.Count() > 0)
                {
                    PropertyValidator validator = (PropertyValidator)attrs[0];
                    validator.Validate(info, value);
                }
            }
            catch (System.ArgumentOutOfRangeException)
            {
                throw;
            }
            catch (Exception e)
            {
                throw new Exception(String.Format("Unable to validate property {0}", propertyName), e);
            }
        }

        /// <summary>
        /// Method and methodName parameters are straighforward, as is value. parentClass is the parent object of method. This method will grab all of the
        /// validation attributes on the method and if there are any, it will then validate the method inputs.
        /// </summary>
        /// <param name="parentClass">Parent class of method.</param>
        /// <param name="methodName">Method name</param>
        /// <param name="paramName">Param name</param>
        /// <param name="value">Param value</param>
        public static void ValidateParam(object parentClass, string methodName, string paramName, object value)
        {
            try
            {
                MethodInfo methodInfo = parentClass.GetType().GetMethod(methodName);
                ParameterInfo[] pInfos = methodInfo.GetParameters();
                ParameterInfo pInfo = Array.Find<ParameterInfo>(pInfos, p => p.Name == paramName);

                if (pInfo != null)
                {
                    object[] attrs = pInfo.GetCustomAttributes(typeof(ParameterValidator), false);
                    if (attrs.Count() > 0)
                    {
                        ParameterValidator validator = (ParameterValidator)attrs[0];
                        validator.Validate(methodInfo, pInfo, value);
                    }
                }
            }
            catch (System.ArgumentOutOfRangeException)
            {
                throw;
            }
            catch (Exception e)
            {
                throw new Exception(String.Format("Unable to validate parameters for method {0}", methodName), e);
            }
            return;
        }

    }
    #endregion

    #region PropertyValidator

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
    #endregion

    #region ParameterValidator

    /// <summary>Method parameter validator (attribute)</summary>
    [AttributeUsage(AttributeTargets.Parameter, AllowMultiple = false)]
    public abstract class ParameterValidator : Attribute
    {
        /// <summary>Validate the referenced method and parameter.</summary>
        /// <param name="method">The method to which the attribute is attached.</param>
        /// <param name="paramInfo">The attribute is attached to this parameter of the method</param>
        /// <param name="value">The value to validate</param>
        /// <exception cref="System.ArgumentOutOfRangeException">
        /// Thrown if the value is not valid.
        /// </exception>
        public abstract void Validate(MethodInfo method, ParameterInfo paramInfo, object value);
    }
    #endregion

    #region Numeric Range Checked Property/Parameter attributes

    #region float

    /// <summary>Enforce valid value to be in a range</summary>
    public sealed class FloatParameterValidatorAttribute : ParameterValidator
    {
        private NumericRange range;

        /// <summary>Validate a method's <see cref="System.Single">float</see> parameter range.</summary>
        /// <param name="minValue">Lower limit value</param>
        /// <param name="inclMin">If true the lower limit is included in the range</param>
        /// <param name="maxValue">Upper limit value</param>
        /// <param name="inclMax">If true the upper limit is included in the range</param>
        public FloatParameterValidatorAttribute(float minValue, bool inclMin, float maxValue, bool inclMax)
        {
            range = new NumericRange(minValue, inclMin, maxValue, inclMax);
        }

        private NumericRange Range
        {
            get { return range; }
        }

        /// <summary>
        /// Validate the value for input to <see cref="System.Single">float</see> method parameter.
        /// </summary>
        /// <param name="method">The method to which the attribute is attached.</param>
        /// <param name="paramInfo">The attribute is attached to this parameter of the method.</param>
        /// <param name="value">The value to validate</param>
        /// <exception cref="System.ArgumentOutOfRangeException">Thrown if the value is not valid.</exception>
        public override void Validate(MethodInfo method, ParameterInfo paramInfo, object value)
        {
            float f = (float)value;
            if (!f.InRange(Range))
            {
                throw new ArgumentOutOfRangeException(paramInfo.Name, 
                    String.Format("{0} parameter (float) in {1}.{2} ({3}) must be in range {4}, Value was {5}",
                    paramInfo.Name, method.DeclaringType.Name, method.Name, method.Module, Range, f));
            }
        }
    }

    #endregion

    #endregion // Numeric Range Checked Property/Parameter attributes

}
