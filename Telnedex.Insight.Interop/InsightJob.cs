using System;
using System.Diagnostics;
using System.Net;

using System.IO;
using System.ComponentModel;
using System.Reflection.Emit;

namespace Telnedex.Insight.Interop
{
    /// <summary>
    /// The job class that provides all job-related Insight CLI functionality.
    /// </summary>
    internal class InsightJob : IInsightJob
    {
        #region Events

        /// <summary>
        /// Event for the completion of a doSlice asynchronous call.
        /// </summary>
        public event EventHandler<DoSliceCompletedEventArgs> DoSliceCompleted;

        /// <summary>
        /// Event for the completion of a doSupports asynchronous call.
        /// </summary>
        public event EventHandler<DoSupportsCompletedEventArgs> DoSupportsCompleted;

        /// <summary>
        /// Event for the completion of a doToolpath asynchronous call.
        /// </summary>
        public event EventHandler<DoToolpathCompletedEventArgs> DoToolpathCompleted;

        /// <summary>
        /// Event for the completion of a saveJobToCMB asynchronous call.
        /// </summary>
        public event EventHandler<SaveJobToCMBCompletedEventArgs> SaveJobToCMBCompleted;

        /// <summary>
        /// Event for the completion of a sendCMB asynchronous call.
        /// </summary>
        public event EventHandler<SendCMBCompletedEventArgs> SendCMBCompleted;

        /// <summary>
        /// Event for the completion of a sendUPG asynchronous call.
        /// </summary>
        public event EventHandler<SendUPGCompletedEventArgs> SendUPGCompleted;

        /// <summary>
        /// Event for the completion of a loadJob asynchronous call.
        /// </summary>
        public event EventHandler<LoadJobCompletedEventArgs> LoadJobCompleted;

        /// <summary>
        /// Event for the progress notification of an insight job asynchronous call.
        /// </summary>
        public event EventHandler<InsightProgressChangedEventArgs> InsightProgressChanged;

        /// <summary>
        /// Event for the progress notification of an administration job asynchronous call.
        /// </summary>
        public event EventHandler<AdminProgressChangedEventArgs> AdminProgressChanged;

        #endregion

        #region Members

        /// <summary>
        /// The Insight command type
        /// </summary>
        enum CommandType
        {
            /// <summary>
            /// The values travel to the worker as the operation's user state and come back in
            /// e.UserState, where the completion handlers cast them back, so a new command type
            /// also needs a case in the handler for the worker it runs on.
            /// </summary>
            DoSlice = 0,
            DoSupports,
            DoToolpath,
            LoadJob,
            SaveJobToCMB,
            SendCMB,
            SendUPG,
        }

        /// <summary>
        /// The main InsightWorker which handles the unmanaged C code asynchronously.
        /// </summary>
        InsightWorker insightWorker = null;

        /// <summary>
        /// Operation state manager instance.
        /// </summary>
        OperationStateManager operState = null;

        #endregion

        #region IsBusy, CancelAsync

        /// <summary>
        /// Gets a value indicating whether an asynchronous operation is in progress.
        /// Overwrites c++ unmanaged worker's 'isBusy' with one that takes into account the cancel 'busy' state.
        /// </summary>
        public bool IsBusy() 
        { 
            // This reports the operation state manager's flag rather than the worker's own, so the
            // busy state also covers the time after a cancel request.
            return operState.IsBusy;
        }

        /// <summary>
        /// Requests cancellation of a pending asynchronous operation.
        /// </summary>
        public void CancelAsync()
        {
            // The state is marked as cancelled before the worker is asked to stop, so the
            // completion handler sees the cancel and skips Complete.
            operState.Cancel();
            insightWorker.CancelAsync();
        }

        #endregion

        #region IInsightJob methods

        /// <summary>
        /// Cleans up the scrach files.
        /// </summary>
        public void CleanupScratchFiles()
        {
            const string cmd = "cleanupScratchFiles";
            string result = InteropHelper.DoInsightCommand(cmd);
            InteropBadResultException.CheckResult(cmd, result, "");
        }

        /// <summary>
        /// Closes the job.
        /// </summary>
        public void CloseJob()
        {
            // The command must answer exactly "true"; any other reply is turned into an
            // InteropBadResultException.
            const string cmd = "fileCloseJob false";
            const string expected = "true";

            string result = InteropHelper.DoInsightCommand(cmd);
            InteropBadResultException.CheckResult(cmd, result, expected);
        }

