using System;
using System.Windows.Forms;

namespace PrinterPacking
{
  /// <summary>
  /// The packing tab's helpers: the engine calls and printer classes of PackMethods.Module1, the
  /// size of the job the info dialog last showed, and the window calls the screen print makes.
  /// Those are done with Windows Forms' own calls, so they act on this program's windows only.
  /// </summary>
  public class Module1 : PackMethods.Module1
  {
    /// <summary>
    /// Width (X) and depth (Y), in inches, of the job CmbInfoDlg last showed.
    /// </summary>
    public static double cmbSizeX;

    public static double cmbSizeY;

    protected Module1()
    {
    }

    /// <summary>
    /// The handle of this program's active window, or zero when another program is in front.
    /// </summary>
    public static IntPtr GetForegroundWindow()
    {
      Form active = Form.ActiveForm;
      return active == null ? IntPtr.Zero : active.Handle;
    }

    /// <summary>
    /// Activates the window and returns the handle of the window that was active before.
    /// </summary>
    public static IntPtr SetActiveWindow(IntPtr hWnd)
    {
      IntPtr previous = GetForegroundWindow();
      Form window = Control.FromHandle(hWnd) as Form;
      if (window != null)
        window.Activate();
      return previous;
    }

    /// <summary>
    /// Brings the window to the front, restored if it was minimised, and activates it.
    /// </summary>
    public static void SwitchToThisWindow(IntPtr hWnd, bool fAltTab)
    {
      Form window = Control.FromHandle(hWnd) as Form;
      if (window == null)
        return;
      if (window.WindowState == FormWindowState.Minimized)
        window.WindowState = FormWindowState.Normal;
      window.BringToFront();
      window.Activate();
    }
  }
}
