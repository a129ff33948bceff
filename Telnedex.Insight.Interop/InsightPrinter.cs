using System;
using System.Net;
using System.IO;
using System.Diagnostics;
namespace Telnedex.Insight.Interop
{
    /// <summary>
    /// Provides all the no-STL dependent functionality forsending insight dependent builds to the Spectrum Z machine.
    /// </summary>
    internal class InsightPrinter : IInsightPrinter
    {
        #region IInsightPrinter methods

        /// <summary>
        /// Determines if the z printer is all there and on.
        /// </summary>
        /// <param name="ipAddress">The ip address.</param>
        /// <param name="printerType">Type of the printer.</param>
        /// <param name="serialNumber"></param>
        /// <returns></returns>
        public bool VerifyPrinter(IPAddress ipAddress, out PrinterTypes printerType, out string serialNumber)
        {
            bool good = false;
            printerType = PrinterTypes.UnknownPrinterType;
            serialNumber = "";

            // set the connection to be permanent
            string reply = InteropHelper.DoSpdqCommand(string.Format("makeConnection {0} {{{1}}}", ipAddress.ToString(), Environment.UserName));
            // The printer status is written to a temp file, using forward slashes like the other
            // paths passed to the unmanaged commands.
            string path = System.IO.Path.GetTempFileName().Replace('\\', '/');

            try
            {
                // A short ping timeout of 500 keeps the check for an absent printer from blocking
                // long.
                InteropHelper.DoSpdqCommand(string.Format("setPingTimeout {0}", "500"));

                // now get the status of the printer
                reply = InteropHelper.DoSpdqCommand(string.Format("getStatus {0} {{{1}}}", ipAddress.ToString(), path));

                // An empty reply means the status file was written. Any other reply leaves the
                // result false with an unknown type.
                if (reply == "")
                {
                    string[] lines = File.ReadAllLines(path);
                    int found = 0;
                    foreach (string line in lines)
                    {
                        // The last space-separated token is taken, so "-modelerType : ST505" gives
                        // "ST505". Only types listed in the printer type list count as good.
                        if (line.Contains("-modelerType"))
                        {
                            // expect something like: -modelerType : ST505
                            string[] tokens = line.Trim().Split(' ');
                            string printerTypeString = tokens[tokens.Length - 1];

                            // check to see if the key value returned exists in the dictionary
                            if (PrinterTypesExtensions.PrinterTypeInDictionary(printerTypeString,
                                                                               InsightAPI.API.Vars.PrinterTypeList))
                            {
                                printerType = PrinterTypesExtensions.Parse(printerTypeString);
                                good = true;
                            }

                            // The count goes up even for an unknown type, but serial lines never
                            // add to it, so the early exit at 2 only happens when the type line
                            // appears twice.
                            ++found;
                        }
                        else if (line.Contains("-productSerialNumber"))
                        {
                            try
                            {
                                // expect something like:  -productSerialNumber : {S000}
                                string[] tokens = line.Trim().Split(' ');
                                string serialToken = tokens[tokens.Length - 1];
                                // Enclosing braces are stripped, so "{S000}" becomes "S000".
                                serialNumber = serialToken.Trim(new char[] { '{', '}' });
                            }
                            catch (Exception e)
                            {
                                Trace.WriteLine(string.Format("*** Exception in InsightPrinter.VerifyPrinter, reading/parsing serial #.  {0}", e.ToString()));
                            }
                        }

                        if (found == 2) 
                            break;
                    }
                }
            }
            finally
            {
                // The temp file is deleted even when reading or parsing throws.
                if (File.Exists(path))
                {
                    File.Delete(path);
                }
            }

            return good;
        }

        #endregion
    }
}
