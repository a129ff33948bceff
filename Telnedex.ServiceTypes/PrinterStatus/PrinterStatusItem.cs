using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Windows.Media;
using Telnedex.Units;

namespace Telnedex.ServiceTypes.PrinterStatus
{
    /// <summary>
    /// The last known status of one printer. Material remaining values are percentages of the
    /// capacity; capacities, cassette and job amounts are in cubic inches.
    /// </summary>
    public class PrinterStatusItem
    {
        /// <summary>
        /// Every instance starts Disconnected, with empty, non-null Queue and Cassettes lists.
        /// </summary>
        public PrinterStatusItem(PrinterTypes printerType, string name, string location, IPAddress ipAddress)
        {
            Printer = new PrinterItem(printerType, name, location, ipAddress);
            CurrentControllerVersion = "";
            ClearAndDefaultDisconnected(false);
        }

        public PrinterStatusItem(PrinterTypes printerType, string name, string location, IPAddress ipAddress,
                                 Uri image, Uri imageNoStatus, Uri imageSmall, string status, string jobName, int pctComplete,
                                 TimeSpan timeRemaining, bool willRunOut, ImageSource jobImage,
                                 double modelMaterialRemaining, double supportMaterialRemaining, Uri oomWarningImage)
            : this(printerType, name, location, ipAddress)
        {
            Image = image;
            ImageNoStatus = imageNoStatus;
            ImageSmall = imageSmall;
            // Needs Printer, which the chained constructor has already set. StatusDateTime is left
            // unchanged.
            SetStatus(status);
            JobName = jobName;
            PctComplete = pctComplete;
            TimeRemaining = timeRemaining;
            WillRunOut = willRunOut;
            JobImage = jobImage;
            ModelMaterialRemaining = modelMaterialRemaining;
            SupportMaterialRemaining = supportMaterialRemaining;
            OOMWarningImage = oomWarningImage;
        }

        #region Properties

        public PrinterItem Printer { get; private set; }
        public UnitSystems UnitSystem { get; set; }

        /// <summary>
        /// Setting Status directly leaves StatusDateTime unchanged as well.
        /// </summary>
        public PrinterStates Status { get; set; }
        public DateTime StatusDateTime { get; set; }
        public DateTime? ErrorOrPauseTime { get; set; }
        public DateTime? OfflineDateTime { get; set; }
        public DateTime? PrinterSystemTime { get; set; }
        public string StatusExplanation { get; set; }
        public string ExplanationType { get; set; }
        public string CurrentControllerVersion { get; set; }

        public Uri Image { get; set; }
        public Uri ImageSmall { get; set; }
        public Uri ImageNoStatus { get; set; }
        public Uri OOMWarningImage { get; set; }
        /// <summary>
        /// Assigning JobImage directly leaves JobImageHash as it was; SetJobImage keeps both in
        /// step.
        /// </summary>
        public ImageSource JobImage { get; set; }
        /// <summary>
        /// Identifies the thumbnail JobImage was made from.
        /// </summary>
        public int JobImageHash { get; private set; }

        public string JobName { get; set; }
        public int PctComplete { get; set; }
        public TimeSpan TimeRemaining { get; set; }
        public JobItem CurrentJob { get; set; }
        /// <summary>
        /// Replaced by ClearAndDefaultDisconnected rather than emptied, so a reference taken
        /// earlier keeps the old jobs.
        /// </summary>
        public List<JobItem> Queue { get; private set; }

        public List<CassetteItem> Cassettes { get; private set; }
        public MaterialBayConfiguration MaterialBayConfig { get; set; }
        public string ModelMaterialType { get; set; }
        public string SupportMaterialType { get; set; }
        public double ModelMaterialRemaining { get; set; }
        public double SupportMaterialRemaining { get; set; }
        public double ModelMaterialRemainingPart { get; set; }
        public double SupportMaterialRemainingPart { get; set; }
        public double ModelMaterialCapacity { get; set; }
        public double SupportMaterialCapacity { get; set; }
        public bool WillRunOut { get; set; }

        public string ModelTip { get; set; }
        public string SupportTip { get; set; }
        public double ModelTipOdometerCubicInches { get; set; }
        public double SupportTipOdometerCubicInches { get; set; }
        public int BuildTimeOdometerMinutes { get; set; }
        public int TipOdometerMinutes { get; set; }

        public double EnvelopeTemp { get; set; }
        public double EnvelopeSetpoint { get; set; }
        public double ModelHeadTemp { get; set; }
        public double ModelHeadSetpoint { get; set; }
        public double SupportHeadTemp { get; set; }
        public double SupportHeadSetpoint { get; set; }

        /// <summary>
        /// Set when the next queued job needs another material or tip than the printer has.
        /// </summary>
        public bool ChangeModelMaterialWarning { get; set; }
        public bool ChangeModelTipWarning { get; set; }
        public bool ChangeSupportMaterialWarning { get; set; }
        public bool ChangeSupportTipWarning { get; set; }

        /// <summary>
        /// Cubic inches left in the model cassette in use: the most active one, the first on a tie.
        /// </summary>
        public double ActiveModelMaterialRemaining
        {
            // 0.0 when no model cassette is loaded.
            get { return ActiveRemaining(MaterialTypes.Model); }
        }

