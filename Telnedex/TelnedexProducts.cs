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
		TelnedexUpdater,

		// The spellings the service layer uses: the updater, and the print wizard whose updater
		// (PWupdater.exe) the general service starts.
		Updater = TelnedexUpdater,
		ModelWorks = PrintWizard
	}
}
