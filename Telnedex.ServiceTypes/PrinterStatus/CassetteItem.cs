using System;

namespace Telnedex.ServiceTypes.PrinterStatus
{
    /// <summary>
    /// One material cassette (canister) of a printer, as the status reports it. Volumes are in
    /// cubic inches.
    /// </summary>
    public class CassetteItem
    {
        /// <summary>
        /// spool is the firmware's 1-based number; Spool is 0-based as the UI counts. The first
        /// half of a printer's cassettes hold model material, the second half support.
        /// </summary>
        public CassetteItem(int spool, CassetteStatus status, int cassetteCount)
        {
            Spool = spool - 1;
            Status = status;
            MaterialType = Spool < cassetteCount / 2 ? MaterialTypes.Model : MaterialTypes.Support;
            Name = "";
            ManufacLot = "";
            SerialNumber = "";
        }

        public int Spool { get; private set; }
        public CassetteStatus Status { get; set; }
        public MaterialTypes MaterialType { get; private set; }
        public string Name { get; set; }
        public double InitialMaterial { get; set; }
        public double RemainingMaterial { get; set; }
        public DateTime? ManufacDate { get; set; }
        public string ManufacLot { get; set; }
        public string SerialNumber { get; set; }
        public DateTime? FirstUsageDate { get; set; }

        /// <summary>
        /// Brings the reported status in line with the cassette's data: a cassette with no
        /// material name holds nothing and is not loaded; a named one with no material left is
        /// empty.
        /// </summary>
        public void ValidateStatus()
        {
            if (string.IsNullOrEmpty(Name))
            {
                Status = CassetteStatus.NotLoaded;
            }
            else if (RemainingMaterial <= 0.0)
            {
                Status = CassetteStatus.Empty;
            }
        }

        public override string ToString()
        {
            return string.Format("Cassette {0} ({1}): {2}, {3}, {4}/{5}, lot {6}", Spool, MaterialType, Status, Name, RemainingMaterial, InitialMaterial, ManufacLot);
        }

        internal CassetteItem Copy()
        {
            return (CassetteItem)MemberwiseClone();
        }
    }
}
