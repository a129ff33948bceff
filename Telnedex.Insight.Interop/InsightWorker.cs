using System;
using System.ComponentModel;
using System.Globalization;
using System.Text;
using System.Threading;
using System.Diagnostics;

namespace Telnedex.Insight.Interop
{
    #region Workers

    /// <summary>
    /// Handles Insight commands that potentially take long enough to merit
    /// doing asynchronously.
    /// This is not to capitalize on having a background worker thread per se.
    /// Rather, it's to always be in a separate thread with respect to the
    /// UI thread, so that progress can be reported.
    /// </summary>
    class InsightWorker
    {
        #region Private members

        /// <summary>
        /// Object to set up async stuff again UI thread and to post events back.
        /// </summary>
        AsyncOperation                                   asyncOp;
        BackgroundWorker                                 bgInsightCommandWorker;
        AutoResetEvent                                   arEventCancel = null;
        SendOrPostCallback                               doInsightCommandProgressDelegate;
        SendOrPostCallback                               doInsightCommandCompletedDelegate;
        SendOrPostCallback                               doAdminCommandProgressDelegate;
        SendOrPostCallback                               doAdminCommandCompletedDelegate;

        OperationStateManager                            operState; // keep track of the state our BackgroundWorker thread
        WhichUnmanagedDLL                                unmanagedDLL; // the engine of the running command
        event EventHandler<DoInsightCommandProgressEventArgs> _doInsightCommandProgress;
        event EventHandler<DoInsightCommandCompletedEventArgs> _doInsightCommandCompleted;
        event EventHandler<DoAdminCommandProgressEventArgs>    _doAdminCommandProgress;
        event EventHandler<DoAdminCommandCompletedEventArgs>   _doAdminCommandCompleted;
        
        #endregion

        #region events

        internal event EventHandler<DoInsightCommandProgressEventArgs> DoInsightCommandProgress
        {
            add    { _doInsightCommandProgress += value; }
            remove { _doInsightCommandProgress -= value; }
        }
        internal event EventHandler<DoInsightCommandCompletedEventArgs> DoInsightCommandCompleted
        {
            add    { _doInsightCommandCompleted += value; }
            remove { _doInsightCommandCompleted -= value; }
        }
        internal event EventHandler<DoAdminCommandProgressEventArgs> DoAdminCommandProgress
        {
            add    { _doAdminCommandProgress += value; }
            remove { _doAdminCommandProgress -= value; }
        }
        internal event EventHandler<DoAdminCommandCompletedEventArgs> DoAdminCommandCompleted
        {
            add    { _doAdminCommandCompleted += value; }
            remove { _doAdminCommandCompleted -= value; }
        }

        #endregion

        /// <summary>
        /// Cancel an Insight command that's in progress.  Thread safe.
        /// </summary>
        internal void CancelAsync()
        {
            int threadID = System.Threading.Thread.CurrentThread.ManagedThreadId;
            Trace.WriteLine(String.Format("=> InsightWorker.CancelAsync, thread is {0}", threadID));
            try {
                Trace.WriteLine("* CancelAsync trying to lock");
                // The same lock guards operState in DoInsightCommandAsync, RunWorkerCompleted and
                // the completion raisers, so cancel and completion never change the state at once.
                lock(this) {
                    Trace.WriteLine("* CancelAsync got lock, initiating cancellation");
                    // Cancel is only meaningful while a command runs; calling it when idle only
                    // writes a trace line.
                    if (operState.State == InsightOperationState.InProgress) {
                        operState.Cancel();
                        // The event exists only while a cancel is being waited on; DoWork sets it
                        // in its finally block only when it sees a canceled state and a non-null
                        // event.
                        arEventCancel = new AutoResetEvent(false);
                        bgInsightCommandWorker.CancelAsync();
                        // The wait is capped at one second, so a native call that never returns
                        // cannot hold the lock forever; after a timeout the command may still be
                        // running.
                        arEventCancel.WaitOne(1000);    // let's give the bg thread a chance to clean up. But not too long.
                        // Clearing the field makes a late-finishing DoWork skip the Set call, so
                        // it never signals an event nobody waits on.
                        arEventCancel = null;
                    }
                    else
                        Trace.WriteLine("* CancelAsync detected while nothing was in progress");
                    Trace.WriteLine("* CancelAsync done, releasing lock");
                }
            } catch (Exception ex) {
                Trace.WriteLine(String.Format("*** Crash in InsightWorker.CancelAsync.  {0}", ex.ToString()));
            }
            Trace.WriteLine("<= InsightWorker.CancelAsync");
        }

