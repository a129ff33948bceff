namespace Telnedex
{
  public static class RotationDirectionsExtensions
  {
    /// <summary>
    /// A convenience method to create a string based on the enum name.
    /// </summary>
    /// <param name="dir"></param>
    /// <returns></returns>
    public static string ToCmdString(this RotationDirections dir)
    {
      // A value outside the six members yields an empty string, not an exception.
      string result = "";
      switch (dir)
      {
        case RotationDirections.XNeg:
          result = "-X";
          break;
        case RotationDirections.XPos:
          result = "+X";
          break;
        case RotationDirections.YNeg:
          result = "-Y";
          break;
        case RotationDirections.YPos:
          result = "+Y";
          break;
        case RotationDirections.ZNeg:
          result = "-Z";
          break;
        case RotationDirections.ZPos:
          result = "+Z";
          break;
      }
      return result;
    }
  }
}