        public double ActiveSupportMaterialRemaining
        {
            get { return ActiveRemaining(MaterialTypes.Support); }
        }

        /// <summary>
        /// True when all loaded model cassettes hold the same material, so the printer can change
        /// over from one to the next.
        /// </summary>
        public bool ModelCassettesMaterialMatch
        {
            // Also true with none or one loaded, since zero or one distinct names pass. Names
            // compare ordinally and case-sensitively.
            get { return LoadedAlike(MaterialTypes.Model, c => c.Name); }
        }

        public bool SupportCassettesMaterialMatch
        {
            get { return LoadedAlike(MaterialTypes.Support, c => c.Name); }
        }

        public bool ModelCassettesMaterialAndLotMatch
        {
            // Name and lot must both agree: the same name with two lots gives false.
            get { return LoadedAlike(MaterialTypes.Model, c => c.Name + "|" + c.ManufacLot); }
        }

        public bool SupportCassettesMaterialAndLotMatch
        {
            get { return LoadedAlike(MaterialTypes.Support, c => c.Name + "|" + c.ManufacLot); }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Resets everything a status file reports to the state of a printer that does not answer.
        /// With leaveCondensedVersionData the controller version known so far is kept.
        /// </summary>
        public void ClearAndDefaultDisconnected(bool leaveCondensedVersionData)
        {
            // Image, JobImage, JobImageHash, StatusDateTime, ErrorOrPauseTime, OfflineDateTime and
            // UnitSystem are not reset and survive a disconnect.
            Status = PrinterStates.Disconnected;
            StatusExplanation = "";
            ExplanationType = "";
            if (!leaveCondensedVersionData)
            {
                CurrentControllerVersion = "";
            }
            PrinterSystemTime = null;
            JobName = "";
            PctComplete = 0;
            TimeRemaining = TimeSpan.Zero;
            CurrentJob = null;
            // New lists rather than Clear, so copies and references handed out before keep their
            // contents.
            Queue = new List<JobItem>();
            Cassettes = new List<CassetteItem>();
            MaterialBayConfig = MaterialBayConfiguration.UNKNOWN;
            ModelMaterialType = "";
            SupportMaterialType = "";
            ModelMaterialRemaining = SupportMaterialRemaining = 0.0;
            ModelMaterialRemainingPart = SupportMaterialRemainingPart = 0.0;
            ModelMaterialCapacity = SupportMaterialCapacity = 0.0;
            WillRunOut = false;
            ModelTip = "";
            SupportTip = "";
            ModelTipOdometerCubicInches = SupportTipOdometerCubicInches = 0.0;
            BuildTimeOdometerMinutes = TipOdometerMinutes = 0;
            // While disconnected every temperature and setpoint reads 0.0, which is not a measured
            // value.
            EnvelopeTemp = EnvelopeSetpoint = ModelHeadTemp = ModelHeadSetpoint = SupportHeadTemp = SupportHeadSetpoint = 0.0;
            ChangeModelMaterialWarning = ChangeModelTipWarning = ChangeSupportMaterialWarning = ChangeSupportTipWarning = false;
        }

        /// <summary>
        /// Sets Status from the printer's English state text, for example "Idle" or "Part Done".
        /// </summary>
        public void SetStatus(string state)
        {
            Status = state.ToPrinterState(Printer.Name);
        }

        public void SetJobImage(ImageSource jobImage, int hash)
        {
            JobImage = jobImage;
            JobImageHash = hash;
        }

        /// <summary>
        /// A copy that shares nothing that a later status update changes: the printer, the
        /// cassettes and the jobs are copied too.
        /// </summary>
        public PrinterStatusItem DeepCopy()
        {
            // JobImage and the image Uris stay shared with the original.
            PrinterStatusItem copy = (PrinterStatusItem)MemberwiseClone();
            copy.Printer = Printer.Copy();
            copy.Cassettes = Cassettes.Select(c => c.Copy()).ToList();
            copy.Queue = Queue.Select(j => j.Copy()).ToList();
            // CurrentJob may be null, as it is after ClearAndDefaultDisconnected.
            copy.CurrentJob = CurrentJob == null ? null : CurrentJob.Copy();
            return copy;
        }

        public override string ToString()
        {
            return string.Format("{0}: {1}, job {2} {3}%", Printer.Name, Status, JobName, PctComplete);
        }

        private IEnumerable<CassetteItem> Loaded(MaterialTypes materialType)
        {
            // Only cassettes whose status MoreActive ranks above NotLoaded count, both for the
            // active cassette and for the match checks.
            return Cassettes.Where(c => c.MaterialType == materialType && c.Status.MoreActive(CassetteStatus.NotLoaded));
        }

        private double ActiveRemaining(MaterialTypes materialType)
        {
            CassetteItem active = null;
            foreach (CassetteItem c in Loaded(materialType))
            {
                if (active == null || c.Status.MoreActive(active.Status))
                {
                    active = c;
                }
            }
            return active == null ? 0.0 : active.RemainingMaterial;
        }

        private bool LoadedAlike(MaterialTypes materialType, Func<CassetteItem, string> key)
        {
            return Loaded(materialType).Select(key).Distinct().Count() <= 1;
        }

        #endregion
    }
}
