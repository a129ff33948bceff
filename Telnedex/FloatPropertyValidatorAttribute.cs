/*
 * Checks a float property value against a numeric range built from the four constructor arguments.
 * It throws ArgumentOutOfRangeException, naming the property, the range and the value, when the
 * value falls outside.
 */
using System;
using System.Reflection;


namespace Telnedex
{
  public sealed class FloatPropertyValidatorAttribute : PropertyValidator
  {
    private NumericRange range;

    public FloatPropertyValidatorAttribute(float minValue, bool inclMin, float maxValue, bool inclMax)
    {
      this.range = new NumericRange(minValue, inclMin, maxValue, inclMax);
    }
    private NumericRange Range { get { return this.range; } }
     
    public override void Validate(PropertyInfo propInfo, object value)
    {
      // The unboxing cast needs a boxed float exactly: a boxed double or int throws
      // InvalidCastException, and null throws NullReferenceException.
      float floatValue = (float)value;
      if (!floatValue.InRange(this.Range))
      {
        throw new ArgumentOutOfRangeException(propInfo.Name, String.Format("{0} property (float) must be in range {1}, Value was {2}", propInfo.Name, this.Range, floatValue));
      }
    }
  }
}
