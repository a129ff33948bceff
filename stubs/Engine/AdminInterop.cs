// Stand-in for the entry points of the Admin engine library (see Engine.cs).
using System.Text;

namespace Telnedex.Insight.Interop
{
    public static class AdminInterop
    {
        public delegate void AdminInteropProgressHandler(int percentage, string message);
        public delegate bool AdminInteropInterruptedHandler();

        public static int adminMain(int argc, string[] argv)
        {
            Engine.Admin.Start(argv);
            return 0;
        }

        public static void doAdminCmd(string cmd, StringBuilder result, int capacity)
        {
            Engine.Admin.Do(cmd, result, capacity);
        }

        public static void getAdminString(string name, StringBuilder result, int capacity)
        {
            Engine.Put(Engine.Admin[Engine.VarName(name)], result, capacity);
        }

        public static void SetAdminProgressCallback(AdminInteropProgressHandler handler)
        {
            Engine.Admin.Progress = (p, m) => handler(p, m);
        }

        public static void SetAdminInterruptedCallback(AdminInteropInterruptedHandler handler)
        {
            Engine.Admin.InterruptedCallback = () => handler();
        }
    }
}
