// Stand-in for the entry points of the Spdq engine library (see Engine.cs).
using System.Text;

namespace Telnedex.Insight.Interop
{
    public static class SpdqInterop
    {
        public delegate void SpdqInteropProgressHandler(int percentage, string message);
        public delegate bool SpdqInteropInterruptHandler();

        public static int spdqMain(int argc, string[] argv)
        {
            Engine.Spdq.Start(argv);
            return 0;
        }

        public static void doSpdqCmd(string cmd, StringBuilder result, int capacity)
        {
            Engine.Spdq.Do(cmd, result, capacity);
        }

        public static void getSpdqString(string name, StringBuilder result, int capacity)
        {
            Engine.Put(Engine.Spdq[Engine.VarName(name)], result, capacity);
        }

        public static void spdqExit()
        {
        }

        public static void SetSpdqProgressCallback(SpdqInteropProgressHandler handler)
        {
            Engine.Spdq.Progress = (p, m) => handler(p, m);
        }

        public static void SetSpdqInterruptedCallback(SpdqInteropInterruptHandler handler)
        {
            Engine.Spdq.InterruptedCallback = () => handler();
        }

        /// <summary>
        /// Sets flags[k] to 1 when the job with model number modelNumbers[k] comes within the
        /// gutter of another of the n listed jobs, else to 0.
        /// </summary>
        public static void PackCmbOverlapAll(int n, int[] modelNumbers, int[] flags)
        {
            Engine.Spdq.OverlapAll(n, modelNumbers, flags);
        }

        /// <summary>
        /// Writes a sacrificial tower CMB of the given layers for the first job and puts its path
        /// in outPath.
        /// </summary>
        public static void makeSacrificeCMB(string firstJobPath, int layers, int mode, double sliceHeight, double zFirstLayer,
            double zSecondLayer, double zShrink, double firstLayerBeadArea, StringBuilder outPath)
        {
            Engine.Spdq.MakeTower(firstJobPath, layers, mode, sliceHeight, zFirstLayer, zSecondLayer, zShrink, firstLayerBeadArea, outPath);
        }
    }
}