        /// <summary>
        /// Defaults the job. NOTE: this will not default the insight settings parameters!!!
        /// </summary>
        public void DefaultJob()
        {
            // An empty reply means success here, and any other text is treated as a bad result.
            const string cmd = "fileDefaultJob";
            string result = InteropHelper.DoInsightCommand(cmd);
            InteropBadResultException.CheckResult(cmd, result, "");
        }

        /// <summary>
        /// Deletes the slices.
        /// </summary>
        public void DeleteSlices()
        {
            const string cmd = "showCmd DL";
            string result = InteropHelper.DoInsightCommand(cmd);
            InteropBadResultException.CheckResult(cmd, result, "");
        }

        /// <summary>
        /// Deletes the supports.
        /// </summary>
        public void DeleteSupports()
        {
            const string cmd = "removeSupports";
            string result = InteropHelper.DoInsightCommand(cmd);
            InteropBadResultException.CheckResult(cmd, result, "");
        }

        /// <summary>
        /// Deletes the toolpath.
        /// </summary>
        public void DeleteToolpath()
        {
            const string cmd = "deleteToolpath";
            string result = InteropHelper.DoInsightCommand(cmd);
            InteropBadResultException.CheckResult(cmd, result, "");
        }

        /// <summary>
        /// Slices the job synchronously.
        /// </summary>
        public void DoSlice()
        {
            // The slice command reports failure by replying "false", so only an exact "true"
            // passes the check.
            const string cmd = "doSlice";
            const string expected = "true";

            string result = InteropHelper.DoInsightCommand(cmd);
            InteropBadResultException.CheckResult(cmd, result, expected);
        }

        /// <summary>
        /// Slices the job asynchronously.
        /// </summary>
        public void DoSliceAsync()
        {
            operState.Start();

            const string cmd = "doSlice";
            insightWorker.DoInsightCommandAsync(cmd, CommandType.DoSlice, WhichUnmanagedDLL.Insight);
        }

        /// <summary>
        /// Automatically generates supports ( in the associated cmd) based on given parameters.
        /// </summary>
        public void DoSupports()
        {
            // The reply is not checked, so a failed supports run raises nothing here.
            const string cmd = "doSupports";
            InteropHelper.DoInsightCommand(cmd);
        }

        /// <summary>
        /// Automatically generates supports( in the associated cmd) based on given parameters.
        /// </summary>
        public void DoSupportsAsync()
        {
            operState.Start();

            const string cmd = "doSupports";
            insightWorker.DoInsightCommandAsync(cmd, CommandType.DoSupports, WhichUnmanagedDLL.Insight);
        }

        /// <summary>
        /// Creates path through the sliced model.
        /// </summary>
        public void DoToolpath()
        {
            // The reply is not checked, so a failed toolpath run raises nothing here.
            const string cmd = "doToolpath";
            InteropHelper.DoInsightCommand(cmd);
        }

        /// <summary>
        /// Creates path through the sliced model.
        /// </summary>
        public void DoToolpathAsync()
        {
            operState.Start();

            const string cmd = "doToolpath";
            insightWorker.DoInsightCommandAsync(cmd, CommandType.DoToolpath, WhichUnmanagedDLL.Insight);
        }

        /// <summary>
        /// Loads the stl file.
        /// </summary>
        /// <param name="pathToSTL">The path to STL.</param>
        public void LoadJob(string pathToSTL)
        {
            // Backslashes are turned into forward slashes and the path is wrapped in braces, so a
            // path holding spaces stays one argument. For example C:\a b\m.stl becomes fileOpenJob
            // {C:/a b/m.stl}.
            string cmd = string.Format("fileOpenJob {{{0}}}", (pathToSTL.Replace("\\", "/")));
            InteropHelper.DoInsightCommand(cmd);
        }

        /// <summary>
        /// Loads the stl file, asynchronously
        /// </summary>
        /// <param name="pathToSTL">The path to STL.</param>
        public void LoadJobAsync(string pathToSTL)
        {
            // Start comes before the command is queued, so IsBusy is already true when the worker
            // begins.
            operState.Start();

            string cmd = string.Format("fileOpenJob {{{0}}}", (pathToSTL.Replace("\\", "/")));
            insightWorker.DoInsightCommandAsync(cmd, CommandType.LoadJob, WhichUnmanagedDLL.Insight);
        }

