using System;

namespace Telnedex.Insight.Interop 
{
    /// <summary>
    /// Native error that carries the source file and line where it was raised. It is built from the
    /// four-field "Error" string.
    /// </summary>
    public class UnmErrorException : UnmException
    {
        // all constructors are internal because these exceptions will never be directly created by a client
        // (only the Parser in the UnmException base class can create them)

        internal UnmErrorException(string source, string message, string sourceFile, Int32 sourceLineNumber) : base( message )
        {
            // Source holds the DLL name rather than the assembly name the base Exception would
            // otherwise report.
            Source = source;
            SourceFile = sourceFile;
            SourceLineNumber = sourceLineNumber;
        }


        public String SourceFile { get; set; }
        public Int32 SourceLineNumber { get; set; }
    }
}
