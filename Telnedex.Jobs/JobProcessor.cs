using System.Globalization;

namespace Telnedex.Jobs
{
    /// <summary>
    /// Processes print jobs for the service layer.
    /// </summary>
    public static class JobProcessor
    {
        /// <summary>
        /// The UI culture job processing runs under, for every job.
        /// </summary>
        public static CultureInfo UICulture { get; set; }
    }
}
