using System;



namespace Telnedex.Insight.Interop
{
    #region UnmSTLOversizedException

    /// <summary>
    /// Custom STL Oversized Exception, thrown when we try to load the STL, and it is too big
    /// </summary>
    public class UnmSTLOversizedException : UnmErrorMsgException
    {
        #region Constructor(s)
        /// <summary>
        /// Construct UnmSTLOversizedException
        /// </summary>
        /// <param name="source"></param>
        /// <param name="message"></param>
        /// <param name="stack"></param>
        internal UnmSTLOversizedException(string source, string message, string stack)
            : base(source, message, stack)
        {
        }
        #endregion
    }
    #endregion
}
