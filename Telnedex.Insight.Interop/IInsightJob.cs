/*
 * Declares job processing against the engine. Most steps come in a blocking form and an Async
 * form, and the end of the Async form is signalled by the matching Completed event. JobProcessor
 * starts each Async form, waits for that event, and then reads the event's Error and Cancelled.
 */
using System;
using System.Net;

namespace Telnedex.Insight.Interop
{
    /// <summary>
    /// Job processing: load, slice, supports, toolpath, save and send, synchronously or not.
    /// </summary>
    public interface IInsightJob
    {
        /// <summary>
        /// The slice, supports and toolpath results throw from CmdResult when the run failed or was
        /// cancelled.
        /// </summary>
        event EventHandler<DoSliceCompletedEventArgs> DoSliceCompleted;
        event EventHandler<DoSupportsCompletedEventArgs> DoSupportsCompleted;
        event EventHandler<DoToolpathCompletedEventArgs> DoToolpathCompleted;
        event EventHandler<SaveJobToCMBCompletedEventArgs> SaveJobToCMBCompleted;
        event EventHandler<SendCMBCompletedEventArgs> SendCMBCompleted;
        event EventHandler<SendUPGCompletedEventArgs> SendUPGCompleted;
        event EventHandler<LoadJobCompletedEventArgs> LoadJobCompleted;
        /// <summary>
        /// Raised while a step runs; JobProcessor turns ProgressPercentage and Message into its own
        /// step, job and total percentages.
        /// </summary>
        event EventHandler<InsightProgressChangedEventArgs> InsightProgressChanged;
        event EventHandler<AdminProgressChangedEventArgs> AdminProgressChanged;
        bool IsBusy();
        /// <summary>
        /// JobProcessor calls this only when IsBusy returns true.
        /// </summary>
        void CancelAsync();
        void CleanupScratchFiles();
        void CloseJob();
        void DefaultJob();
        void DeleteSlices();
        void DeleteSupports();
        void DeleteToolpath();
        void DoSlice();
        void DoSliceAsync();
        void DoSupports();
        void DoSupportsAsync();
        void DoToolpath();
        void DoToolpathAsync();
        void LoadJob(string pathToSTL);
        void LoadJobAsync(string pathToSTL);
        void SaveJobToCMB(string pathToCMB);
        void SaveJobToCMBAsync(string pathToCMB);
        void SendCMB(IPAddress ip, string cmbFilename, string packName);
        void SendCMBAsync(IPAddress ip, string cmbFilename, string packName);
        void SendUPGAsync(IPAddress ip, string modelerName, string upgFilename);
        void GetConfigFilesAsync(string modelerName, string savePath);
        string GetAdminPassword(string modelerName);
        string GetUpdatePassword();
    }
}
