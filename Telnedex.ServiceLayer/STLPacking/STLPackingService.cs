using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Net;

using Telnedex;
using Telnedex.Jobs;
using Telnedex.Parts.STLPacking;
using Telnedex.Parts.STLUtility;
using Telnedex.ProcessingHistory;
using Telnedex.Printers;
using Telnedex.Media3D;
using Telnedex.ServiceTypes.PrinterStatus;

// Needed for using STL Unit System data
using Telnedex.Units;

namespace Telnedex.ServiceLayer.STLPacking
{
    #region STLPackingService

    /// <summary>
    /// STL Packing services provided by middle layer.
    /// </summary>
    public class STLPackingService : ISTLPackingService
    {
        #region ISTLPackingService Events

        /// <summary>
        /// Occurs when a Job operation has completed.
        /// </summary>
        public event JobProcessingEventHandler JobProcessingCompleted;

        /// <summary>
        /// Occurs when a Job operation has started.
        /// </summary>
        public event JobProcessingEventHandler JobProcessingStarted;

        /// <summary>
        /// Occurs when the processing thread has made progress.
        /// </summary>
        public event OperationProgressEventHandler OperationProgress;

        /// <summary>
        /// Occurs when the printing process is aborted.
        /// </summary>
        public event ProcessingAbortedEventHandler ProcessingAborted;

        /// <summary>
        /// Occurs when the printing process has completed.
        /// </summary>
        public event ProcessingCompletedEventHandler ProcessingCompleted;

        /// <summary>
        /// Occurs when a processing error is encountered.
        /// </summary>
        public event ProcessingErrorEventHandler ProcessingError;

        /// <summary>
        /// Occurs when the printing process has started.
        /// </summary>
        public event ProcessingStartedEventHandler ProcessingStarted;
        #endregion ISTLPackingService Events

        private bool processJobHandlersAttached;

        #region Methods

        #region ISTLPackingService Methods
        /// <summary>
        /// Cancel the current print.
        /// </summary>
        /// 
        public void CancelPrint()
        {
            JobProcessor.CancelProcessing();
        }

        /// <summary>
        /// Tests whether specified file is a valid STL file.
        /// </summary>
        /// 
        public bool IsValidSTLFile(string filename)
        {
            // Starts true but every path assigns it; any exception while reading the file counts
            // as not valid rather than being passed up.
            bool isValid = true;
            try
            {
                STLFile stlFile = new STLFile(filename);
                isValid = stlFile.ValidSTLFile;
            }
            catch
            {
                isValid = false;
            }
            return isValid;
        }

        /// <summary>
        /// Do setup to create a new print job.
        /// </summary>
        /// 
        public PackedParts NewSTLPackingSession(BuildEnvelope benv, UnitSystems defaultUnitSystem,
                                                out PackViewInfo packViewInfo, out Viewpoint viewpoint, out PackView3D packView3D, out Pack pack)
        {
            PackedParts packedParts = new PackedParts(benv, defaultUnitSystem);
            packViewInfo = packedParts.PackViewInfo;
            // Only the first view and the first pack are handed out, so PackedParts must hold at
            // least one of each from construction.
            packView3D = packedParts.PackViewList[0];
            pack = packedParts.PackList[0];
            // The viewpoint is fitted to the build envelope size, so it does not follow the parts
            // that are loaded later.
            viewpoint = Viewpoint.GetViewpointRelativeToBoundingBox(benv.Width, benv.Depth, benv.Height);
            // The handlers on the static JobProcessor events are attached once per service, at its
            // first session, so each JobProcessor event is raised once on every service that
            // started one.
            if (!processJobHandlersAttached)
            {
                AttachProcessJobHandlers();
                processJobHandlersAttached = true;
            }
            return packedParts;
        }

        /// <summary>
        /// Load a part.
        /// </summary>
        /// 
        public PartInPack LoadPart(PackedParts packedParts, string filename)
        {
            return packedParts.LoadPart(filename);
        }
        
        /// <summary>
        /// Do print.
        /// </summary>
        /// 
        public void Print(PackedParts packedParts, PrintOptions printOptions, PrinterItem printerItem, bool doDebug)
        {
            try
            {
                // Get a list of print jobs.
                List<JobInfo> jobs = packedParts.InitiatePrint();

                // Print to the active printer.
                Printer printer = printerItem.ToPrinter();

                // Populate the Processing History Parts and Packs
                List<ProcHistPart> phParts;
                List<ProcHistPack> phPacks;
                // Must run after InitiatePrint, since the pack entries read the STL and CMB file
                // names from the jobs it returns.
                PopulateProcHistInfo(packedParts.Parts, packedParts.PackList, jobs, out phParts, out phPacks);

                // Process the job(s).
                JobProcessor.ProcessJobs(jobs, printOptions, printer, phParts, phPacks, doDebug);
            }
            catch(Exception ex)
            {
                // Any failure while setting up the print is reported as a Slice error through
                // ProcessingError, and is only traced when nobody is subscribed.
                Trace.WriteLine(string.Format("*** Exception in STLPackingService.Print: {0}", ex.ToString()));
                if (ProcessingError != null)
                {
                    ProcessingError(this, new ProcessingErrorEventArgs(JobOperations.Slice, ex, false, null));
                }
            }
        }

        /// <summary>
        /// Unload a part.
        /// </summary>
        /// 
        public void UnloadPart(PackedParts packedParts, PartInPack partToUnload)
        {
            packedParts.UnloadPart(partToUnload);
        }

