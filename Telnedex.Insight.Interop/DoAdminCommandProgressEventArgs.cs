/*
 * Adds a progress message to the percentage and user state that ProgressChangedEventArgs already
 * carries for admin commands.
 */
using System;
using System.ComponentModel;

namespace Telnedex.Insight.Interop
{
    internal class DoAdminCommandProgressEventArgs : ProgressChangedEventArgs
    {
        #region Public elements

        public String Message { get; private set; }


        public DoAdminCommandProgressEventArgs(Int32 progressPercentage, String progressMessage, Object state) :
            base(progressPercentage, state)
        {
            Message = progressMessage;
        }

        #endregion
    }
}
