/*
 * Completion arguments pairing an Insight command's result string with the error, cancel flag and
 * state of the base.
 */
using System;
using System.ComponentModel;

namespace Telnedex.Insight.Interop
{
    internal class DoInsightCommandCompletedEventArgs : AsyncCompletedEventArgs 
    {
        #region Public elements
        /// <summary>
        /// No RaiseExceptionIfNecessary call here, so it is readable after a failure.
        /// </summary>
        internal String CmdResult { get; private set; }


        internal DoInsightCommandCompletedEventArgs( String result, Exception e, Boolean canceled, Object state ) :
            base( e, canceled, state )
        {
            CmdResult = result;
        }       

        #endregion
    }
}
