namespace Telnedex
{
	/// <summary>
	/// This is only a data holder. Nothing here checks the ranges stated on the percentage
	/// properties.
	/// </summary>
	public class OperationProgressInfo
	{
		public JobOperations Operation { get; set; }
		public string OperationLabel { get; set; }

		/// <summary>
		/// progress of the current operation only, 0.0 or more
		/// </summary>
		public double OperationPctCompl { get; set; }

		/// <summary>
		/// progress of the job as a whole only; 0.0 to 1.0
		/// </summary>
		public double JobPctCompl { get; set; }

		/// <summary>
		/// total progress in the job and all its operations; 0.0 to 1.0
		/// </summary>
		public double TotalPctCompl { get; set; }

		/// <summary>
		/// Message (if any) supplied by caller during progress...
		/// </summary>
		public string Message { get; set; }

		public OperationProgressInfo()
		{
		}
	}
}
