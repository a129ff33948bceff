/*
 * Overall processing states: not started, in progress, completed or aborted.
 */
namespace Telnedex
{
	public enum ProcessingStates
	{
		NotStarted,
		InProgress,
		Completed,
		Aborted
	}
}
