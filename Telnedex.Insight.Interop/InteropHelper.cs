/*
 * Turns the string-command interfaces of three unmanaged engines, Insight, Spdq and Admin, into
 * typed C# calls. Each Do or Get method allocates a StringBuilder, passes it with its capacity
 * through that engine's invoker singleton, and returns whatever text the engine wrote there. The
 * typed getters parse that text with the invariant culture. The Put methods build a setVar or
 * setGlobal command and pass a null buffer with zero capacity, so no reply is read back.
 * ModeLister turns a "vardata -modes" reply into a dictionary, and the two shutdown helpers
 * swallow every exception.
 */
using System;
using System.Text;
using System.Globalization;

namespace Telnedex.Insight.Interop
{
    #region Various helper classes

    /// <summary>
    /// This converts a comma delimited string of enum fields into an IDictionary keyed to the enum fields.
    /// </summary>
    static class ModeLister<TEnumType>
    {
        /// <summary>
        /// The reply is read as alternating pairs: a mode name mapped to an enum value, then its
        /// text. With five entries, i takes 0 and 2 and stops at 4, because of Length-1, so an odd
        /// trailing entry is skipped. A repeated enum value makes Dictionary.Add throw
        /// ArgumentException.
        /// </summary>
        internal static System.Collections.Generic.IDictionary<TEnumType, string> GetVariableModes(string varName)
        {
            // The reply comes through the 1024-capacity buffer of DoLongInsightCommand, not the
            // 200 of DoInsightCommand.
            var reply = InteropHelper.DoLongInsightCommand(String.Format("vardata {0} -modes", varName));
            var modes = Extensions.StringExtensions.ToArgumentList(reply);
            var returnMe = new System.Collections.Generic.Dictionary<TEnumType, string>();
            for (int i = 0; i < modes.Length-1; i += 2) {
                var enumVal = EnumMapper<TEnumType>.FromString(modes[i]);
                returnMe.Add(enumVal, modes[i+1]);
            }
            return returnMe;
        }   // GetVariableModes #
        
    }   // class ModeLister #
 
    static class InteropHelper
    {
        #region Get/Put/Do methods

        /// <summary>
        /// The buffer's capacity of 200 is passed along as the length argument, so the engine is
        /// told it may write at most that much reply text.
        /// </summary>
        internal static string DoInsightCommand(string command)
        {
            var cmdResult = new StringBuilder(200);
            InsightInvoker.Instance.Invoke(new APIDelegates.CommandResultDelegate(InsightInterop.doInsightCmd),
                new object[] { command, cmdResult, cmdResult.Capacity });
            return cmdResult.ToString();
        }   // DoInsightCommand #

        internal static bool DoInsightCommandBool(string command)
        {
            var str = DoInsightCommand(command);
            // The comparison ignores case through ToLower, so "True" and "TRUE" give true; any
            // other reply, including an empty one, gives false.
            return ( str.ToLower() == "true" ) ? true : false;
        }   // DoInsightCommandBool #

        internal static float DoInsightCommandFloat(string command)
        {
            // The invariant culture fixes the decimal separator to "." whatever the machine's
            // locale, so "0.25" parses to 0.25; an empty or non-numeric reply makes float.Parse
            // throw FormatException.
            return float.Parse(DoInsightCommand(command).ToLower(), CultureInfo.InvariantCulture);
        }   // DoInsightCommandFloat #

        /// <summary>
        /// Same as DoInsightCommand except for the 1024-character buffer.
        /// </summary>
        internal static string DoLongInsightCommand(string command)
        {
            var cmdResult = new StringBuilder(1024);
            InsightInvoker.Instance.Invoke(new APIDelegates.CommandResultDelegate(InsightInterop.doInsightCmd),
                new object[] { command, cmdResult, cmdResult.Capacity });
            return cmdResult.ToString();
        }   // DoLongInsightCommand #

        /// <summary>
        /// The Spdq counterpart of DoInsightCommand, sent through the Spdq invoker and its
        /// doSpdqCmd entry point.
        /// </summary>
        internal static string DoSpdqCommand(string command)
        {
            var cmdResult = new StringBuilder(200);
            SpdqInvoker.Instance.Invoke(new APIDelegates.CommandResultDelegate(SpdqInterop.doSpdqCmd),
                new object[] { command, cmdResult, cmdResult.Capacity });
            return cmdResult.ToString();
        }   // DoSpdqCommand #

        /// <summary>
        /// The Admin counterpart, sent through the Admin invoker and doAdminCmd.
        /// </summary>
        internal static string DoAdminCommand(string command)
        {
            var cmdResult = new StringBuilder(200);
            AdminInvoker.Instance.Invoke(new APIDelegates.CommandResultDelegate(AdminInterop.doAdminCmd),
                new object[] { command, cmdResult, cmdResult.Capacity });
            return cmdResult.ToString();
        }   // DoAdminCommand #

        /// <summary>
        /// Parses the variable's text from GetInsightString, so a value that is not numeric throws
        /// instead of returning a default.
        /// </summary>
        internal static float GetInsightFloat(string varName)
        {
            return float.Parse(
                GetInsightString(varName),
                CultureInfo.InvariantCulture
                );
        }   // GetInsightFloat #

