using System;

namespace Telnedex.Insight.Interop
{
    /// <summary>
    /// Base type for errors reported as text by a native DLL. Subclasses are built by Parse from
    /// that text.
    /// </summary>
    public class UnmException : Exception
    {

        // all constructors are internal because these exceptions will never be directly created by a client

        internal UnmException( ) : base() { }

        internal UnmException( string message ) : base( message ) { }

        internal UnmException(string message, Exception innerException)
            : base(message, innerException) { }



        /// <summary>
        /// Fields in a native error string are separated by this token, e.g.
        /// "Error||msg||file.c||42" gives four fields.
        /// </summary>
        private const string FieldDelimiter = "||";


        // This function should only be invoked by one of the four defined common UNM return values
        internal static UnmException Parse( String excString, string sourceDLLName )
        {
            UnmException uex = null;

            try
            {
                // StringSplitOptions.None keeps empty fields, so field positions stay fixed even
                // when a value is blank.
                string[] fields = excString.Split(new String[]{FieldDelimiter}, StringSplitOptions.None);

                // An unknown tag, a missing field or a line number that will not parse leaves uex
                // null; the text is then returned as a plain UnmException.
                switch(fields[0])
                {
                    case "Error":
                        String msg = fields[1];
                        String file = fields[2];
                        // Int32.Parse uses the current culture; anything that is not an integer
                        // ends in the empty catch.
                        Int32 ln = Int32.Parse(fields[3]);
                        uex = new UnmErrorException( sourceDLLName, msg, file, ln );
                        break;

                    case "FileError":
                        String msg2 = fields[1];
                        String file2 = fields[2];
                        Int32 ln2 = Int32.Parse(fields[3]);
                        String fn2 = fields[4];
                        uex = new UnmFileErrorException(sourceDLLName, msg2, file2, ln2, fn2);
                        break;

                    case "HiddenCmdError":
                        String cmd3 = fields[1];
                        String msg3 = fields[2];
                        uex = new UnmHiddenCmdException(sourceDLLName, cmd3, msg3);
                        break;

                    case "ErrorMsg":
                        String msg4 = fields[1];
                        String stack4 = fields[2];
                        uex = UnmErrorMsgException.Parse(sourceDLLName, msg4, stack4);
                        break;
                }
            }
            catch
            {}

            return uex ?? new UnmException(excString);
        }
    }
}
