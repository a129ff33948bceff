/*
 * Supplies the admin engine's DLL name and its command and string-reading functions to the shared
 * invoker base. Invoke reads GetStringDelegate to fetch error variables after a call and uses
 * DoCmdDelegate for the "set" commands that clear them first. One instance, built at type
 * initialization, is reached through Instance.
 */
using System;

namespace Telnedex.Insight.Interop
{
    /// <summary>
    /// Singleton invoker for Admindll.dll. Its doAdminCmd name is the one that turns on
    /// error-variable checking in Invoke.
    /// </summary>
    internal class AdminInvoker : UnmInvoker
    {
        protected override String SourceDLL
        {
            get
            {
                return "Admindll.dll";
            }
        }


        /// <summary>
        /// Each read builds a new delegate; Invoke compares delegates only by method name.
        /// </summary>
        protected override APIDelegates.CommandResultDelegate DoCmdDelegate
        {
            get
            {
                return new APIDelegates.CommandResultDelegate(AdminInterop.doAdminCmd);
            }
        }


        protected override APIDelegates.CommandResultDelegate GetStringDelegate
        {
            get
            {
                return new APIDelegates.CommandResultDelegate(AdminInterop.getAdminString);
            }
        }


        public static AdminInvoker Instance
        {
            get
            {
                return instance;
            }
        }


        private AdminInvoker()
        {}


        private static readonly AdminInvoker instance = new AdminInvoker();
    }
}
