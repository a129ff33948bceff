// Stand-in for the status server (ModelServer), which is outside code and cannot be had here.
// Once subscribed it polls, on its own thread, the printer stand-in (stubs/Engine
// PrinterStandIn) of every printer in <dataDir>/modelers/modeler.setup, each once per
// SlowInterval, and hands over each status as a file (see StatusFile.cs) through ModelerStatus.
// A printer that does not answer gets no file and the CmdResult "not responding". The receiver
// consumes the files.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using ModelServerTypes;
using Telnedex.Insight.Interop;

namespace ModelServer
{
    public class Status : IStatus
    {
        private readonly string modelerSetupFile;
        private readonly string statusFolder = Path.Combine(Path.GetTempPath(), "telnedex-status-" + Guid.NewGuid().ToString("N"));
        private readonly ManualResetEvent stop = new ManualResetEvent(false);
        private Thread poller;

        public Status(string dataDir)
        {
            modelerSetupFile = Path.Combine(dataDir, "modelers", "modeler.setup");
            SlowInterval = TimeSpan.FromSeconds(5);
        }

        public event ModelerStatusHandler ModelerStatus;

        public TimeSpan SlowInterval { get; set; }

        /// <summary>
        /// Starts polling the printers modeler.setup lists now.
        /// </summary>
        public void Subscribe()
        {
            if (poller != null) return;
            List<Modeler> printers = new ModelerSetupCollection(modelerSetupFile).ModelersIList.ToList();
            stop.Reset();
            poller = new Thread(() => Poll(printers)) { IsBackground = true, Name = "ModelServer status" };
            poller.Start();
        }

        public void UnsubscribeSynch()
        {
            if (poller == null) return;
            stop.Set();
            poller.Join();
            poller = null;
        }

        public void DoDispose()
        {
            UnsubscribeSynch();
            if (Directory.Exists(statusFolder)) Directory.Delete(statusFolder, true);
        }

        private void Poll(List<Modeler> printers)
        {
            TimeSpan gap = printers.Count == 0 ? SlowInterval : TimeSpan.FromTicks(SlowInterval.Ticks / printers.Count);
            for (int i = 0; ; i++)
            {
                if (printers.Count > 0) Report(printers[i % printers.Count]);
                if (stop.WaitOne(gap)) return;
            }
        }

        private void Report(Modeler modeler)
        {
            try
            {
                string file = Path.Combine(statusFolder, Guid.NewGuid().ToString("N") + ".xml");
                string result = "";
                PrinterStandIn printer = PrinterStandIn.At(modeler.IPAddress);
                if (printer == null)
                {
                    result = "not responding";
                }
                else
                {
                    Directory.CreateDirectory(statusFolder);
                    StatusFile.Write(printer, file);
                }
                ModelerStatusHandler handler = ModelerStatus;
                if (handler != null) handler(modeler.Name, file, result, result.Length, false, "ModelServer");
            }
            catch (Exception ex)
            {
                Trace.WriteLine("ModelServer stand-in: status of " + modeler.Name + " failed: " + ex);
            }
        }
    }
}
