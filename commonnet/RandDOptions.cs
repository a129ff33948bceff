namespace commonnet
{
    /// <summary>
    /// Development options: which printer-type mismatches a job may still be packed with, and
    /// whether overlapping jobs may be sent.
    /// </summary>
    public class RandDOptions
    {
        public bool AllowTClassDownload { get; set; }

        public bool AllowTClassPMDAcroSharing { get; set; }

        public bool AllowVT2Sharing { get; set; }

        public bool AllowOverlapDownload { get; private set; }

        public void SetAllowOverlapDownload(object owner, bool allow)
        {
            AllowOverlapDownload = allow;
        }
    }
}
