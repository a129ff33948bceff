/*
 * Raised when an operation is tried in a state that does not allow it. It records the operation
 * name, the allowed states joined by commas and the current state, and Create formats all three
 * into a localized message.
 */
using System;
using System.Security.Permissions;
using Telnedex.Insight.GlobalResources;

namespace Telnedex.Insight.Interop
{
    public class InteropOperationStateException : InteropException
    {
        #region Public elements

        public String ExpectedStateSet { get; set; }                              
        public String CurrentState { get; set; }
        public String Operation { get; set; }

        #endregion


        #region Constructors

        // all constructors are internal because these exceptions will never be directly created by a client

        internal InteropOperationStateException(string message, string operation, string expectedStateSet, string currentState)
            : base( message )
        {
            ExpectedStateSet = expectedStateSet;
            CurrentState = currentState;
            Operation = operation;
        }

        #endregion

        #region Helpers

        public static InteropOperationStateException Create( string operation, string expectedStateSet, string currentState )
        {
            // The resource format gets the operation as argument 0, the allowed states as 1 and
            // the current state as 2.
            string messageFormat = Resource.Exception_InvalidOperationState;
            string message = String.Format(messageFormat, operation, expectedStateSet, currentState);
            return new InteropOperationStateException(message, operation, expectedStateSet, currentState);
        }

        #endregion
    }
}
