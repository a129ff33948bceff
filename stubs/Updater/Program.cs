// Stand-in for the updater program (PWupdater.exe), which is outside code. It checks for no
// updates; it records how it was started: one line per start, the arguments separated by
// spaces, appended to started.txt next to itself.
using System;
using System.IO;

namespace Updater
{
    internal static class Program
    {
        private static void Main(string[] args)
        {
            string record = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "started.txt");
            File.AppendAllText(record, string.Join(" ", args) + Environment.NewLine);
        }
    }
}