        /// <summary>
        /// Asynchronously do an Insight command.
        /// </summary>
        public void DoInsightCommandAsync(string command, object userState, WhichUnmanagedDLL unmanagedDLL)
        {
            Trace.WriteLine(String.Format("=> InsightWorker.DoInsightCommandAsync for [{0}] state = {1}", command, operState.ToString()));
            // Start runs under the lock so a concurrent CancelAsync sees either the old state or
            // InProgress, never a half-updated one.
            lock (this) {
                operState.Start();
            }
            this.unmanagedDLL = unmanagedDLL;

            // Set up the BackgroundWorker that does the actual job
            bgInsightCommandWorker = new BackgroundWorker();
            bgInsightCommandWorker.WorkerSupportsCancellation = true;
            bgInsightCommandWorker.DoWork += new DoWorkEventHandler(bgInsightCommandWorker_DoWork);
            bgInsightCommandWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(bgInsightCommandWorker_RunWorkerCompleted);

            // Get ready to let the current UI thread know about results/progress,
            // if our caller wants to know about that.
            asyncOp = AsyncOperationManager.CreateOperation(userState);

            Trace.WriteLine("* DoInsightCommandAsync launching BackgroundWorker");
            // The command and target engine travel together in InsightWork, which DoWork fills
            // with the result and hands back through e.Result.
            bgInsightCommandWorker.RunWorkerAsync(new InsightWork(command, unmanagedDLL));
            Trace.WriteLine(String.Format("<= InsightWorker.DoInsightCommandAsync for [{0}]", command));

        }   // DoInsightCommandAsync #

        #region construct/destruct

        /// <summary>
        /// Constructor
        /// </summary>
        public InsightWorker()
        {
            doInsightCommandProgressDelegate = new SendOrPostCallback(OnDoInsightCommandProgress);
            doInsightCommandCompletedDelegate = new SendOrPostCallback(OnDoInsightCommandCompleted);
            doAdminCommandProgressDelegate = new SendOrPostCallback(OnDoAdminCommandProgress);
            doAdminCommandCompletedDelegate = new SendOrPostCallback(OnDoAdminCommandCompleted);
            operState = new OperationStateManager();
 
        }   // constructor #

        #endregion

        #region BackgroundWorker code

        void bgInsightCommandWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            string cmd = ((InsightWork)e.Argument).Command;
            Trace.WriteLine(String.Format("=> InsightWorker.bgInsightCommandWorker_DoWork for [{0}]", cmd));
            
