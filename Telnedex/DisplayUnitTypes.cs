namespace Telnedex
{
	public enum DisplayUnitTypes
	{
		/// <summary>
		/// Units in which STL eigenvalues are determined. If
		/// they aren't linear units then inches are assumed.
		/// </summary>
		STLUnits,
		/// <summary>
		/// Volume Units for material volumes
		/// </summary>
		MaterialVolumeUnits,
		/// <summary>
		/// Distance units in which slice heights are displayed.
		/// </summary>
		SliceHeightUnits,

		// The spelling the service layer uses for STL lengths.
		Length = STLUnits
	}
}
