/*
 * Completion arguments for a send whose CmdResult getter runs RaiseExceptionIfNecessary first. A
 * failed or cancelled send throws on that read rather than handing back a result.
 */
using System;
using System.ComponentModel;

namespace Telnedex.Insight.Interop
{
    public class SendCMBCompletedEventArgs : AsyncCompletedEventArgs
    {
        #region Public elements

        public String CmdResult 
        {
            get
            {
                RaiseExceptionIfNecessary();
                return cmdResult;
            }
        }


        public SendCMBCompletedEventArgs( String result, Exception e, Boolean canceled, Object state ) :
            base( e, canceled, state )
        {
            cmdResult = result;
        }

        #endregion


        #region Private elements

        /// <summary>
        /// Replaced by the constructor's argument, null included.
        /// </summary>
        private String cmdResult = ""; 

        #endregion
    }
}
