namespace Telnedex.Jobs
{
    /// <summary>
    /// One print job: an STL to process into a CMB and send.
    /// </summary>
    public class JobInfo
    {
        public string JobName { get; set; }
        public string STLFilename { get; set; }

        /// <summary>
        /// Where the CMB is asked to be written.
        /// </summary>
        public string CMBFilename { get; set; }

        /// <summary>
        /// Where the CMB was written, once it is; empty before.
        /// </summary>
        public string CMBFilenameActual { get; set; }
    }
}