        internal static int GetInsightInt(string varName)
        {
            return int.Parse(
                GetInsightString(varName),
                CultureInfo.InvariantCulture
                );
        }   // GetInsightInt #

        internal static bool GetInsightBool(string varName)
        {
            string val = GetInsightString(varName);
            // The same case-insensitive rule as DoInsightCommandBool: only "true" in any case
            // gives true.
            if (val.ToLower() == "true" )
                return true;
            else
                return false;
        }   // GetInsightBool #

        /// <summary>
        /// Reads a variable through the getInsightString entry point rather than doInsightCmd, into
        /// a 512-capacity buffer.
        /// </summary>
        internal static string GetInsightString(string varName)
        {
            var returnedStr = new StringBuilder(512);
            InsightInvoker.Instance.Invoke(
                new APIDelegates.CommandResultDelegate(InsightInterop.getInsightString), 
                new object[]{varName, returnedStr, returnedStr.Capacity}
            );
            return returnedStr.ToString();
        }   // GetInsightString #

        internal static string GetSpdqString(string varName)
        {
            var returnedStr = new StringBuilder(512);
            SpdqInvoker.Instance.Invoke(
                new APIDelegates.CommandResultDelegate(SpdqInterop.getSpdqString), 
                new object[]{varName, returnedStr, returnedStr.Capacity}
            );
            return returnedStr.ToString();
        }   // GetSpdqString #

        internal static string GetAdminString(string varName)
        {
            var returnedStr = new StringBuilder(512);
            AdminInvoker.Instance.Invoke(
                new APIDelegates.CommandResultDelegate(AdminInterop.getAdminString), 
                new object[]{varName, returnedStr, returnedStr.Capacity}
            );
            return returnedStr.ToString();
        }   // GetAdminString #

        /// <summary>
        /// Convenience function to exit Insight.
        /// </summary>
        internal static void InsightShutdown()
        {
            // The job is closed before the scratch files are cleaned. If the first call throws,
            // the second is skipped, and the empty catch lets shutdown go on either way.
            try {
                InsightInvoker.Instance.Invoke(new APIDelegates.CommandResultDelegate(
                    InsightInterop.doInsightCmd), new object[] { "fileCloseJob true", null, 0 });
                InsightInvoker.Instance.Invoke(new APIDelegates.CommandResultDelegate(
                    InsightInterop.doInsightCmd), new object[] { "cleanupScratchFiles", null, 0 });
            } catch { }
        }   // InsightShutdown #

        internal static void PutInsightFloat(string varName, float value)
        {
            // The invariant culture makes 1.5 go out as "1.5" even on locales that write "1,5".
            string cmd = String.Format("setVar {0} {1}", varName, value.ToString(CultureInfo.InvariantCulture));
            InsightInvoker.Instance.Invoke(new APIDelegates.CommandResultDelegate(InsightInterop.doInsightCmd),
                new object[] { cmd, null, 0 });
        }   // PutInsightFloat #

        internal static void PutInsightString(string varName, string value)
        {
            // The value is wrapped in braces here, whereas PutInsightStringGlobal wraps it in
            // double quotes.
            string cmd = String.Format("setVar {0} {{{1}}}", varName, value);
            InsightInvoker.Instance.Invoke(new APIDelegates.CommandResultDelegate(InsightInterop.doInsightCmd),
                new object[] { cmd, null, 0 });
        }   // PutInsightString #

        internal static void PutInsightStringGlobal(string varName, string value)
        {
            string cmd = String.Format("setGlobal {0} \"{1}\"", varName, value);
            InsightInvoker.Instance.Invoke(new APIDelegates.CommandResultDelegate(InsightInterop.doInsightCmd),
                new object[] { cmd, null, 0 });
        }   // PutInsightStringGlobal #

        internal static void PutSpdqString(string varName, string value)
        {
            string cmd = String.Format("setVar {0} {{{1}}}", varName, value);
            SpdqInvoker.Instance.Invoke(new APIDelegates.CommandResultDelegate(SpdqInterop.doSpdqCmd),
                new object[] { cmd, null, 0 });
        }   // PutSpdqString #

        /// <summary>
        /// Convenience call: established that the def files changed and need to be reloaded.
        /// </summary>
        internal static void RereadDefFiles()
        {
            // Only the exact reply "ok" passes; anything else, including a difference in case,
            // throws InteropBadResultException carrying the command and the reply.
            string res = DoInsightCommand("confirmModelerSetup dontCheck");
            if (res != "ok")
                throw InteropBadResultException.Create("confirmModelerSetup dontCheck", res);
        }   // RereadDefFiles #

        /// <summary>
        /// Convenience function to exit SPDQ on shutdown.
        /// </summary>
        internal static void SpdqShutdown()
        {
            // Same pattern as InsightShutdown: the temp directory is cleaned before the temp
            // files, and a failure skips any call that remains.
            try {
                SpdqInvoker.Instance.Invoke(new APIDelegates.CommandResultDelegate(
                    SpdqInterop.doSpdqCmd), new object[] { "cleanupTempDir", null, 0 });
                SpdqInvoker.Instance.Invoke(new APIDelegates.CommandResultDelegate(
                    SpdqInterop.doSpdqCmd), new object[] { "cleanupTempFiles", null, 0 });
            } catch { }
        }   // SpdqShutdown #
        #endregion

    }   // class InteropHelper #
    #endregion
}
