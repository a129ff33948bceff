/*
 * Completion arguments for an asynchronous job load, carrying the command's result string.
 */
using System;
using System.ComponentModel;

namespace Telnedex.Insight.Interop
{
    public class LoadJobCompletedEventArgs : AsyncCompletedEventArgs
    {
        public string CmdResult
        {
            get
            {
                // Throws instead of returning if the load failed or was cancelled, so a result is
                // read only on success.
                RaiseExceptionIfNecessary();
                return cmdResult;
            }
        }
        private string cmdResult = "";

        public LoadJobCompletedEventArgs(string result, Exception e, bool canceled, object state)
            : base(e, canceled, state)
        {
            cmdResult = result;
        }
    }
}