            // Make sure we're still cool; if we're canceling, don't do the real work.
            if (operState.State == InsightOperationState.InProgress) {
                InsightWork iw = null;
                StringBuilder cmdResult = null;
                try {
                    iw = (InsightWork)e.Argument;

                    // Set up the progress reporting stuff. Doing it here as opposed to the constructor
                    // guarantees that they'll be out of effect after the call until the next async Insight command, won't they?
                    cmdResult = new StringBuilder(200);
                    // Progress handlers are attached per command and removed in the finally block;
                    // leaving one attached would keep forwarding engine progress after the command
                    // ends.
                    if (iw.UnmanagedDLL == WhichUnmanagedDLL.Insight)
                        InsightProgress.InsightProgressChanged += new EventHandler<InsightProgressChangedEventArgs>(InsightProgress_InsightProgressChanged);
                    else if (iw.UnmanagedDLL == WhichUnmanagedDLL.Admin)
                        AdminProgress.AdminProgressChanged += new EventHandler<AdminProgressChangedEventArgs>(AdminProgress_AdminProgressChanged);
                    else
                        SpdqProgress.SpdqProgressChanged += new EventHandler<InsightProgressChangedEventArgs>(InsightProgress_InsightProgressChanged);
                    
                    // This InsightInvoker stuff is here to shutup this warning when running with the Debugger attached:
                    // An unhandled exception of type 'System.AccessViolationException' occurred in NoodlesControl.dll
                    // Fatal error. The engine has encountered an error that's making it unstable. So it is going to exit.
                    int threadID = System.Threading.Thread.CurrentThread.ManagedThreadId;
                    Trace.WriteLine(String.Format("* InsightWorker.bgInsightCommandWorker_DoWork, pre-Invoke, cmd={0}, TID={1}", iw.Command, threadID.ToString(CultureInfo.InvariantCulture)));
                    // The engine selected here must match the one whose progress event was
                    // subscribed above, or progress and cancellation will not reach this command.
                    if (iw.UnmanagedDLL == WhichUnmanagedDLL.Insight)
                        InsightInvoker.Instance.Invoke ( new APIDelegates.CommandResultDelegate(InsightInterop.doInsightCmd),
                            new object[] { iw.Command, cmdResult, cmdResult.Capacity});
                    else if (iw.UnmanagedDLL == WhichUnmanagedDLL.Admin)
                        AdminInvoker.Instance.Invoke ( new APIDelegates.CommandResultDelegate(AdminInterop.doAdminCmd),
                            new object[] { iw.Command, cmdResult, cmdResult.Capacity});
                    else
                        SpdqInvoker.Instance.Invoke( new APIDelegates.CommandResultDelegate(SpdqInterop.doSpdqCmd),
                            new object[] { iw.Command, cmdResult, cmdResult.Capacity});
                    threadID = System.Threading.Thread.CurrentThread.ManagedThreadId;
                    Trace.WriteLine(String.Format("* InsightWorker.bgInsightCommandWorker_DoWork, post-Invoke, cmd={0}, TID={1}, detaching prog CB", iw.Command, threadID.ToString(CultureInfo.InvariantCulture)));

                }
                finally
                {
                    // Detaching must mirror the branch used to attach; an unmatched pair leaves a
                    // static event holding this worker.
                    if (iw.UnmanagedDLL == WhichUnmanagedDLL.Insight)
                        InsightProgress.InsightProgressChanged -= InsightProgress_InsightProgressChanged;
                    else if (iw.UnmanagedDLL == WhichUnmanagedDLL.Admin) {
                        AdminProgress.AdminProgressChanged -= AdminProgress_AdminProgressChanged;
                        // The admin interrupt flag is cleared after each admin command so a cancel
                        // does not carry over to the next one.
                        AdminProgress.ClearInterrupt();
                    }
                    else
                        SpdqProgress.SpdqProgressChanged -= InsightProgress_InsightProgressChanged;
                    // A cancel of an Insight or Spdq command also stops Spdq; that flag is cleared
                    // after the command as well, so it does not stop the next Spdq command.
                    if (iw.UnmanagedDLL != WhichUnmanagedDLL.Admin && operState.InCanceledState)
                        SpdqProgress.ClearInterrupt();
                    // The result is stored even when the native call threw, so a partial buffer
                    // still reaches the completion handler.
                    iw.CmdResult = cmdResult.ToString();
                    e.Result = iw;
                    // Wakes CancelAsync only if it is still waiting; the null check covers a
                    // cancel that already timed out. The field is read once, since a timed-out
                    // cancel clears it meanwhile.
                    AutoResetEvent cancelWaiter = arEventCancel;
                    if (operState.InCanceledState && (cancelWaiter != null))
                        cancelWaiter.Set();
                }
            }
            Trace.WriteLine(String.Format("<= InsightWorker.bgInsightCommandWorker_DoWork for [{0}]", cmd));
        }   // bgInsightCommandWorker_DoWork #

        void bgInsightCommandWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            Trace.WriteLine(String.Format("=> InsightWorker.bgInsightCommandWorker_RunWorkerCompleted"));

            // Stays empty when DoWork threw, with the exception reaching the caller through
            // e.Error, or when a cancel came before DoWork started the command.
            string result = "";
            if (e.Error == null && e.Result != null) {
                var iw = (InsightWork)e.Result;
                Trace.WriteLine(String.Format("- In InsightWorker.bgInsightCommandWorker_RunWorkerCompleted, cmd=[{0}], result=[{1}]", iw.Command, iw.CmdResult));
                result = iw.CmdResult;
            }
            
            // Do some state management, which we need to have done in a thread safe manner
            Trace.WriteLine("* _RunWorkerCompleted waiting on lock");
            lock (this) {
                Trace.WriteLine("* _RunWorkerCompleted got lock, continuing w/operState check");
                // A canceled operation keeps its canceled state so the completion args report
                // Cancelled as true.
                if (!operState.InCanceledState) // otherwise it's already been done
                    operState.Complete();
            }

