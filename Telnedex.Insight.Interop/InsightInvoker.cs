/*
 * Binds the shared invoker base to Insight.dll. The DLL name becomes the Source of parsed engine
 * exceptions, getInsightString reads error variables back after a call, and doInsightCmd runs the
 * "set" commands that clear them. Its name also marks which calls Invoke checks for errors. A
 * single instance is created at type initialization and reached through Instance.
 */
using System;


namespace Telnedex.Insight.Interop
{
    internal class InsightInvoker : UnmInvoker
    {
        protected override String SourceDLL
        {
            get
            {
                return "Insight.dll";
            }
        }   


        protected override APIDelegates.CommandResultDelegate GetStringDelegate
        {
            get
            {
                return new APIDelegates.CommandResultDelegate(InsightInterop.getInsightString);
            }
        }


        protected override APIDelegates.CommandResultDelegate DoCmdDelegate
        {
            get
            {
                return new APIDelegates.CommandResultDelegate(InsightInterop.doInsightCmd);
            }
        }


        public static InsightInvoker Instance
        {
            get
            {
                return instance;
            }
        }


        private InsightInvoker()
        {}


        private static readonly InsightInvoker instance = new InsightInvoker();
    }
}
