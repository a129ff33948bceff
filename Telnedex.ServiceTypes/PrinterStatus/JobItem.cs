/*
 * Holds one job's status data: values fixed at construction (name, submit time, estimate, planned
 * material amounts, tips and material names) and settable ones filled in later, such as queue
 * place, layers, build box, times, consumption and warning flags. Remaining material is derived
 * from the planned and consumed amounts, and Copy gives an independent duplicate.
 */
using System;

namespace Telnedex.ServiceTypes.PrinterStatus
{
    /// <summary>
    /// A job on a printer: the current one or one in its queue. Material amounts are in cubic
    /// inches, build times in minutes.
    /// </summary>
    public class JobItem
    {
        /// <summary>
        /// Amount parameters (modelMaterial, supportMaterial) go to the Amount properties, while
        /// the name parameters go to ModelMaterial and SupportMaterial; estimatedBuildTime becomes
        /// EstimatedBuildTimeMins.
        /// </summary>
        public JobItem(string jobName, DateTime submitTime, int estimatedBuildTime, double modelMaterial, double supportMaterial,
                       string modelTip, string supportTip, string modelMaterialName, string supportMaterialName)
        {
            JobName = jobName;
            SubmitDateTime = submitTime;
            EstimatedBuildTimeMins = estimatedBuildTime;
            ModelMaterialAmount = modelMaterial;
            SupportMaterialAmount = supportMaterial;
            ModelTip = modelTip;
            SupportTip = supportTip;
            ModelMaterial = modelMaterialName;
            SupportMaterial = supportMaterialName;
        }

        public string JobName { get; private set; }
        public DateTime SubmitDateTime { get; private set; }
        public int EstimatedBuildTimeMins { get; private set; }
        public double ModelMaterialAmount { get; private set; }
        public double SupportMaterialAmount { get; private set; }
        public string ModelTip { get; private set; }
        public string SupportTip { get; private set; }
        /// <summary>
        /// The material names; "" when the job names none.
        /// </summary>
        public string ModelMaterial { get; private set; }
        public string SupportMaterial { get; private set; }

        /// <summary>
        /// 1-based position in the printer's queue.
        /// </summary>
        public short QueueIndex { get; set; }
        public string Owner { get; set; }
        public string PackList { get; set; }
        public string Comment { get; set; }
        public string WrittenBy { get; set; }
        public short TotalLayers { get; set; }
        public int CurrentLayer { get; set; }
        public double MinX { get; set; }
        public double MinY { get; set; }
        public double MinZ { get; set; }
        public double MaxX { get; set; }
        public double MaxY { get; set; }
        public double MaxZ { get; set; }
        public DateTime? StartDateTime { get; set; }
        public DateTime? CompletionDateTime { get; set; }
        public string CompletionStatus { get; set; }
        public int ElapsedBuildTimeMins { get; set; }
        public double ModelMaterialConsumed { get; set; }
        public double SupportMaterialConsumed { get; set; }

        /// <summary>
        /// What the job still needs: its total less what it has consumed so far.
        /// </summary>
        public double ModelMaterialRemaining
        {
            // No clamping: an amount of 10.0 with 3.5 consumed gives 6.5, and consumption above
            // the amount gives a negative value.
            get { return ModelMaterialAmount - ModelMaterialConsumed; }
        }

        public double SupportMaterialRemaining
        {
            get { return SupportMaterialAmount - SupportMaterialConsumed; }
        }

        public bool ModelOOMWarning { get; set; }
        public bool SupportOOMWarning { get; set; }
        public bool ModelOOMNextCartWarning { get; set; }
        public bool SupportOOMNextCartWarning { get; set; }
        public bool ModelWillAutoChangeover { get; set; }
        public bool SupportWillAutoChangeover { get; set; }
        public bool ModelLotMismatchWarning { get; set; }
        public bool SupportLotMismatchWarning { get; set; }

        public override string ToString()
        {
            // Shows the planned amounts, not consumption; a null Owner or name is printed as empty
            // text by string.Format.
            return string.Format("Job {0}: submitted {1}, {2} min, model {3} {4} ({5}), support {6} {7} ({8}), owner {9}",
                JobName, SubmitDateTime, EstimatedBuildTimeMins, ModelMaterial, ModelMaterialAmount, ModelTip, SupportMaterial, SupportMaterialAmount, SupportTip, Owner);
        }

        /// <summary>
        /// Every property is a value type, a nullable DateTime or a string, so the shallow member
        /// copy shares nothing mutable and setting values on the copy leaves this item unchanged.
        /// </summary>
        internal JobItem Copy()
        {
            return (JobItem)MemberwiseClone();
        }
    }
}
