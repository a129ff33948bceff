namespace PrinterPacking
{
  /// <summary>
  /// Gives the text shown for a CMB build mode ("fine", "draft", ...).
  /// </summary>
  public delegate string BuildModeStringHandler(string buildMode);
}
