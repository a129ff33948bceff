using System;

namespace Telnedex
{
	/// <summary>
	/// A settable bag for one job's results and state. It has no logic, and the public
	/// parameterless constructor lets serializers create it.
	/// </summary>
	public class JobProgressInfo
	{
		public Exception Error { get; set; }
		public JobOperations ErrorDuringOperation { get; set; }
		public string JobName { get; set; }
		public string JobNameBase { get; set; }
		public int JobNumber { get; set; }
		public int NumJobs { get; set; }
		public JobProcessingStates ProcessingState { get; set; }
		public string STLFilename { get; set; }
		public string CMBFilename { get; set; }
		public TimeSpan EstimatedBuildTime { get; set; }
		public double EstimatedModelMaterialVolume { get; set; }
		public double EstimatedSupportMaterialVolume { get; set; }
		/// <summary>
		/// Has the job been processed?  That is surfaced to the UI in a prominent way
		/// </summary>
		public bool Processed { get; set; }

		/// <summary>
		/// Has the job been sent?  That is surfaced to the UI in a prominent way
		/// </summary>
		public bool Sent { get; set; }

		/// <summary>
		/// Default constructor for serialization
		/// </summary>
		public JobProgressInfo()
		{

		}
	}
}
