namespace Telnedex
{
	public enum JobOperations
	{
		/// <summary>
		/// UNKNOWN is the default value, 0.
		/// </summary>
		UNKNOWN,
		MergeSTLs,
		Slice,
		GenerateSupports,
		DetectSupportBottom,
		FindInteriorArea,
		GenerateToolpaths,
		SaveCMBFile,
		SendCMB
	}
}
