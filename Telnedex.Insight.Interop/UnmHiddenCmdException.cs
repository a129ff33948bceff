using System;

namespace Telnedex.Insight.Interop
{
    /// <summary>
    /// Error reported through the hidden error variable, tagged with the command that failed.
    /// </summary>
    public class UnmHiddenCmdException : UnmException
    {
        // all constructors are internal because these exceptions will never be directly created by a client

        internal UnmHiddenCmdException( string source, string command, string message ) : base(message)
        {
            Source = source;
            Command = command;
        }


        public String Command { get; set; }
    }
}
