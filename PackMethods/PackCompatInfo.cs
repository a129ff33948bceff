namespace PackMethods
{
	/// <summary>
	/// The outcome of a pack check: the code, and what the printer or the pack required
	/// (Prereq) against what the job has (Actual), or the job's size, for the message.
	/// </summary>
	public class PackCompatInfo
	{
		public PackErrorCode PackStatus { get; set; }

		/// <summary>
		/// The printer does not match the job; ModelerPrereq holds what the printer has.
		/// </summary>
		public bool ModelerMismatch { get; set; }

		public string ModelerPrereq { get; set; } = "";

		/// <summary>
		/// The job does not match the pack or the envelope; CMBPrereq or the sizes tell how.
		/// </summary>
		public bool CMBMismatch { get; set; }

		public string CMBPrereq { get; set; } = "";

		public string CMBActual { get; set; } = "";

		public double CmbXSize { get; set; }

		public double CmbYSize { get; set; }

		/// <summary>
		/// The job is of another printer type that the options or the VT2 table let through.
		/// </summary>
		public bool TypeMismatchAllowed { get; set; }

		/// <summary>
		/// The job was made by an earlier software version and was accepted.
		/// </summary>
		public bool PriorVersionCMB { get; set; }
	}
}
