/*
 * Layouts of a printer's material bay; UNKNOWN is zero, the default.
 */
namespace Telnedex
{
	public enum MaterialBayConfiguration
	{
		UNKNOWN,
		VerticalFourCanister,
		VerticalTwoCanister,
		HorizontalTwoCanister,
		HorizontalTwoCanisterOverUnder,
		HorizontalFourCanister
	}
}
