/*
 * Public progress arguments carrying the decoded message and the job operation it belongs to, plus
 * percent and state.
 */
using System;
using System.ComponentModel;

namespace Telnedex.Insight.Interop
{
    public class InsightProgressChangedEventArgs : ProgressChangedEventArgs
    {
        #region Public elements

        public String Message { get; private set; }
        /// <summary>
        /// InsightProgress derives it from the message prefix, or None if nothing matches;
        /// SpdqProgress always passes ToolpathOptimization.
        /// </summary>
        public JobOperations Operation { get; private set; }


        public InsightProgressChangedEventArgs(Int32 percentComplete, String message, JobOperations operation, Object state) :
            base(percentComplete, state)
        {
            Message = message;
            Operation = operation;
        }

        #endregion
    }
}
