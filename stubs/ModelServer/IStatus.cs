// Part of the status server stand-in (see Status.cs).
using System;

namespace ModelServer
{
    public interface IStatus
    {
        /// <summary>
        /// Raised on the polling thread for every status handed over.
        /// </summary>
        event ModelerStatusHandler ModelerStatus;
        /// <summary>
        /// How often each printer is polled.
        /// </summary>
        TimeSpan SlowInterval { get; set; }
        void Subscribe();
        /// <summary>
        /// Stops polling; returns once no status event can be raised any more.
        /// </summary>
        void UnsubscribeSynch();
        void DoDispose();
    }
}
