using System;
using System.ComponentModel;

namespace Telnedex.Insight.Interop
{
    /// <summary>
    /// Result of an asynchronous supports run; reading CmdResult enforces the error and cancel checks.
    /// </summary>
    public class DoSupportsCompletedEventArgs : AsyncCompletedEventArgs
    {
        #region Public elements

        public String CmdResult 
        {
            get
            {
                // Throws when the command failed or was cancelled, so callers never see a partial
                // result.
                RaiseExceptionIfNecessary();
                return cmdResult;
            }
        }


        public DoSupportsCompletedEventArgs( String result, Exception e, Boolean canceled, Object state ) :
            base( e, canceled, state )
        {
            cmdResult = result;
        }

        #endregion


        #region Private elements

        private String cmdResult = ""; 

        #endregion
    }
}
