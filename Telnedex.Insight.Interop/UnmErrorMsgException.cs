/*
 * Holds an engine's error message with its stack text in TclStack and the DLL name in Source.
 * Parse picks the type: a message containing "STL model is oversized" becomes
 * UnmSTLOversizedException, and any other message becomes this class.
 */
using System;
using System.Linq;

namespace Telnedex.Insight.Interop
{
    public class UnmErrorMsgException : UnmException
    {

        // all constructors are internal because these exceptions will never be directly created by a client

        internal UnmErrorMsgException( string source, string message, string stack )
            : base(message)
        {
            Source = source;
            TclStack = stack;
        }

        public String TclStack { get; set; }



        internal static UnmErrorMsgException Parse(string sourceDLLName, string message, string stack)
        {
            UnmErrorMsgException uex = null;
            
            // Contains is an ordinal, case-sensitive match anywhere in the message.
            if (message.Contains("STL model is oversized"))
            {
                uex = new UnmSTLOversizedException(sourceDLLName, message, stack);
            }
            else
            {                
                uex = new UnmErrorMsgException(sourceDLLName, message, stack);
            }

            return uex;
        }
    }
}
