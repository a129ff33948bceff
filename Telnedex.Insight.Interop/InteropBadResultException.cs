/*
 * Reports a command whose result string was not the expected one, keeping both strings for
 * handlers. CheckResult compares and throws through Create, which wraps the two values in a
 * message built from two localized resource strings.
 */
using System;
using System.Security.Permissions;
using Telnedex.Insight.GlobalResources;


namespace Telnedex.Insight.Interop
{
    public class InteropBadResultException : InteropException 
    {
        #region Public elements

        public String Command { get; set; }         // the guilty command               
        public String CmdResult { get; set; }       // the guilty result

        #endregion

        #region Constructors

        // all constructors are internal because these exceptions will never be directly created by a client

        internal InteropBadResultException( string message, string command, string cmdResult)
            : base( message )
        {
            Command = command;
            CmdResult = cmdResult;
        }

        #endregion        


        #region Helpers

        public static InteropBadResultException Create( string command, string cmdResult )
        {
            // With command "open x" and result "ERR" the message reads "<bad-result text> [open
            // x], <result text>=[ERR]".
            string messageFormat = "{0} [{1}], {2}=[{3}]";
            string message = string.Format(messageFormat, Resource.Exception_InteropBadResult, command, Resource.Exception_Result, cmdResult);
            return new InteropBadResultException(message, command, cmdResult);
        }


        public static void CheckResult( string command, string cmdResult, string expectedResult )
        {
            // String != is exact and case-sensitive, so " OK" or "ok" fails against "OK".
            if (cmdResult != expectedResult) throw Create( command, cmdResult );
        }

        #endregion
    }
}
