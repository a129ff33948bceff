


namespace Telnedex.Insight.Interop
{
    /// <summary>
    /// extends Unmanaged Invoker to be specific to the Unmanaged work of spdql
    /// </summary>
    internal class SpdqInvoker : UnmInvoker
    {
        // singleton
        #region
        static readonly SpdqInvoker instance = new SpdqInvoker();
        /// <summary>
        /// There is a single shared instance, built once when the type is initialised.
        /// </summary>
        public static SpdqInvoker Instance
        {
            get 
            {
                return instance; 
            }
        }
        #endregion

        // code specific to Spdql
        #region

        protected override string SourceDLL
        {
            get
            {
                // This names the unmanaged library as the source of the errors it reports.
                return "Spdqdll.dll";
            }
        }

        /// <summary>
        /// gets the function ptr to get a string from the unmanaged C Spdql code
        /// </summary>
        override protected APIDelegates.CommandResultDelegate GetStringDelegate
        {
            get
            {
                // This supplies the unmanaged string getter the base class calls, through a
                // delegate.
                return SpdqInterop.getSpdqString;
            }
        }

        /// <summary>
        /// gets the function ptr to make a string command call in the unmanaged C Spdql code
        /// </summary>
        override protected APIDelegates.CommandResultDelegate DoCmdDelegate
        {
            get
            {
                return SpdqInterop.doSpdqCmd;
            }
        }
        #endregion

        /// <summary>
        /// Disallow instantiation of this class, Singleton.
        /// </summary>
        private SpdqInvoker()
        {
        }

    }
}
