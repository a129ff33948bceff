using System;
using System.Text;
using System.Reflection;
using Telnedex.Insight.GlobalResources;


namespace Telnedex.Insight.Interop
{
    /// <summary>
    /// Runs commands in one native DLL and turns the error variables that DLL sets into typed
    /// exceptions. Subclasses name the DLL and its string-access entry points.
    /// </summary>
    internal abstract class UnmInvoker
    {
        #region Public elements

        /// <summary>
        /// Once set, every later Invoke throws at once, because the native side is treated as
        /// unusable after an unexpected failure.
        /// </summary>
        public Boolean FatalError { get; private set; }
        protected abstract String SourceDLL { get; }                                        // "Insight.dll" or "Admindll.dll", etc.
        protected abstract APIDelegates.CommandResultDelegate GetStringDelegate { get; }    // getInsightString or getAdminString, etc.
        protected abstract APIDelegates.CommandResultDelegate DoCmdDelegate { get; }        // doInsightCmd or doAdminCmd, etc.



        internal Object Invoke( Delegate del, params Object[] args )
        {
            String shownCmdError = "";
            String hiddenCmdError = "";

            // args must hold at least one element, or this line throws before FatalError is
            // checked.
            String cmd = args[0].ToString();
            if (FatalError) throw new ApplicationException(Resource.Invoker_FatalError);

            try
            {
                // prepare to detect unm errors
                // Each engine's own command function sets that engine's error variables.
                Boolean IsDoCmdCall = (del.Method.Name == DoCmdDelegate.Method.Name);
                if (IsDoCmdCall)
                {
                    // Clears stale errors first, so text left over from an earlier command is not
                    // blamed on this one.
                    PutString("lastErrorMsg", "");
                    PutString("unmHiddenCmdErrMsg", "");
                }

                // call it!
                // note: No sanity checking is performed on the arguments
                switch (del.Method.Name)
                {
                    case "insightMain":
                        InsightInterop.insightMain((Int32)args[0], (String[])args[1]);
                        break;

                    case "spdqMain":
                        SpdqInterop.spdqMain((Int32)args[0], (String[])args[1]);
                        break;

                    case "adminMain":
                        AdminInterop.adminMain((Int32)args[0], (String[])args[1]);
                        break;

                    case "doInsightCmd":
                        InsightInterop.doInsightCmd((String)args[0], (StringBuilder)args[1], (Int32)args[2]);
                        break;

                    case "getInsightString":
                        InsightInterop.getInsightString((String)args[0], (StringBuilder)args[1], (Int32)args[2]);
                        break;

                    case "getAdminString":
                        AdminInterop.getAdminString((String)args[0], (StringBuilder)args[1], (Int32)args[2]);
                        break;

                    case "getSpdqString":
                        SpdqInterop.getSpdqString((String)args[0], (StringBuilder)args[1], (Int32)args[2]);
                        break;

                    case "doSpdqCmd":
                        SpdqInterop.doSpdqCmd((String)args[0], (StringBuilder)args[1], (Int32)args[2]);
                        break;

                    case "doAdminCmd":
                        AdminInterop.doAdminCmd((String)args[0], (StringBuilder)args[1], (Int32)args[2]);
                        break;

                    case "getCmbInfo":
                        // Only this case uses reflection, so it is the only one that can raise
                        // TargetInvocationException.
                        del.DynamicInvoke(args);
                        break;

                }

                // check for unm errors -- but note that the result of a successful call can never be gotten from these elements
                if (IsDoCmdCall)
                {
                    // The visible error is checked before the hidden one, so when both are set the
                    // visible one is thrown.
                    shownCmdError = GetString("lastErrorMsg").Trim();
                    if (shownCmdError != "") throw UnmException.Parse(shownCmdError, SourceDLL);

                    hiddenCmdError = GetString("unmHiddenCmdErrMsg").Trim();
                    if (hiddenCmdError != "") throw UnmException.Parse(hiddenCmdError, SourceDLL);
                }
            }

            catch (System.Reflection.TargetInvocationException exc)     // Unm exceptions are encapsulated in this one
            {
                // Only a structured native exception is turned back into a typed error; other
                // reflection failures mark the invoker as fatally broken.
                if (exc.InnerException.GetType() == typeof(System.Runtime.InteropServices.SEHException))
                {
                    // we get here when a fatal program error occurred in the Unm- most likely when doing doInsightCmd or doSpdqCmd
                    // only the unsafe ways of detecting unm errors can be used now because "unmExceptionMsg" was, of course, lost
                    String exceptionMsg = GetString("unmExceptionMsg");
                    throw UnmException.Parse(exceptionMsg, SourceDLL);
                }
                else       // e.g., could be a .NET SecurityException or TypeInitializationException, etc.
                {
                    FatalError = true;
                    // The bare rethrow keeps the original stack trace.
                    throw;      // more specific handlers upstream can still identify the thrown exception
                }
            }
            catch (System.Runtime.InteropServices.SEHException)         // the same fatal error from a direct call, unwrapped
            {
                throw UnmException.Parse(GetString("unmExceptionMsg"), SourceDLL);
            }
            catch (Exception exc)                                       // most likely a bad $env(INSIGHT_HOME) or other startup problem
            {
                System.Diagnostics.Trace.WriteLine(String.Format("*** Exception in Telnedex.Insight.Interop.UnmInvoker.Invoke.  Message={0}", exc.Message));
                System.Diagnostics.Trace.WriteLine(String.Format("    LastErrorMsg={0}, UnmHiddenCmdErrMsg={1}", shownCmdError, hiddenCmdError));
                System.Diagnostics.Trace.WriteLine(exc.StackTrace);

                throw;
            }

            // Results come back through the caller's StringBuilder, so this always returns null.
            return null;
        }

        #endregion


        #region Private elements

        private static int debugIndex = 1;


        private String GetString( String varName )
        {
            // Variable values longer than the 512-character buffer come back truncated.
            StringBuilder sb = new StringBuilder(512);
            GetStringDelegate(varName, sb, sb.Capacity);
            return sb.ToString();
        }


        private void PutString( String varName, String value )
        {
            // value is placed inside double quotes as it is, so a value that itself holds quotes
            // would break the command; callers here pass only empty strings.
            String cmd = String.Format("set {0} \"{1}\"", varName, value);
            DoCmdDelegate(cmd, null, 0);
        }

        #endregion
    }
}
