using System;
using System.Text;
using Telnedex.Insight.Interop;

namespace commonnet
{
    /// <summary>
    /// CMB helpers: the comment limit and sending a CMB to a printer through the Spdq engine.
    /// </summary>
    public static class cmbUtil
    {
        /// <summary>
        /// The longest comment a CMB carries: the engine hands comments out in a 500-character
        /// buffer.
        /// </summary>
        public const int MaxCommentLength = 499;

        public static string CmbCheckCommentSize(string comment)
        {
            return comment.Length > MaxCommentLength ? comment.Substring(0, MaxCommentLength) : comment;
        }

        /// <summary>
        /// Sends the CMB to the printer at modelerIP as job packName, for userName. The printer
        /// is reached first, so a printer that does not answer is told apart from a failed send;
        /// an interrupted send is a cancel. The engine's send has no switch for immediateBuild:
        /// the printer builds what it receives.
        /// </summary>
        public static CmbSendStatus sendCmb(string modelerIP, string cmbPath, string userName, string packName, bool immediateBuild)
        {
            var reply = new StringBuilder(200);
            SpdqInterop.doSpdqCmd(string.Format("makeConnection {0} {{{1}}}", modelerIP, userName), reply, reply.Capacity);
            if (IsError(reply))
                return CmbSendStatus.cmbSend_Cantconnect;

            string cmd = string.Format("sendFileCMB {0} {{{1}}} {{{2}}} {{{3}}}", modelerIP, cmbPath.Replace('\\', '/'), userName, packName);
            SpdqInterop.doSpdqCmd(cmd, reply, reply.Capacity);
            if (!IsError(reply))
                return CmbSendStatus.cmbSend_OK;
            return reply.ToString().IndexOf("interrupt", StringComparison.OrdinalIgnoreCase) >= 0
                ? CmbSendStatus.cmbSend_Cancel : CmbSendStatus.cmbSend_Fail;
        }

        private static bool IsError(StringBuilder reply)
        {
            return reply.ToString().TrimStart().StartsWith("error", StringComparison.OrdinalIgnoreCase);
        }
    }
}
