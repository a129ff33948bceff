using System;
using System.Collections;

namespace PrinterPacking
{
  /// <summary>
  /// The packing tab's settings kept between runs (PrinterPackingControl.SaveSettings and
  /// RestoreSettings write and read them with a BinaryFormatter).
  /// </summary>
  [Serializable]
  public class PrinterPackingSettings
  {
    /// <summary>
    /// The program's build (revision) number when the settings were saved.
    /// </summary>
    public int LastBuild;

    /// <summary>
    /// The prior-version prompt is not to be shown again.
    /// </summary>
    public bool DontShow;

    /// <summary>
    /// The screen is printed after each download.
    /// </summary>
    public bool PrintOnDownload;

    public bool UseSacPart;

    public bool FullHeightSacPart;

    /// <summary>
    /// The tip wipe records, one string per printer (see PrinterPackingControl).
    /// </summary>
    public ArrayList TipWipeDates;
  }
}
