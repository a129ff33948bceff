/*
 * PROGRESS REPORTING
 * 
 * The progress callback functions will be invoked by the Spdq DLL in a background thread.
 * The Spdq DLL will STOP sending progress report messages until the progress callback function returns.
 * 
 * In windows forms programs, you MUST use InvokeRequired to enable UI updates.
 * It is critical that this facility be used.  You will get undefined behavior if you fail to use it.
 * See this web page for more details:  http://support.microsoft.com/kb/555796
 * 
 * Note however, that InvokeRequired is only needed for Windows Forms programs.  WPF programs should
 * use the mechanism they are designed to use.  It will not work properly to use Control.InvokeRequired.
 * Further, attempting to update display elements in a WPF program will fail when the program is in
 * "AdminMode".  Therefore, you should only do display updates (i.e., move a progress meter) when
 * you are not in "AdminMode".  You can tell if you're in AdminMode by examining the DataAccess.AdminMode property.
 * 
 * Note finally, that you may find it necessary to enforce FIFO ordering of messages received
 * from the Spdq Dll.  In particular, when doing a cancelable operation, the application
 * may find it necessary to enqueue messages and act on them when the Spdq Invoker's
 * completion notification message is received rather than by directly acting on the
 * message received from the Spdq DLL.
 * 
 * The Insight implementation does not appear to require this ordering, but Spdq might require it.
 */

using System;
using System.Threading;
using System.Runtime.InteropServices;
using System.Globalization;
using System.Diagnostics;


namespace Telnedex.Insight.Interop
{
    /// <summary>
    /// Relays progress from the Spdq DLL and answers its polls asking whether to stop. Both
    /// callbacks are registered in the static constructor.
    /// </summary>
    internal static class SpdqProgress
    {
        #region Public elements

        public static event EventHandler<InsightProgressChangedEventArgs> SpdqProgressChanged;
        public static CultureInfo UICulture { get; set; }


        static SpdqProgress()
        {
            // Stop requests start cleared; ClearInterrupt clears them again after a cancelled command.
            interrupt = false;

            // create a permanent handle on the callback delegates so they won't be (or appear to be)
            // GC'd while the unmanaged code still holds the callbacks
            progDelegate = new SpdqInterop.SpdqInteropProgressHandler(SpdqProgressCallback);
            // The delegates are kept in static fields so they stay reachable for as long as the
            // native code may call them.
            SpdqInterop.SetSpdqProgressCallback(progDelegate);

            interruptDelegate = new SpdqInterop.SpdqInteropInterruptHandler(SpdqInterruptCallback);
            SpdqInterop.SetSpdqInterruptedCallback(interruptDelegate);

            UICulture = Thread.CurrentThread.CurrentUICulture;
        }


        /// <summary>
        /// The flag is not volatile or locked; it is only read when the native side polls, so a
        /// stop takes effect on the next poll, not at once.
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

        private static SpdqInterop.SpdqInteropProgressHandler progDelegate;         // for preventing garbage collection
        private static SpdqInterop.SpdqInteropInterruptHandler interruptDelegate;   // for preventing garbage collection

        private static bool interrupt;



        private static void SpdqProgressCallback([MarshalAs(UnmanagedType.I4)]Int32 percentage, String message)
        {
            // Logs every report, so high-frequency progress produces many trace lines.
            Trace.WriteLine(String.Format("=> SpdqProgress.SpdqProgressCallback, pct={0}, msg={1}", percentage, message));

            ProgressString ps = new ProgressString(message, UICulture);
            // Every Spdq report is tagged as toolpath optimisation, whatever its text says.
            OnSpdqProgressChanged(new InsightProgressChangedEventArgs(percentage, ps.DecodedString, JobOperations.ToolpathOptimization, null));
        }


        /// <summary>
        /// Polled by the native DLL; returning true asks it to stop the current work.
        /// </summary>
        private static bool SpdqInterruptCallback()
        {
            if (interrupt) Trace.WriteLine("** In SpdqInterruptCallback, telling Spdq to stop what it's doing **");

            return interrupt;
        }


        private static void OnSpdqProgressChanged(InsightProgressChangedEventArgs e)     // our subscribers (clients) can't fire this event; so we do it for them
        {
            // Subscribers run on the native thread, and further reports wait until they return.
            if (SpdqProgressChanged != null)
            {
                SpdqProgressChanged(null, e);
            }
        }

        #endregion
    }
}
