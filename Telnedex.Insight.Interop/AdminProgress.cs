/*
 * PROGRESS REPORTING
 * 
 * The progress callback function will be invoked by the Admin DLL in a background thread.
 * The Admin DLL will STOP sending progress report messages until the progress callback function returns.
 * 
 * In windows forms programs, you MUST use InvokeRequired to enable UI updates.
 * It is critical that this facility be used.  You will get undefined behavior if you fail to use it.
 * See this web page for more details:  http://support.microsoft.com/kb/555796
 * 
 * Note however, that InvokeRequired is only needed for Windows Forms programs.  WPF programs should
 * use the way they are designed to update the UI.  Using Control.InvokeRequired in WPF will not work.
 * Further, attempting to update display elements in a WPF program will fail when the program is in
 * "AdminMode".  Therefore, you should only do display updates (i.e., move a progress meter) when
 * you are not in "AdminMode".  You can tell if you're in AdminMode by examining the InsightDataAccess.AdminMode property.
 */


using System;
using System.ComponentModel;
using System.Threading;
using System.Runtime.InteropServices;
using System.Globalization;
using System.Diagnostics;


namespace Telnedex.Insight.Interop
{
    /// <summary>
    /// Progress report from the admin DLL. It carries no job operation, unlike the Insight reports.
    /// </summary>
    public class AdminProgressChangedEventArgs : ProgressChangedEventArgs
    {
        #region Public elements

        public String Message { get; private set; }


        public AdminProgressChangedEventArgs( Int32 percentComplete, String message, Object state ) : 
            base( percentComplete, state ) 
        {
            Message = message;
        }
        #endregion
    }


    /// <summary>
    /// Relays admin DLL progress and stop polls. The stop flag can be cleared, so it can be
    /// reused across operations.
    /// </summary>
    internal static class AdminProgress
    {
        #region Public elements

        public static event EventHandler<AdminProgressChangedEventArgs> AdminProgressChanged;
        public static CultureInfo UICulture { get; set; }


        static AdminProgress()
        {
            // The flag starts cleared; stop requests stay in force until ClearInterrupt, so it
            // must be cleared before the next operation.
            interrupt = false;

            // The delegate fields are what keep these delegates alive while native code holds
            // them.
            progDelegate = new AdminInterop.AdminInteropProgressHandler( AdminProgressCallback );
            AdminInterop.SetAdminProgressCallback(progDelegate);

            interruptDelegate = new AdminInterop.AdminInteropInterruptedHandler(AdminInterruptCallback);
            AdminInterop.SetAdminInterruptedCallback(interruptDelegate);

            // The UI culture of whichever thread first touches this class; set it explicitly if
            // that thread is not the UI thread.
            UICulture = Thread.CurrentThread.CurrentUICulture;
        }
        

        /// <summary>
        /// The flag is not synchronised; the native side sees it on its next poll.
        /// </summary>
        public static void SetInterrupt()
        {
            interrupt = true;
        }


        public static void ClearInterrupt()
        {
            interrupt = false;
        }


        internal static void ForceInit()        // a dummy function that does nothing, just forces the class constructor to run
        { }

        #endregion


        #region Private elements

        private static AdminInterop.AdminInteropProgressHandler progDelegate;       // for preventing garbage collection
        private static AdminInterop.AdminInteropInterruptedHandler interruptDelegate;// for preventing garbage collection

        private static bool interrupt;


        /// <summary>
        /// Runs on a native background thread, and further reports wait until subscribers return.
        /// </summary>
        private static void AdminProgressCallback( [MarshalAs(UnmanagedType.I4)] Int32 percentage, String message )       // gets invoked by the unmanaged code
        {
            ProgressString ps = new ProgressString(message, UICulture);
            OnAdminProgressChanged(new AdminProgressChangedEventArgs(percentage, ps.DecodedString, null));
        }


        /// <summary>
        /// Returning true asks the admin DLL to stop its current work.
        /// </summary>
        private static Boolean AdminInterruptCallback( )
        {
            if (interrupt) Trace.WriteLine("** In AdminInterruptCallback, telling Admin to stop what it's doing **");

            return interrupt;
        }


        private static void OnAdminProgressChanged(AdminProgressChangedEventArgs e)     // our subscribers (clients) can't fire this event; so we do it for them
        {
            if (AdminProgressChanged != null)
            {
                AdminProgressChanged(null, e);
            }
        }

        #endregion                
    }
}