        /// <summary>
        /// Saves the job to CMB file. The job must be completely sliced/supported/toolpathed first.
        /// </summary>
        /// <param name="pathToCMB">The path to CMB.</param>
        public void SaveJobToCMB(string pathToCMB)
        {
            // The job must already be sliced, supported and toolpathed, and the reply must be
            // empty to count as success.
            const string cmd = "saveToolpathFile";
            string filepath = ("{" + pathToCMB.Replace("\\", "/") + "}");
            string fullcmd = string.Format("{0} {1}", cmd, filepath);
            string result = InteropHelper.DoInsightCommand(fullcmd);
            InteropBadResultException.CheckResult(fullcmd, result, "");
        }

        /// <summary>
        /// Saves the job to CMB file, asynchronously
        /// </summary>
        /// <param name="pathToCMB">The path to CMB file.</param>
        public void SaveJobToCMBAsync(string pathToCMB)
        {
            operState.Start();

            const string cmd = "saveToolpathFile";
            string filepath = ("{" + pathToCMB.Replace("\\", "/") + "}");
            string fullcmd = string.Format("{0} {1}", cmd, filepath);
            insightWorker.DoInsightCommandAsync(fullcmd, CommandType.SaveJobToCMB, WhichUnmanagedDLL.Insight);
        }

        /// <summary>
        /// Transfers CMB file to specified spectrum z printer
        /// </summary>
        /// <param name="ip">ip address of printer</param>
        /// <param name="cmbFilename">full path to cmb file, with " around it. e.g., "\"C:\\myfiles\\myfile.cmb\""</param>
        /// <param name="packName">unique name to assign to this cmb pack on the printer</param>
        public void SendCMB(IPAddress ip, string cmbFilename, string packName)
        {
            // The connection is set up before the send, and its reply is not checked.
            InteropHelper.DoSpdqCommand("establishConnection");

            // The doubled braces make literal braces around the path, the user name and the pack
            // name, so each one stays a single argument even if it holds spaces.
            string cmdFormat = "sendFileCMB {0} {{{1}}} {{{2}}} {{{3}}}";
            string cmd = string.Format(cmdFormat, ip, 
                cmbFilename.Replace("\\", "/"), InteropHelper.GetInsightString("userName"), packName);

            string result = InteropHelper.DoSpdqCommand(cmd);
            InteropBadResultException.CheckResult(cmd, result, "");
        }

        /// <summary>
        /// Transfers CMB file to specified spectrum z printer, asynchronously
        /// </summary>
        /// <param name="ip"></param>
        /// <param name="cmbFilename"></param>
        /// <param name="packName"></param>
        public void SendCMBAsync(IPAddress ip, string cmbFilename, string packName)
        {
            // Unlike the admin sends, this path goes through the Spdq library, and the connection
            // is set up before Start, so a throw here leaves the state unchanged.
            InteropHelper.DoSpdqCommand("establishConnection");
            operState.Start();

            string cmdFormat = "sendFileCMB {0} {{{1}}} {{{2}}} {{{3}}}";
            string cmd = string.Format(cmdFormat, ip,
                cmbFilename.Replace("\\", "/"), InteropHelper.GetInsightString("userName"), packName);

            insightWorker.DoInsightCommandAsync(cmd, CommandType.SendCMB, WhichUnmanagedDLL.Spdq);
        }

        /// <summary>
        /// Transfers UPG file to specified spectrum z printer, asynchronously.
        /// </summary>
        /// <param name="ip"></param>
        /// <param name="modelerName"></param>
        /// <param name="upgFilename"></param>
        public void SendUPGAsync(IPAddress ip, string modelerName, string upgFilename)
        {
            // The interrupt is cleared first, then the modeler is selected before the connection
            // is made and its state is read. The remote calls depend on this order.
            InteropHelper.DoAdminCommand("resetInterrupt");

            InteropHelper.DoAdminCommand(string.Format("setVar currentModeler {{{0}}}", modelerName));
            InteropHelper.DoAdminCommand("establishConnection");
            InteropHelper.DoAdminCommand("getAdminModelerState");

            operState.Start();

            // The upload runs on the Admin library, so its result arrives through
            // DoAdminCommandCompleted.
            string cmdFormat = "sendFile {0} {{{1}}} {{{2}}} software";
            string cmd = string.Format(cmdFormat, ip, 
                upgFilename.Replace("\\", "/"), InteropHelper.GetInsightString("userName"));
            insightWorker.DoInsightCommandAsync(cmd, CommandType.SendUPG, WhichUnmanagedDLL.Admin);
        }

