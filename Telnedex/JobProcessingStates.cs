/*
 * States of job processing, from not started to error, completed or aborted.
 */
namespace Telnedex
{
	public enum JobProcessingStates
	{
		NotStarted,
		Started,
		Error,
		Completed,
		Aborted
	}
}
