namespace Telnedex
{
	public enum SupportTypes
	{
		/// <summary>
		/// The basic support style.
		/// </summary>
		basic,
		/// <summary>
		/// The breakaway (Maximal) support style surrounds part top-bottom and is easy to break away.
		/// </summary>
		breakaway,
		/// <summary>
		/// The convex hull (Brick Wall) surrounds part top-bottom with thick supports, but leave gaps in part and times are longer.
		/// </summary>
		convex,
		/// <summary>
		/// The minimal support style.
		/// </summary>
		minimal,
		/// <summary>
		/// The sparse support style.
		/// </summary>
		sparse,
		/// <summary>
		/// For FDM 2000 and FDM 3000 - surround support style.
		/// </summary>
		surround,
		/// <summary>
		/// For ToCU - fullcure support
		/// </summary>
		fullcure
	}
}
