/*
 * Runs a list of print jobs on one background thread through the shared engine. Each job goes
 * through six steps in a fixed order. Every step is started asynchronously, and the thread blocks
 * on one AutoResetEvent until that step's completion event sets it. The first error or cancel ends
 * the whole run. Progress, per-job results and the run outcome are reported through static events
 * raised on that thread with a null sender; the error, abort and completed events carry a
 * DoneEvent handshake.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using Telnedex.Insight.Interop;
using Telnedex.ProcessingHistory;

namespace Telnedex.Jobs
{
    /// <summary>
    /// Processes print jobs for the service layer, one after the other on a background thread:
    /// each STL is loaded, sliced, supported, toolpathed, saved as a CMB and sent to the printer
    /// through the engine, and the processing history is recorded where it can be.
    /// </summary>
    public static class JobProcessor
    {
        /// <summary>
        /// The UI culture job processing runs under, for every job.
        /// </summary>
        public static CultureInfo UICulture { get; set; }

        public static event JobProcessingEventHandler JobProcessingCompleted;
        public static event JobProcessingEventHandler JobProcessingStarted;
        public static event OperationProgressEventHandler OperationProgress;
        public static event ProcessingAbortedEventHandler ProcessingAborted;
        public static event ProcessingCompletedEventHandler ProcessingCompleted;
        public static event ProcessingErrorEventHandler ProcessingError;
        public static event ProcessingStartedEventHandler ProcessingStarted;

        /// <summary>
        /// Volatile because CancelProcessing sets it from another thread while the worker reads it
        /// between steps.
        /// </summary>
        private static volatile bool cancelRequested;

        public static void ProcessJobs(List<JobInfo> jobs, PrintOptions printOptions, Printer printer, List<ProcHistPart> phParts, List<ProcHistPack> phPacks, bool doDebug)
        {
            // Reset before the thread starts, so a cancel from an earlier run does not stop this
            // one.
            cancelRequested = false;
            var thread = new Thread(() => Process(jobs, printOptions, printer, phParts, phPacks, doDebug));
            // As a background thread, it does not keep the process alive if the window closes
            // mid-run.
            thread.IsBackground = true;
            thread.Start();
        }

        public static void CancelProcessing()
        {
            // The flag stops the loop before the next step, and CancelAsync ends a step already
            // running; that step's completion then sets the event the worker waits on.
            cancelRequested = true;
            IInsightJob job = InsightAPI.API.Job;
            if (job.IsBusy()) job.CancelAsync();
        }

        private static void Process(List<JobInfo> jobs, PrintOptions printOptions, Printer printer, List<ProcHistPart> phParts, List<ProcHistPack> phPacks, bool doDebug)
        {
            IInsightAPI api = InsightAPI.API;
            // Applied to both the worker thread and the engine, so messages from both use the same
            // culture.
            if (UICulture != null)
            {
                Thread.CurrentThread.CurrentUICulture = UICulture;
                api.UICulture = UICulture;
            }
            // Builds one progress record per job, numbered from 1; jobs the run never reaches stay
            // NotStarted.
            List<JobProgressInfo> progress = jobs.Select((j, i) => new JobProgressInfo
            {
                JobName = j.JobName, JobNameBase = j.JobName, JobNumber = i + 1, NumJobs = jobs.Count,
                STLFilename = j.STLFilename, CMBFilename = j.CMBFilename, ProcessingState = JobProcessingStates.NotStarted,
            }).ToList();
            // Built before any step runs; when it is null, nothing is saved at the end.
            ProcHistPrintOperation history = CreateHistory(api, printOptions, printer, phParts, phPacks);
            if (ProcessingStarted != null) ProcessingStarted(null, new ProcessingStartedEventArgs(progress, printer));

            // The starts list below must match this list index for index, and a step's index here
            // sets its share of the job percentage.
            var steps = new List<JobOperations> { JobOperations.MergeSTLs, JobOperations.Slice, JobOperations.GenerateSupports,
                JobOperations.GenerateToolpaths, JobOperations.SaveCMBFile, JobOperations.SendCMB };
            JobOperations current = JobOperations.UNKNOWN;
            int jobIndex = 0;
            // Written by whichever completion handler fires; only one step is outstanding at a
            // time, so after WaitOne it holds the result of the step just started.
            AsyncCompletedEventArgs completion = null;
            var done = new AutoResetEvent(false);
            EventHandler<InsightProgressChangedEventArgs> onProgress = (s, e) =>
            {
                if (OperationProgress == null) return;
                // Each step is one sixth of a job, and each job is an equal share of the total.
                // Example: at Slice (index 1) with 50% done, the job is at (100 + 50) / 6 = 25%;
                // as job index 1 of 2, the run is at (100 + 25) / 2 = 62.5%.
                double stepPct = (steps.IndexOf(current) * 100.0 + e.ProgressPercentage) / steps.Count;
                OperationProgress(null, new OperationProgressEventArgs(new OperationProgressInfo
                {
                    Operation = current, OperationLabel = current.ToLocalizedString(), OperationPctCompl = e.ProgressPercentage,
                    JobPctCompl = stepPct, TotalPctCompl = (jobIndex * 100.0 + stepPct) / jobs.Count, Message = e.Message,
                }));
            };
            // All six completion handlers feed the same two variables: each records its args and
            // releases the waiting worker.
            EventHandler<LoadJobCompletedEventArgs> onLoad = (s, e) => { completion = e; done.Set(); };
            EventHandler<DoSliceCompletedEventArgs> onSlice = (s, e) => { completion = e; done.Set(); };
            EventHandler<DoSupportsCompletedEventArgs> onSupports = (s, e) => { completion = e; done.Set(); };
            EventHandler<DoToolpathCompletedEventArgs> onToolpath = (s, e) => { completion = e; done.Set(); };
            EventHandler<SaveJobToCMBCompletedEventArgs> onSave = (s, e) => { completion = e; done.Set(); };
            EventHandler<SendCMBCompletedEventArgs> onSend = (s, e) => { completion = e; done.Set(); };
            // Subscribed per run and removed in the finally block, so a later run's completions do
            // not reach this run's handlers.
            api.Job.InsightProgressChanged += onProgress;
            api.Job.LoadJobCompleted += onLoad;
            api.Job.DoSliceCompleted += onSlice;
            api.Job.DoSupportsCompleted += onSupports;
            api.Job.DoToolpathCompleted += onToolpath;
            api.Job.SaveJobToCMBCompleted += onSave;
            api.Job.SendCMBCompleted += onSend;
            string result = "Completed";
            try
            {
                // These settings are made once for the whole run, so every job is built with the
                // same printer type and options.
                api.Vars.ClearInterrupts();
                api.Vars.PrinterType = printer.Gender.Type;
                api.Vars.SliceHeight = printOptions.SliceHeight;
                api.Vars.SupportType = printOptions.SupportType;
                api.Vars.PartInteriorStyle = printOptions.PartInterior;
                // The packs were merged into STLs in internal units.
                api.Vars.DefaultStlUnits = StlUnitStringTypes.English;
                // Any result other than Completed also stops this outer loop, so an error or abort
                // in one job leaves the remaining jobs unprocessed.
                for (jobIndex = 0; jobIndex < jobs.Count && result == "Completed"; jobIndex++)
                {
                    JobInfo job = jobs[jobIndex];
                    JobProgressInfo info = progress[jobIndex];
                    info.ProcessingState = JobProcessingStates.Started;
                    if (JobProcessingStarted != null) JobProcessingStarted(null, new JobProcessingEventArgs(info));
                    // Created per job so the lambdas capture this iteration's job and its file
                    // names.
                    var starts = new List<Action>
                    {
                        () => api.Job.LoadJobAsync(job.STLFilename),
                        api.Job.DoSliceAsync,
                        api.Job.DoSupportsAsync,
                        api.Job.DoToolpathAsync,
                        () => api.Job.SaveJobToCMBAsync(job.CMBFilenameActual),
                        () => api.Job.SendCMBAsync(printer.IPAddress, job.CMBFilenameActual, job.JobName),
                    };
                    try
                    {
                        for (int step = 0; step < steps.Count && result == "Completed"; step++)
                        {
                            current = steps[step];
                            // Checked before a step starts, so a cancel that arrives between steps
                            // starts nothing more.
                            if (cancelRequested) { result = "Aborted"; break; }
                            starts[step]();
                            // Blocks without a timeout until the step's completion handler sets
                            // the event.
                            done.WaitOne();
                            // A cancel request counts even if the step itself completed, so the
                            // run stops here.
                            if (completion.Cancelled || cancelRequested) { result = "Aborted"; break; }
                            // Rethrown so the catch below records the step held in current as the
                            // place where the job failed.
                            if (completion.Error != null) throw completion.Error;
                            if (current == JobOperations.GenerateToolpaths)
                            {
                                info.EstimatedBuildTime = api.Vars.EstimatedTime;
                                info.EstimatedModelMaterialVolume = api.Vars.EstimatedModelVolume;
                                info.EstimatedSupportMaterialVolume = api.Vars.EstimatedSupportVolume;
                            }
                            // Processed stays true once the CMB is saved; Sent is true only when
                            // the send step has just completed.
                            info.Processed |= current == JobOperations.SaveCMBFile;
                            info.Sent = current == JobOperations.SendCMB;
                        }
                        info.ProcessingState = result == "Completed" ? JobProcessingStates.Completed : JobProcessingStates.Aborted;
                    }
                    catch (Exception ex)
                    {
                        Trace.WriteLine(string.Format("*** JobProcessor: {0} failed during {1}: {2}", job.JobName, current, ex));
                        info.Error = ex;
                        info.ErrorDuringOperation = current;
                        info.ProcessingState = JobProcessingStates.Error;
                        result = "Error";
                    }
                    if (JobProcessingCompleted != null) JobProcessingCompleted(null, new JobProcessingEventArgs(info));
                    if (result == "Error" && ProcessingError != null)
                    {
                        // The worker blocks until a subscriber sets DoneEvent; with no subscriber,
                        // there is no wait.
                        var errorArgs = new ProcessingErrorEventArgs(current, info.Error, false, new AutoResetEvent(false));
                        ProcessingError(null, errorArgs);
                        errorArgs.DoneEvent.WaitOne();
                    }
                }
            }
            finally
            {
                api.Job.InsightProgressChanged -= onProgress;
                api.Job.LoadJobCompleted -= onLoad;
                api.Job.DoSliceCompleted -= onSlice;
                api.Job.DoSupportsCompleted -= onSupports;
                api.Job.DoToolpathCompleted -= onToolpath;
                api.Job.SaveJobToCMBCompleted -= onSave;
                api.Job.SendCMBCompleted -= onSend;
            }

            if (result == "Aborted" && ProcessingAborted != null)
            {
                // The same handshake: the worker waits here until the abort handler sets
                // DoneEvent.
                var abortedArgs = new ProcessingAbortedEventArgs(new AutoResetEvent(false));
                ProcessingAborted(null, abortedArgs);
                abortedArgs.DoneEvent.WaitOne();
            }
            // Created even when the event is not raised. DoneEvent is set only after the history
            // is saved, so a completed handler that waits on it sees the saved history.
            var completedArgs = new ProcessingCompletedEventArgs(new AutoResetEvent(false));
            if (result == "Completed" && ProcessingCompleted != null) ProcessingCompleted(null, completedArgs);
            SaveHistory(history, progress, current, result, doDebug);
            completedArgs.DoneEvent.Set();
        }

        /// <summary>
        /// The history record of this print, or null where it cannot be built here (the host-PC
        /// query needs WMI).
        /// </summary>
        private static ProcHistPrintOperation CreateHistory(IInsightAPI api, PrintOptions printOptions, Printer printer, List<ProcHistPart> phParts, List<ProcHistPack> phPacks)
        {
            try
            {
                // Any failure in the envelope lookup or the factory lands in the catch, so the
                // print goes on without a history record.
                BuildEnvelope envelope = api.Vars.GetBuildEnvelope(printer.Gender.Type);
                ProcHistPrintOperation history = ProcHistoryFactory.CreateOperation(printOptions.SupportType.ToString(),
                    printOptions.PartInterior.ToString(), printOptions.SliceHeight, envelope.GutterX, envelope.GutterY);
                history.Printer = new ProcHistPrinter
                {
                    Name = printer.Name, Location = printer.Location, IPAddress = printer.IPAddress.ToString(), UDN = printer.UDN,
                    SerialNumber = printer.SerialNumber, Gender = printer.Gender.Type.ToUnmString(),
                    BEnvWidth = envelope.Width, BEnvDepth = envelope.Depth, BEnvHeight = envelope.Height,
                };
                history.Parts = phParts;
                history.Packs = phPacks;
                return history;
            }
            catch (Exception ex)
            {
                Trace.WriteLine(string.Format("*** JobProcessor: no processing history for this print. {0}", ex.Message));
                return null;
            }
        }

        private static void SaveHistory(ProcHistPrintOperation history, List<JobProgressInfo> progress, JobOperations last, string result, bool doDebug)
        {
            if (history == null) return;
            // Packs are matched to jobs by position, and the loop stops at the shorter list, so
            // extra packs or jobs are left untouched.
            for (int i = 0; i < progress.Count && i < history.Packs.Count; i++)
            {
                history.Packs[i].Processed = progress[i].Processed;
                history.Packs[i].Sent = progress[i].Sent;
                // Jobs that never reached the toolpath step keep whatever estimates their progress
                // record started with.
                history.Packs[i].EstBuildTime = progress[i].EstimatedBuildTime.ToString();
                history.Packs[i].EstModelMatlVolume = progress[i].EstimatedModelMaterialVolume;
                history.Packs[i].EstSupportMatlVolume = progress[i].EstimatedSupportMaterialVolume;
            }
            history.OperationResult = result;
            history.LastOperation = last.ToString();
            // Only the first job with an error supplies the error text; the outer loop stops after
            // an error, so there is at most one such job.
            JobProgressInfo failed = progress.FirstOrDefault(p => p.Error != null);
            if (failed != null) history.ErrorString = failed.Error.Message;
            try
            {
                // The folder path is PathToAppDataParent, then the API version, then History;
                // CreateDirectory does nothing when the folder already exists.
                string folder = Path.Combine(TelnedexApplication.FromProduct(TelnedexProducts.PrintWizard).PathToAppDataParent,
                    APIStaticVars.Version, "History");
                Directory.CreateDirectory(folder);
                history.SaveToXML(folder, folder, doDebug);
            }
            catch (Exception ex)
            {
                // A failed save is only traced, so the completion handshake in Process still runs.
                Trace.WriteLine(string.Format("*** JobProcessor: processing history not saved. {0}", ex.Message));
            }
        }
    }
}
