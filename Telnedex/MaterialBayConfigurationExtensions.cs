/*
 * Maps a printer type and cassette count to a material bay layout, and turns a member name back
 * into a layout. Parse checks the count first and the printer type second. The string conversion
 * returns UNKNOWN for any text that is not a defined name.
 */
using System;
using System.Linq;

namespace Telnedex
{
	public static class MaterialBayConfigurationExtensions
	{
		/// <summary>
		/// This method attempts to determine the MaterialBayConfiguration based on the gender and number of cassettes
		/// on an Telnedex 3D printer.
		/// </summary>
		/// <param name="gender"></param>
		/// <param name="numCassettes"></param>
		/// <returns></returns>
		public static MaterialBayConfiguration Parse(PrinterTypes gender, int numCassettes)
		{
			MaterialBayConfiguration config = MaterialBayConfiguration.UNKNOWN;
			try
			{
				// Only exactly four counts here; 0, 2, 3 or 5 all fall to the two-canister
				// branches below.
				if (numCassettes == 4)
				{
					if (new PrinterTypes[] { PrinterTypes.hana, PrinterTypes.kaila, PrinterTypes.paia, PrinterTypes.molokai, PrinterTypes.kapalua, PrinterTypes.lahaina }.Contains(gender))
					{
						config = MaterialBayConfiguration.HorizontalFourCanister;
					}
					else
					{
						config = MaterialBayConfiguration.VerticalFourCanister;
					}
				}
				else if (new PrinterTypes[] { PrinterTypes.hana, PrinterTypes.kaila, PrinterTypes.paia, PrinterTypes.molokai, PrinterTypes.kapalua, PrinterTypes.lahaina }.Contains(gender))
				{
					config = MaterialBayConfiguration.HorizontalTwoCanister;
				}
				else if (new PrinterTypes[] { PrinterTypes.quantum, PrinterTypes.caesara, PrinterTypes.caesarb, PrinterTypes.caesarc, PrinterTypes.caesarx }.Contains(gender))
				{
					config = MaterialBayConfiguration.VerticalTwoCanister;
				}
				else
				{
					config = MaterialBayConfiguration.HorizontalTwoCanisterOverUnder;
				}
			}
			catch
			{
				System.Diagnostics.Trace.WriteLine(string.Format("*** Exception in Telnedex.MaterialBayConfigurationExtensions.Parse for gender {0}, numCassettes={1}", gender, numCassettes));
			}
			return config;
		}

		public static MaterialBayConfiguration EnumStringToMaterialBayConfiguration(this String matbayString)
		{
			MaterialBayConfiguration matConfig = MaterialBayConfiguration.UNKNOWN;
			// IsDefined matches names case-sensitively, so "verticaltwocanister" or "1" yields
			// UNKNOWN; a null string makes IsDefined throw.
			if (Enum.IsDefined(typeof(MaterialBayConfiguration), matbayString))
			{
				matConfig = (MaterialBayConfiguration)Enum.Parse(typeof(MaterialBayConfiguration), matbayString, false);
			}
			return matConfig;
		}
	}
}
