using System;
using System.Threading;

namespace Telnedex
{
    /// <summary>
    /// Provides data for the JobProcessing event.
    /// </summary>
    public class JobProcessingEventArgs : EventArgs
    {
        /// <summary>
        /// The job whose progress has changed.
        /// </summary>
        public readonly JobProgressInfo JobProgress;

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="jobProgress">An object that contains the data to be carried by the event.</param>
        public JobProcessingEventArgs(JobProgressInfo jobProgress)
        {
            this.JobProgress = jobProgress;
        }
    }

    /// <summary>
    /// Provides data for the ProcessingProgress event.
    /// </summary>
    public class OperationProgressEventArgs : EventArgs
    {
        /// <summary>
        /// Unlike the error, aborted and completed args, this carries no DoneEvent, so subscribers
        /// have nothing to signal back.
        /// </summary>
        public readonly OperationProgressInfo OperationProgress;

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="operationProgress">Operation progress info.</param>
        public OperationProgressEventArgs(OperationProgressInfo operationProgress)
        {
            this.OperationProgress = operationProgress;
        }
    }

    /// <summary>
    /// Provides data for the ProcessingError event.
    /// </summary>
    public class ProcessingErrorEventArgs : EventArgs
    {
        /// <summary>
        /// Indicates the operation that was in progress when the error type.
        /// </summary>
        public readonly JobOperations Operation;
        /// <summary>
        /// Represents the error.
        /// </summary>
        public readonly Exception Error;
        /// <summary>
        /// Indicates if a recovery option exists.
        /// </summary>
        public readonly bool Recoverable;
        /// <summary>
        /// Subscriber must signal back to resume processing.
        /// </summary>
        public readonly AutoResetEvent DoneEvent;

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="operation">Indicates the operation that was in progress when the error type.</param>
        /// <param name="error">Represents the error.</param>
        /// <param name="recoverable">Indicates if a recovery option exists.</param>
        /// <param name="doneEvent">Subscriber must signal back to resume processing.</param>
        public ProcessingErrorEventArgs(JobOperations operation, Exception error, bool recoverable, AutoResetEvent doneEvent)
        {
            this.Operation = operation;
            this.Error = error;
            this.Recoverable = recoverable;
            // The raising side waits on this event, and a subscriber that never calls Set leaves
            // processing blocked. An AutoResetEvent releases one waiter per Set and then resets,
            // so exactly one Set is expected per error.
            this.DoneEvent = doneEvent;
        }
    }

    /// <summary>
    /// Provides data for the ProcessingAborted event.
    /// </summary>
    public class ProcessingAbortedEventArgs : EventArgs
    {
        /// <summary>
        /// Subscriber must always signal back.
        /// </summary>
        public readonly AutoResetEvent DoneEvent;

        /// <summary>
        /// Constructor.
        /// </summary>
        public ProcessingAbortedEventArgs(AutoResetEvent doneEvent)
        {
            // Set is required even when the subscriber does nothing else with the abort; otherwise
            // the waiting side stays blocked.
            this.DoneEvent = doneEvent;
        }
    }

    /// <summary>
    /// Provides data for the ProcessingStarted event.
    /// </summary>
    public class ProcessingStartedEventArgs : EventArgs
    {
        /// <summary>
        /// Describes the list of jobs to be processed.
        /// </summary>
        public readonly System.Collections.Generic.List<JobProgressInfo> JobList;

        /// <summary>
        /// The printer that we're processing for.
        /// </summary>
        public readonly Printer Printer;

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="jobList">Describes the list of jobs to be processed.</param>
        /// <param name="printer">The printer that we're processing for.</param>
        public ProcessingStartedEventArgs(System.Collections.Generic.List<JobProgressInfo> jobList, Printer printer)
        {
            // The list reference is kept as passed. The readonly field stops reassignment but not
            // changes to the list's contents.
            this.JobList = jobList;
            this.Printer=printer;
        }
    }


    /// <summary>
    /// Provides data for the ProcessingCompleted event.
    /// </summary>
    public class ProcessingCompletedEventArgs : EventArgs
    {
        /// <summary>
        /// Processor must always signal back.
        /// </summary>
        public readonly AutoResetEvent DoneEvent;

        /// <summary>
        /// Constructor.
        /// </summary>
        public ProcessingCompletedEventArgs(AutoResetEvent doneEvent)
        {
            // This must be set once handling is done, just as for the error and aborted events, or
            // the waiting side does not resume.
            this.DoneEvent = doneEvent;
        }
    }
}
