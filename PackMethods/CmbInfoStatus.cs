namespace PackMethods
{
	/// <summary>
	/// How reading a CMB's information went.
	/// </summary>
	public enum CmbInfoStatus
	{
		OK,
		FutureCMBVersion,
		ExceptionFileError,
		ExceptionError
	}
}
