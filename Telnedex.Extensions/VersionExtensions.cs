/*
 * Reads an assembly's version and formats a version as major.minor.
 */
using System;


namespace Telnedex.Extensions
{
    internal class VersionHelper
    {
        public static Version FromAssembly(System.Reflection.Assembly assem)
        {
            return assem.GetName().Version;
        }
    }

    public static class VersionExtensions
    {
        public static string ToStringMajorMinor(this Version ver)
        {
            return ver.ToString(2);
        }
    }
}
