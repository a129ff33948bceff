/*
 * Cassette load states; NONE sits at -1, below the zero-based Empty.
 */
namespace Telnedex
{
	public enum CassetteStatus
	{
		NONE = -1,
		Empty = 0,
		NotLoaded = 1,
		Idle = 2,
		Loading = 3,
		LoadWarming = 4,
		Loaded = 5,
		Active = 6,
		UnloadWarming = 7,
		Unloading = 8
	}
}
