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
		SendCMB,

		// The spellings the engine interop uses for the same operations.
		None = UNKNOWN,
		SliceModel = Slice,
		CreateBuildSupport = GenerateSupports,
		AutoDetectSupports = DetectSupportBottom,
		AutoFillShell = FindInteriorArea,
		CreateToolpath = GenerateToolpaths,
		SaveToolpath = SaveCMBFile,
		ToolpathOptimization = SendCMB
	}
}
