/*
 * PROGRESS REPORTING
 * 
 * The progress callback functions will be invoked by the Insight DLL in a background thread.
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
 */

using System;
using System.Runtime.InteropServices;
using System.Threading;
using System.Globalization;


namespace Telnedex.Insight.Interop
{
    /// <summary>
    /// Relays progress from Insight.dll to managed subscribers. The static constructor registers
    /// the callback, so the class must be initialised before any native work that reports progress
    /// starts.
    /// </summary>
    internal static class InsightProgress
    {
        #region Public elements

        public static event EventHandler<InsightProgressChangedEventArgs> InsightProgressChanged;
        /// <summary>
        /// Used when decoding progress strings. It defaults to the UI culture of whichever thread
        /// first touches this class, so it should be set explicitly if that thread is not the UI
        /// thread.
        /// </summary>
        public static CultureInfo UICulture { get; set; }


        static InsightProgress()
        {
            // create a permanent handle on the callback delegate so it won't be (or appear to be)
            // GC'd while the unmanaged code still holds the callback
            progDelegate = new InsightInterop.InteropProgressHandler(InsightProgressCallback);
            // Registers the callback once per process. It must come after the delegate is stored
            // in the static field, so that a reference exists while native code holds the pointer.
            InsightInterop.SetInsightProgressCallback(progDelegate);

            UICulture = Thread.CurrentThread.CurrentUICulture;
        }


        /// <summary>
        /// Touching this member runs the static constructor, so the callback can be registered at a
        /// chosen point instead of on first use.
        /// </summary>
        internal static void ForceInit()        // a dummy function that does nothing, just forces the class constructor to run
        {}

        #endregion


        #region Private elements

        private static InsightInterop.InteropProgressHandler progDelegate;      // for preventing garbage collection




        /// <summary>
        /// Runs on a native background thread. Subscribers are called synchronously on that thread,
        /// so they must marshal any UI updates themselves.
        /// </summary>
        private static void InsightProgressCallback( [MarshalAs(UnmanagedType.I4)] Int32 percentage, String message )
        {
            // The raw message, not the decoded text, is used to find the operation, so the
            // prefixes below match the native wording whatever the UI culture.
            ProgressString ps = new ProgressString(message, UICulture);
            OnInsightProgressChanged(new InsightProgressChangedEventArgs(percentage, ps.DecodedString, OperationFromProgressString(message), null));
        }


        private static void OnInsightProgressChanged(InsightProgressChangedEventArgs e)     // our subscribers (clients) can't fire this event; so we do it for them
        {
            // Raising here with no subscribers would throw a null reference on the native thread,
            // so the handlers are read once: a subscriber may detach meanwhile.
            EventHandler<InsightProgressChangedEventArgs> handler = InsightProgressChanged;
            if (handler != null)
            {
                handler(null, e);
            }
        }



        /// <summary>
        /// Maps a message prefix to a job step. The match is case-sensitive and checked in order;
        /// unknown text gives None. A null message would throw.
        /// </summary>
        private static JobOperations OperationFromProgressString( String message )
        {
            JobOperations theOp = JobOperations.None;

            if      (message.StartsWith("Slicing at"))              theOp = JobOperations.SliceModel;      
            else if (message.StartsWith("Supports at"))             theOp = JobOperations.CreateBuildSupport;
            else if (message.StartsWith("Detecting support"))       theOp = JobOperations.AutoDetectSupports;
            else if (message.StartsWith("Finding interior"))        theOp = JobOperations.AutoFillShell;
            else if (message.StartsWith("Create toolpath"))         theOp = JobOperations.CreateToolpath;
            else if (message.StartsWith("Writing toolpath"))        theOp = JobOperations.SaveToolpath;

            return theOp;
        }

        #endregion
    }
}
