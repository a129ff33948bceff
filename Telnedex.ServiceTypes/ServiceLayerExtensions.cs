using System;

namespace Telnedex.ServiceTypes
{
    /// <summary>
    /// Whether what a printer has installed suits a job. Printers and jobs spell the same
    /// material in different ways ("SR-100", "sr100"), so names are compared without case,
    /// spaces, hyphens or underscores.
    /// </summary>
    public static class ServiceLayerExtensions
    {
        public static bool MachineModelMaterialMatchesJobModelMaterial(this string machineMaterial, string jobMaterial)
        {
            return Normalize(machineMaterial) == Normalize(jobMaterial);
        }

        public static bool MachineSupportMaterialMatchesJobSupportMaterial(this string machineMaterial, string jobMaterial)
        {
            return Normalize(machineMaterial) == Normalize(jobMaterial);
        }

        /// <summary>
        /// A job for a printer that names support tips by tip and material carries the material
        /// code after the 3-character tip ("T12" becomes "T12SR100"), while the printer reports
        /// the tip alone; both forms match the installed tip.
        /// </summary>
        public static bool MachineSupportTipMatchesJobSupportTip(this string machineTip, string jobTip)
        {
            string machine = Normalize(machineTip);
            string job = Normalize(jobTip);
            return machine == job || (machine.Length == 3 && job.StartsWith(machine + "sr", StringComparison.Ordinal));
        }

        private static string Normalize(string name)
        {
            return (name ?? "").Replace(" ", "").Replace("-", "").Replace("_", "").ToLowerInvariant();
        }
    }
}
