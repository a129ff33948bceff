using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Windows.Forms;
using CmbInfo = PackMethods.CmbInfo;

namespace PrinterPacking
{
  public partial class PrinterPackingControl
  {
    /// <summary>
    /// How many days a P-class printer's wiper serves before the user is told to replace it.
    /// </summary>
    private const int PClassTipWipeDays = 7;

    //////////////////////////////////////////////////////////////////////
    //    layers of the sacrificial tower
    //////////////////////////////////////////////////////////////////////

    /// <summary>
    /// The number of layers the sacrificial tower is built to; 0 for no tower. The tower goes
    /// up to the highest layer at which the pack changes: the top of the highest job that ends
    /// below the tallest one. A full-height tower goes up to the top of the tallest job. Without
    /// recalcHeight the tower keeps the height it was last built to, counted in the first job's
    /// layers. A tower already in the pack is not counted.
    /// </summary>
    private int FindMaxChangeLevel(bool recalcHeight)
    {
      List<int> tops = new List<int>();
      foreach (CmbInfo cmb in _pm._cmbList) {
        if (!cmb.sacrificePart)
          tops.Add(cmb.numLayers);
      }
      if (tops.Count == 0)
        return 0;

      if (!recalcHeight) {
        CmbInfo first = _pm._cmbList.Find(c => !c.sacrificePart);
        if (_sacPartHeight <= 0 || first.sliceHeight <= 0)
          return 0;
        return (int)Math.Round((_sacPartHeight - first.zSecondLayer) / first.sliceHeight) + 2;
      }

      tops.Sort();
      int tallest = tops[tops.Count - 1];
      if (_fullHeightSacPart)
        return tallest;
      int level = 0;
      foreach (int top in tops) {
        if (top < tallest)
          level = top;
      }
      return level;
    }

    //////////////////////////////////////////////////////////////////////
    //    preventive maintenance after a job was sent: the tip wipe
    //
    //    _tipWipeDates holds one entry per printer, "<printer>\t<tips>\t<date>": the part
    //    numbers of the tips the printer last built with (space separated, none for the P
    //    class) and the day (yyyy-MM-dd) they were recorded, that is, the day the user was last
    //    told to replace the printer's tip wipe. A printer seen for the first time only gets
    //    its entry.
    //////////////////////////////////////////////////////////////////////

    /// <summary>
    /// A P-class printer has no tips in its jobs: its wiper is due every PClassTipWipeDays days.
    /// </summary>
    private void CheckPMConditionsPClass(string cmbName)
    {
      string printer = _modelerInfo.ModelerName;
      string tips;
      DateTime recorded;
      bool known = FindTipWipe(printer, out tips, out recorded);
      if (known && (DateTime.Today - recorded).TotalDays < PClassTipWipeDays)
        return;
      RecordTipWipe(printer, "");
      if (known) {
        MessageBox.Show(String.Format(rstr.GetString("PrinterPacking.TipWipePClassText"), printer, PClassTipWipeDays),
                        rstr.GetString("PrinterPacking.TipWipeTitle"), MessageBoxButtons.OK, MessageBoxIcon.Information);
      }
    }

    /// <summary>
    /// A T-class printer's tip wipe is replaced with its tips: the model and support tips of
    /// the job sent are compared with those the printer last built with, and a change is
    /// reminded. Tips without a valid part number are left out.
    /// </summary>
    private void CheckPMConditionsTClass(string cmbName)
    {
      CmbInfo sent = new CmbInfo(cmbName, false, -1);
      List<string> partNumbers = new List<string>();
      foreach (StringBuilder tip in new StringBuilder[] { sent.partTip, sent.supportTip }) {
        if (pvtValidPNString(tip.ToString()))
          partNumbers.Add(tip.ToString().Trim());
      }
      if (partNumbers.Count == 0)
        return;

      string printer = _modelerInfo.ModelerName;
      string tips = String.Join(" ", partNumbers.ToArray());
      string lastTips;
      DateTime recorded;
      bool known = FindTipWipe(printer, out lastTips, out recorded);
      if (known && lastTips == tips)
        return;
      RecordTipWipe(printer, tips);
      if (known) {
        MessageBox.Show(String.Format(rstr.GetString("PrinterPacking.TipWipeTClassText"), printer, tips),
                        rstr.GetString("PrinterPacking.TipWipeTitle"), MessageBoxButtons.OK, MessageBoxIcon.Information);
      }
    }

    private bool FindTipWipe(string printer, out string tips, out DateTime recorded)
    {
      tips = "";
      recorded = DateTime.MinValue;
      if (_tipWipeDates == null)
        return false;
      foreach (object item in _tipWipeDates) {
        string[] fields = (item as string ?? "").Split('\t');
        if (fields.Length == 3 && fields[0] == printer &&
            DateTime.TryParseExact(fields[2], "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out recorded)) {
          tips = fields[1];
          return true;
        }
      }
      return false;
    }

    private void RecordTipWipe(string printer, string tips)
    {
      if (_tipWipeDates == null)
        _tipWipeDates = new ArrayList();
      for (int i = _tipWipeDates.Count - 1; i >= 0; i--) {
        string entry = _tipWipeDates[i] as string;
        if (entry != null && entry.StartsWith(printer + "\t", StringComparison.Ordinal))
          _tipWipeDates.RemoveAt(i);
      }
      _tipWipeDates.Add(String.Format("{0}\t{1}\t{2}", printer, tips, DateTime.Today.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture)));
    }
  }
}
