using Microsoft.Win32;

namespace Telnedex
{
	public enum TelnedexProducts
	{
		/// <summary>
		/// Each member must have exactly one entry in the TelnedexApplication table, or FromProduct
		/// throws.
		/// </summary>
		CatEX,
		DJ3D,
		FDMCC,
		PrintWizard,
		FDMTeam,
		TelnedexUpdater
	}
}
