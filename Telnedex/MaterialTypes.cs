namespace Telnedex
{
	public enum MaterialTypes
	{
		/// <summary>
		/// Model is 0 and is the default.
		/// </summary>
		Model, 
		Support,

		// The spelling the service layer uses.
		SUPPORT = Support
	}
}
