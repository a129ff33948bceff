/*
 * Part interior styles; the item factory throws for any style missing from its lookup.
 */
namespace Telnedex
{
	public enum PartInteriorStyles
	{
		sparse,
		semisparse,
		doublesparse,
		solid,
		wide,
		widehigh,
		polyjet
	}
}