        /// <summary>
        /// Get Config Files Async
        /// </summary>
        /// <param name="modelerName"></param>
        /// <param name="savePath"></param>
        public void GetConfigFilesAsync(string modelerName, string savePath)
        {
            InteropHelper.DoAdminCommand(string.Format("setVar currentModeler {{{0}}}", modelerName));
            InteropHelper.DoAdminCommand("establishConnection");
            InteropHelper.DoAdminCommand("getAdminModelerState");

            operState.Start();

            string cmdFormat = "getConfigFiles {{{0}}} {{{1}}}";
            string cmd = string.Format(cmdFormat, modelerName, savePath);
            // This reuses the SendUPG command type, so its completion is reported through
            // SendUPGCompleted.
            insightWorker.DoInsightCommandAsync(cmd, CommandType.SendUPG, WhichUnmanagedDLL.Admin);
        }


        /// <summary>
        /// Gets the admin password of the given modeler.
        /// </summary>
        public string GetAdminPassword(string modelerName)
        {
            InteropHelper.DoAdminCommand(string.Format("setVar currentModeler {{{0}}}", modelerName));
            InteropHelper.DoAdminCommand("establishConnection");

            // The modeler must already be the current one, which the setVar line above sets. The
            // format string has no placeholder, so the command text is always plain
            // "getAdminPassword".
            string ret = InteropHelper.DoAdminCommand(string.Format("getAdminPassword", modelerName));
            return ret;
        }

        /// <summary>
        /// Get Password being used for Insight Update (for calling executable)
        /// </summary>
        /// <returns></returns>
        public string GetUpdatePassword()
        {
            return InteropHelper.GetAdminString("serverPassword");
        }


        #endregion


        public InsightJob()
        {
            operState = new OperationStateManager();

            // create the insight worker which will manage the unmanaged code work asynchronously.
            // This instance is specific to the activity of job processing.
            insightWorker = new InsightWorker();
            insightWorker.DoInsightCommandCompleted += new EventHandler<DoInsightCommandCompletedEventArgs>(insightWorker_DoInsightCommandCompleted);
            insightWorker.DoInsightCommandProgress += new EventHandler<DoInsightCommandProgressEventArgs>(insightWorker_DoInsightCommandProgress);

            insightWorker.DoAdminCommandCompleted += new EventHandler<DoAdminCommandCompletedEventArgs>(insightWorker_DoAdminCommandCompleted);
            insightWorker.DoAdminCommandProgress += new EventHandler<DoAdminCommandProgressEventArgs>(insightWorker_DoAdminCommandProgress);
        }