        /// <summary>
        /// Verify whether or not printer is attached / available.
        /// </summary>
        /// 
        public bool VerifyPrinter(IPAddress ipAddress)
        {
            // The printer type and serial number are read but thrown away; only the reachability
            // result is returned.
            PrinterTypes printerType;
            string serialNumber;
            return PrinterInfo.VerifyPrinter(ipAddress, out printerType, out serialNumber);
        }
        #endregion ISTLPackingService Methods

        #region Private/Protected Methods

        /// <summary>
        /// Attach the event handlers to map the JobProcessor events to the STLPackingService events.
        /// </summary>
        /// 
        private void AttachProcessJobHandlers()
        {
            // Attach the JobProcessor events to the local event declarations.
            // Use a lambda expression to do an anonymous inline handler method.
            JobProcessor.JobProcessingCompleted += (object sender, JobProcessingEventArgs e) =>
                {
                    // The JobProcessor sender is replaced by this service; the event args are
                    // passed on unchanged.
                    if (JobProcessingCompleted != null)
                    {
                        JobProcessingCompleted(this, e);
                    }
                };

            JobProcessor.JobProcessingStarted += (object sender, JobProcessingEventArgs e) =>
                {
                    if (JobProcessingStarted != null)
                    {
                        JobProcessingStarted(this, e);
                    }
                };

            JobProcessor.OperationProgress += (object sender, OperationProgressEventArgs e) =>
                {
                    if (OperationProgress != null)
                    {
                        OperationProgress(this, e);
                    }
                };

            JobProcessor.ProcessingAborted += (object sender, ProcessingAbortedEventArgs e) =>
                {
                    if (ProcessingAborted != null)
                    {
                        ProcessingAborted(this, e);
                    }
                };

            JobProcessor.ProcessingCompleted += (object sender, ProcessingCompletedEventArgs e) =>
                {
                    if (ProcessingCompleted != null)
                    {
                        ProcessingCompleted(this, e);
                    }
                };

            JobProcessor.ProcessingError += (object sender, ProcessingErrorEventArgs e) =>
                {
                    if (ProcessingError != null)
                    {
                        ProcessingError(this, e);
                    }
                };

            JobProcessor.ProcessingStarted += (object sender, ProcessingStartedEventArgs e) =>
                {
                    if (ProcessingStarted != null)
                    {
                        ProcessingStarted(this, e);
                    }
                };
        }

        /// <summary>
        /// Populates the processing history parts and pack infos.
        /// </summary>
        /// 
        private void PopulateProcHistInfo(List<PartInPack> parts, List<Pack> packList, List<JobInfo> jobs, out List<ProcHistPart> phParts, out List<ProcHistPack> phPacks)
        {
            // Populate the phParts list.
            phParts = new List<ProcHistPart>();

            ProcHistPart phPart;
            foreach (PartInPack part in parts)
            {
                // Populate the phPart.
                phPart = new ProcHistPart();
                phPart.Name = part.Name;
                // Every part is recorded as STL, since this service only loads STL files.
                phPart.FileType = "STL";
                phPart.FullPath = part.Filename;
                phPart.STLSizeX = part.Bounds.SizeX;
                phPart.STLSizeY = part.Bounds.SizeY;
                phPart.STLSizeZ = part.Bounds.SizeZ;
                phPart.STLScale = part.Scale;
                phPart.VertexCount = part.PartSTLFile.VertexCount;
                phPart.OrientX = part.OrientX;
                phPart.OrientY = part.OrientY;
                phPart.OrientZ = part.OrientZ;
                phPart.OrientationChoice = part.OrientationIndex;
                phPart.STLUnitScale = part.STLUnitScale;
                phPart.NumCopies = part.NumCopies;
                phParts.Add(phPart);
            }

            // Populate the phPacks list.
            phPacks = new List<ProcHistPack>();
            double minX, maxX, minY, maxY, minZ, maxZ;
            // Jobs are indexed by pack position, so InitiatePrint must return at least as many
            // jobs as there are packs, in the same order, or this throws.
            for (int i = 0; i < packList.Count; i++)
            {
                ProcHistPack phPack = new ProcHistPack();
                phPack.STLFilename = jobs[i].STLFilename;
                phPack.CMBFilename = jobs[i].CMBFilenameActual;
                // Counts individual copies; for example two of A and one of B gives 3.
                phPack.TotalPartCopies = packList[i].PartCopies.Count;

                // Populate the parts in pack list.
                phPack.PartsInPack = new List<PartInPackInfo>();
                // PartNameList and PartQuantityList are read in parallel and must be the same
                // length; for example names {A, B} with quantities {2, 1} give two entries.
                for (int j = 0; j < packList[i].PartNameList.Count; j++)
                {
                    phPack.PartsInPack.Add(new PartInPackInfo(packList[i].PartNameList[j], packList[i].PartQuantityList[j]));
                }

                packList[i].CalcTotalBounds(out minX, out maxX, out minY, out maxY, out minZ, out maxZ);
                phPack.BoundsMinX = minX;
                phPack.BoundsMaxX = maxX;
                phPack.BoundsMinY = minY;
                phPack.BoundsMaxY = maxY;
                phPack.BoundsMinZ = minZ;
                phPack.BoundsMaxZ = maxZ;
                // New history entries always start as neither processed nor sent.
                phPack.Processed = false;
                phPack.Sent = false;
                phPacks.Add(phPack);
            }
        }

        #endregion Private/Protected Methods

        #endregion Methods
    }

    #endregion STLPackingService
}
