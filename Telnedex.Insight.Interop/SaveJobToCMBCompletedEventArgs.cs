/*
 * Public completion arguments whose CmdResult getter calls RaiseExceptionIfNecessary first.
 * Reading it therefore throws when Error is set or the operation was cancelled, instead of
 * returning a result.
 */
using System;
using System.ComponentModel;

namespace Telnedex.Insight.Interop
{
    public class SaveJobToCMBCompletedEventArgs : AsyncCompletedEventArgs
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


        public SaveJobToCMBCompletedEventArgs( String result, Exception e, Boolean canceled, Object state ) :
            base( e, canceled, state )
        {
            cmdResult = result;
        }

        #endregion


        #region Private elements

        /// <summary>
        /// The constructor overwrites this initializer, so a null result stays null.
        /// </summary>
        private String cmdResult = ""; 

        #endregion
    }
}
