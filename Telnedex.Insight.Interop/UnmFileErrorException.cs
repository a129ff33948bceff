using System;

namespace Telnedex.Insight.Interop
{
    public class UnmFileErrorException : UnmErrorException
    {
        // only the Parser in the UnmException base class creates these
        internal UnmFileErrorException(string source, string message, string sourceFile, Int32 sourceLineNumber, string fileName)
            : base(source, message, sourceFile, sourceLineNumber)
        {
            FileName = fileName;
        }

        public String FileName { get; set; }
    }
}
