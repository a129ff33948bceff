using System;
using System.Security.Permissions;

namespace Telnedex.Insight.Interop
{
    /// <summary>
    /// Base for wrapper-side errors, as opposed to errors raised by the native DLLs (UnmException).
    /// </summary>
    public class InteropException : Exception
    {
        #region Constructors

        // all constructors are internal because these exceptions will never be directly created by a client

        internal InteropException() : base() { }


        internal InteropException(string message) :
            base(message) { }


        internal InteropException(string message, Exception innerException) :
            base(message, innerException) { }

        #endregion
    }
}
