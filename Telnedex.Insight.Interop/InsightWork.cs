using System;

namespace Telnedex.Insight.Interop
{
    /// <summary>
    /// One unit of queued work: a command, the DLL that should run it, and a result filled in
    /// afterwards.
    /// </summary>
    internal class InsightWork
    {
        public String Command { get; set; }
        public String CmdResult { get; set; }
        public WhichUnmanagedDLL UnmanagedDLL { get; set; }       // indicates which function to invoke


        // always use this constructor
        public InsightWork(String command, WhichUnmanagedDLL unmanagedDLL)
        {
            Command = command;
            UnmanagedDLL = unmanagedDLL;
        }
    }
}
