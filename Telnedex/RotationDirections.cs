/*
 * Six signed axis directions; ToCmdString maps each to text such as "-X".
 */
namespace Telnedex
{
  public enum RotationDirections
  {
    XPos,
    XNeg,
    YPos,
    YNeg,
    ZPos,
    ZNeg
  }
}
