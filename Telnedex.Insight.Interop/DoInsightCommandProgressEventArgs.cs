/*
 * Progress arguments for Insight commands, adding a message and a JobOperations value to the
 * percentage and state held by ProgressChangedEventArgs.
 */
using System;
using System.ComponentModel;

namespace Telnedex.Insight.Interop
{
    internal class DoInsightCommandProgressEventArgs : ProgressChangedEventArgs 
    {
        #region Public elements

        public String Message { get; private set; }
        /// <summary>
        /// Only set once, by the constructor.
        /// </summary>
        public JobOperations Operation { get; private set; }            // during job creation only


        public DoInsightCommandProgressEventArgs(Int32 progressPercentage, String progressMessage, JobOperations operation, Object state) :
            base(progressPercentage, state)
        {
            Message = progressMessage;
            Operation = operation;
        }

        #endregion
    }
}