        /// <summary>
        /// Provides asynchronous callback for completion of insightWorker activity.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The insight command RunWorkerCompletedEventArgs params.</param>
        void insightWorker_DoInsightCommandCompleted(object sender, DoInsightCommandCompletedEventArgs e)
        {
            // UserState must be a CommandType, as set by the async starters, or this cast throws.
            string enumVal = ((CommandType)e.UserState).ToString();

            Trace.WriteLine(string.Format("JD: => InsightJob.insightWorker_DoInsightCommandCompleted for [{0}]",
                enumVal));

            // After a cancel, Complete is skipped and only Reset runs below.
            if (operState.InCanceledState == false)
            {
                operState.Complete();
            }

            CommandType theCommandType = (CommandType)e.UserState;
            // When there is an error, the result is forced to empty so that handlers never read
            // CmdResult.
            string result = ((e.Error != null) ? "" : e.CmdResult);
            Trace.WriteLine(string.Format("JD: insightWorker_DoInsightCommandCompleted, CmdResult={0}, Canceled={1}", result, e.Cancelled));
            if (e.Error != null)
                Trace.WriteLine(string.Format("*** JD: insightWorker_DoInsightCommandCompleted e.Error=[{0}]", e.Error.ToString()));
            // The state is reset before the events are raised, so a handler may start the next
            // async operation straight away.
            operState.Reset();

            // to build an appropriate InteropBadResultException for any bad result
            Exception errex = e.Error;

            switch (theCommandType)
            {
                case CommandType.DoSlice:

                    // to build an appropriate InteropBadResultException for a slice that did not success
                    if ((e.Error == null) && (result == "false"))
                        errex = InteropBadResultException.Create("doSlice", result);

                    if (DoSliceCompleted != null)
                        this.OnDoSliceCompleted(new DoSliceCompletedEventArgs(result, errex, e.Cancelled, null));
                    break;
                case CommandType.DoSupports:
                    if (DoSupportsCompleted != null)
                        this.OnDoSupportsCompleted(new DoSupportsCompletedEventArgs(result, errex, e.Cancelled, null));
                    break;
                case CommandType.DoToolpath:
                    if (DoToolpathCompleted != null)
                        this.OnDoToolpathCompleted(new DoToolpathCompletedEventArgs(result, errex, e.Cancelled, null));
                    break;
                case CommandType.LoadJob:
                    if (LoadJobCompleted != null)
                        this.OnLoadJobCompleted(new LoadJobCompletedEventArgs(result, errex, e.Cancelled, null));
                    break;
                case CommandType.SaveJobToCMB:
                    if (SaveJobToCMBCompleted != null)
                        this.OnSaveJobToCMBCompleted(new SaveJobToCMBCompletedEventArgs(result, errex, e.Cancelled, null));
                    break;
                case CommandType.SendCMB:

                    // to build an appropriate InteropBadResultException for a send that did not succeed
                    if ((e.Error == null) && (result != null) && (result.Length >= 5) && (result.ToLower().Substring(0, 5) == "error"))
                        errex = InteropBadResultException.Create("sendFileCMB {0} {{{1}}} {{{2}}} {{{3}}}", result);

                    if (SendCMBCompleted != null)
                        this.OnSendCMBCompleted(new SendCMBCompletedEventArgs(result, errex, e.Cancelled, null));
                    break;
                case CommandType.SendUPG:

                    // to build an appropriate InteropBadResultException for a send that did not succeed
                    if ((e.Error == null) && (result != null) && (result.Length >= 5) && (result.ToLower().Substring(0, 5) == "error"))
                        errex = InteropBadResultException.Create("sendFile {0} {{{1}}} {{{2}}} software", result);


                    if (SendUPGCompleted != null)
                        this.OnSendUPGCompleted(new SendUPGCompletedEventArgs(result, errex, e.Cancelled, null));
                    Trace.WriteLine(@"### InsightJob - After send upg completed event");

                    break;
            }
        }

        void insightWorker_DoAdminCommandCompleted(object sender, DoAdminCommandCompletedEventArgs e)
        {
            string enumVal = ((CommandType)e.UserState).ToString();

            Trace.WriteLine(string.Format("JD: => InsightJob.insightWorker_DoAdminCommandCompleted for [{0}]",
                enumVal));

            // This mirrors the insight handler: after a cancel, the state is only reset and not
            // completed.
            if (operState.InCanceledState == false)
            {
                operState.Complete();
            }

            CommandType theCommandType = (CommandType)e.UserState;
            string result = ((e.Error != null) ? "" : e.CmdResult);
            Trace.WriteLine(string.Format("JD: insightWorker_DoAdminCommandCompleted, CmdResult={0}, Canceled={1}", result, e.Cancelled));
            if (e.Error != null)
                Trace.WriteLine(string.Format("*** JD: insightWorker_DoAdminCommandCompleted e.Error=[{0}]", e.Error.ToString()));
            operState.Reset();

            // to build an appropriate InteropBadResultException for any bad result
            Exception errex = e.Error;

            switch (theCommandType)
            {
                // Only SendUPG is handled here, so any other command type finishing on the admin
                // worker raises no event.
                case CommandType.SendUPG:

                    // to build an appropriate InteropBadResultException for a send that did not succeed
                    if ((e.Error == null) && (result != null) && (result.Length >= 5) && (result.ToLower().Substring(0, 5) == "error"))
                        errex = InteropBadResultException.Create("sendFile {0} {{{1}}} {{{2}}} software", result);


                    if (SendUPGCompleted != null)
                        this.OnSendUPGCompleted(new SendUPGCompletedEventArgs(result, errex, e.Cancelled, null));
                    Trace.WriteLine(@"### InsightJob - After send upg completed event");

                    break;
            }
        }

        /// <summary>
        /// Provides asynchronous callback for the progress change of insightWorker activity.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The insight command ProgressChangedEventArgs params.</param>
        void insightWorker_DoInsightCommandProgress(object sender, DoInsightCommandProgressEventArgs e)
        {
            if (InsightProgressChanged != null)
                this.OnInsightProgressChanged(
                    new InsightProgressChangedEventArgs(e.ProgressPercentage, e.Message, e.Operation, e.UserState));
        }