            // Post the result.  The error, if any, is encapsulated in the result object.
            // We could have put it there right when it was first generated, of course, but why fuss when we have this ready-made object at hand.
            Trace.WriteLine("* bgInsightCommandWorker_RunWorkerCompleted -> asyncOp.PostOperationCompleted");
            // Posting completion ends asyncOp; no further Post calls may be made for this command
            // after this line.
            // An Admin command completes through the admin completion event.
            if (unmanagedDLL == WhichUnmanagedDLL.Admin)
                asyncOp.PostOperationCompleted(doAdminCommandCompletedDelegate,
                    new DoAdminCommandCompletedEventArgs(result, e.Error, operState.InCanceledState, asyncOp.UserSuppliedState));
            else
                asyncOp.PostOperationCompleted(doInsightCommandCompletedDelegate, 
                    new DoInsightCommandCompletedEventArgs(result, e.Error, operState.InCanceledState, asyncOp.UserSuppliedState));
            Trace.WriteLine(String.Format("<= InsightWorker.bgInsightCommandWorker_RunWorkerCompleted for {0}",
                asyncOp.UserSuppliedState.ToString()));    
        }   // bgInsightCommandWorker_RunWorkerCompleted #
        
        #endregion

        #region Internal event handlers to post back progress status

        /// <summary>
        /// Event handler for Insight's Slicer
        /// </summary>
        void InsightProgress_InsightProgressChanged(object sender, InsightProgressChangedEventArgs e)
        {
            // Cancellation is acted on from inside a progress callback, since the native call
            // blocks and this is where control returns to managed code while it runs.
            if (bgInsightCommandWorker.CancellationPending) {
                Trace.WriteLine("* InsightWorker.InsightProgress_InsightProgressChanged detected cancellation request, doing interrupts");
                try {
                    // Let's interrupt.  No need to report on that, because it's implied by the call to bgInsightCommandWorker_DoWork
                    InsightInterop.doInsightCmd("interruptShow", null, 0);
                    SpdqInterop.doSpdqCmd("interruptSpdq", null, 0);
                    SpdqProgress.SetInterrupt();
                } catch (Exception ex) {
                    Trace.WriteLine(String.Format("*** Exception in InsightWorker.InsightProgress_InsightProgressChanged. {0}", ex.ToString())); 
                }
            } else {
                // post the status; someone above us is watching.
                asyncOp.Post(doInsightCommandProgressDelegate, 
                    new DoInsightCommandProgressEventArgs(e.ProgressPercentage, e.Message, e.Operation, asyncOp.UserSuppliedState));
            }

        }

        /// <summary>
        /// Event handler for Insight's Admin stuff
        /// </summary>
        void AdminProgress_AdminProgressChanged(object sender, AdminProgressChangedEventArgs e)
        {
            // Admin cancellation also interrupts the Insight engine, the same as the slicer
            // handler does.
            if (bgInsightCommandWorker.CancellationPending) {
                Trace.WriteLine("* InsightWorker.AdminProgress_AdminProgressChanged detected cancellation request, doing interrupts");
                try {
                    // Let's interrupt.  No need to report on that, because it's implied by the call to bgInsightCommandWorker_DoWork
                    InsightInterop.doInsightCmd("interruptShow", null, 0);
                    AdminInterop.doAdminCmd("interruptAdmin", null, 0);
                    AdminProgress.SetInterrupt();
                } catch (Exception ex) {
                    Trace.WriteLine(String.Format("*** Exception in InsightWorker.AdminProgress_AdminProgressChanged. {0}", ex.ToString())); 
                }
            } else {
                // post the status; someone above us is watching.
                asyncOp.Post(doAdminCommandProgressDelegate, 
                    new DoAdminCommandProgressEventArgs(e.ProgressPercentage, e.Message, asyncOp.UserSuppliedState));
            }

        }   // AdminProgress_AdminProgressChanged

        #endregion

        #region internal event RAISERS

        void OnDoInsightCommandProgress(object args)
        {
            DoInsightCommandProgressEventArgs upArgs = (DoInsightCommandProgressEventArgs)args;
            if (_doInsightCommandProgress != null)
                _doInsightCommandProgress(this, upArgs);
        }
        void OnDoInsightCommandCompleted(object args)
        {
            Trace.WriteLine("=> InsightWorker.OnDoInsightCommandCompleted");
            DoInsightCommandCompletedEventArgs upArgs = (DoInsightCommandCompletedEventArgs)args;
            // The state is reset on the caller's thread before handlers run, so a handler may
            // start the next command right away.
            lock (this) 
                operState.Reset();
            if (_doInsightCommandCompleted != null)
                _doInsightCommandCompleted(this, upArgs);
            Trace.WriteLine("<= InsightWorker.OnDoInsightCommandCompleted");
        }
        void OnDoAdminCommandProgress(object args)
        {
            DoAdminCommandProgressEventArgs upArgs = (DoAdminCommandProgressEventArgs)args;
            if (_doAdminCommandProgress != null)
                _doAdminCommandProgress(this, upArgs);
        }
        void OnDoAdminCommandCompleted(object args)
        {
            // This trace text names the Insight raiser although this is the admin completion path.
            Trace.WriteLine("=> InsightWorker.OnDoInsightCommandCompleted");
            DoAdminCommandCompletedEventArgs upArgs = (DoAdminCommandCompletedEventArgs)args;
            lock (this) 
                operState.Reset();
            if (_doAdminCommandCompleted != null)
                _doAdminCommandCompleted(this, upArgs);
            Trace.WriteLine("<= InsightWorker.OnDoAdminCommandCompleted");
        }

        #endregion

    }   // class InsightWorker #
    #endregion
}
