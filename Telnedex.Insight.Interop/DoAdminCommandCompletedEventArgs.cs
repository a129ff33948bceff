/*
 * Completion arguments pairing an admin command's result string with the base's error, cancel flag
 * and state.
 */
using System;
using System.ComponentModel;

namespace Telnedex.Insight.Interop
{
    internal class DoAdminCommandCompletedEventArgs : AsyncCompletedEventArgs 
    {
        /// <summary>
        /// Read directly, so the result is returned even when Error is set.
        /// </summary>
        internal String CmdResult { get; private set; }            



        internal DoAdminCommandCompletedEventArgs( String result, Exception e, Boolean canceled, Object  state ) :
            base( e, canceled, state )
        {
            CmdResult = result;
        }
    }
}