        void insightWorker_DoAdminCommandProgress(object sender, DoAdminCommandProgressEventArgs e)
        {
            if (AdminProgressChanged != null)
                this.OnAdminProgressChanged(
                    new AdminProgressChangedEventArgs(e.ProgressPercentage, e.Message, e.UserState));
        }


        #region OnEventName invokers

        /// <summary>
        /// Raises the <see cref="E:DoSliceCompleted"/> event.
        /// </summary>
        /// <param name="e">The <see cref="Telnedex.Insight.Interop.DoSliceCompletedEventArgs"/> instance containing the event data.</param>
        protected void OnDoSliceCompleted(DoSliceCompletedEventArgs e)
        {
            if (DoSliceCompleted != null)
                DoSliceCompleted(this, e);
        }

        /// <summary>
        /// Raises the <see cref="E:DoSupportsCompleted"/> event.
        /// </summary>
        /// <param name="e">The <see cref="Telnedex.Insight.Interop.DoSupportsCompletedEventArgs"/> instance containing the event data.</param>
        protected void OnDoSupportsCompleted(DoSupportsCompletedEventArgs e)
        {
            if (DoSupportsCompleted != null)
                DoSupportsCompleted(this, e);
        }

        /// <summary>
        /// Raises the <see cref="E:DoToolpathCompleted"/> event.
        /// </summary>
        /// <param name="e">The <see cref="Telnedex.Insight.Interop.DoToolpathCompletedEventArgs"/> instance containing the event data.</param>
        protected void OnDoToolpathCompleted(DoToolpathCompletedEventArgs e)
        {
            if (DoToolpathCompleted != null)
                DoToolpathCompleted(this, e);
        }

        /// <summary>
        /// Raises the <see cref="E:LoadJobCompleted"/> event.
        /// </summary>
        /// <param name="e">The <see cref="Telnedex.Insight.Interop.LoadJobCompletedEventArgs"/> instance containing the event data.</param>
        protected void OnLoadJobCompleted(LoadJobCompletedEventArgs e)
        {
            if (LoadJobCompleted != null)
                LoadJobCompleted(this, e);
        }

        /// <summary>
        /// Raises the <see cref="E:SaveJobToCMBCompleted"/> event.
        /// </summary>
        /// <param name="e">The <see cref="Telnedex.Insight.Interop.SaveJobToCMBCompletedEventArgs"/> instance containing the event data.</param>
        protected void OnSaveJobToCMBCompleted(SaveJobToCMBCompletedEventArgs e)
        {
            if (SaveJobToCMBCompleted != null)
                SaveJobToCMBCompleted(this, e);
        }

        /// <summary>
        /// Raises the <see cref="E:SendCMBCompleted"/> event.
        /// </summary>
        /// <param name="e">The <see cref="Telnedex.Insight.Interop.SendCMBCompletedEventArgs"/> instance containing the event data.</param>
        protected void OnSendCMBCompleted(SendCMBCompletedEventArgs e)
        {
            if (SendCMBCompleted != null)
                SendCMBCompleted(this, e);
        }

        /// <summary>
        /// Raises the <see cref="E:SendUPGCompleted"/> event.
        /// </summary>
        /// <param name="e">The <see cref="Telnedex.Insight.Interop.SendUPGCompletedEventArgs"/> instance containing the event data.</param>
        protected void OnSendUPGCompleted(SendUPGCompletedEventArgs e)
        {
            if (SendUPGCompleted != null)
                SendUPGCompleted(this, e);
        }

        /// <summary>
        /// Raises the <see cref="E:InsightProgressChanged"/> event.
        /// </summary>
        /// <param name="e">The <see cref="Telnedex.Insight.Interop.InsightProgressChangedEventArgs"/> instance containing the event data.</param>
        protected void OnInsightProgressChanged(InsightProgressChangedEventArgs e)
        {
            if (InsightProgressChanged != null)
                InsightProgressChanged(this, e);
        }

        /// <summary>
        /// Raises the <see cref="E:AdminProgressChanged"/> event.
        /// </summary>
        /// <param name="e">The <see cref="Telnedex.Insight.Interop.AdminProgressChangedEventArgs"/> instance containing the event data.</param>
        protected void OnAdminProgressChanged(AdminProgressChangedEventArgs e)
        {
            if (AdminProgressChanged != null)
                AdminProgressChanged(this, e);
        }
        #endregion
    }
}
