using System;
using System.Text;
using System.IO;
using System.Runtime.InteropServices;

namespace Telnedex.IO.Utility
{
    /// <summary>
    /// Useful utilities for Insight data files
    /// </summary>
    public static class IOUtility
    {
        /// <summary>
        /// Longer names than this are replaced by their 8.3 short form.
        /// </summary>
        const int MaxFilenameLength = 64;
        /// <summary>
        /// The combined directory, separator and file name must stay within this limit for the
        /// companion application.
        /// </summary>
        const int MaxPathLengthForInsight = 170;
        const int MaxPathLength = 260;

        /// <summary>
        /// Shortens the dirPath, if needed, so that there is enough room for the maxFilenameLength
        /// of the filename and it all fits into the max directory/filename length allowed by Insight (170).
        /// Also provides functionality to create the directory before doing anything since that is the
        /// only way to determine how long the path name actually is.
        /// </summary>
        /// <param name="dirPath"></param>
        /// <param name="maxFilenameLength"></param>
        /// <returns></returns>
        public static string LimitDirectoryNameLength(string dirPath, int maxFilenameLength)
        {
            // The directory is created first because GetShortPathName works only on paths that
            // exist.
            DirectoryInfo di = new DirectoryInfo(dirPath);
            if (!di.Exists)
                di.Create();

            string revisedPath = dirPath;

            // Create a temporary FileInfo on the path and find out if they are shortening the directory name to allow Insight to use it
            FileInfo tempFileInfo = new FileInfo(dirPath);
            // The +1 counts the separator. For example, a 110-character directory with a
            // 64-character name gives 175, which is over 170 and is shortened.
            if (dirPath.Length + maxFilenameLength + 1 > IOUtility.MaxPathLengthForInsight)
            {
                // Shorten and use that to create the FileInfo
                StringBuilder ShortPath = new StringBuilder(MaxPathLength);
                // A return value larger than the buffer means the buffer was too small; the text
                // is still used as is.
                int retval = GetShortPathName(dirPath, ShortPath, ShortPath.Capacity);
                if (retval > 0)
                    revisedPath = ShortPath.ToString();
                else if (retval == 0)
                    Console.WriteLine("GetShortPathName failed in LimitDirectoryNameLength() f'n with retval = {0}", Marshal.GetLastWin32Error());
            }

            return revisedPath;
        }

        /// <summary>
        /// This function truncates a filename.ext of the given path if required by limiting the filename to 64 chars, 
        /// and placing it back into the rest of the given fullPath. 
        /// </summary>
        /// <param name="fullPath"></param>
        /// <returns></returns>
        public static string LimitFilenameLengthOnly(string fullPath)
        {
            string reducedPath = fullPath;
            FileInfo fi = new FileInfo(fullPath);
            if (fi.Name.Length > MaxFilenameLength)
            {
                // Shorten and use that to create the FileInfo
                StringBuilder ShortPath = new StringBuilder(MaxPathLength);
                // The file itself must exist for a short name to be returned; otherwise the
                // original path comes back unchanged.
                int retval = GetShortPathName(fullPath, ShortPath, ShortPath.Capacity);
                if (retval > 0)
                {
                    FileInfo shortPathFileInfo = new FileInfo(ShortPath.ToString());
                    // Only the file name is swapped for its short form; the long directory part is
                    // kept.
                    reducedPath = Path.Combine(fi.DirectoryName, shortPathFileInfo.Name);
                }
                else if (retval == 0)
                    Console.WriteLine("GetShortPathName failed in LimitDirectoryNameLength() f'n with retval = {0}", Marshal.GetLastWin32Error());
            }
            return reducedPath;
        }

        [DllImport("kernel32.dll", EntryPoint = "GetShortPathName", SetLastError = true)]
        static extern int GetShortPathName(String longPath, StringBuilder buffer, int bufferSize);
    }
}
