/*
 * Delegate for handlers of job processing events, given sender and arguments.
 */
namespace Telnedex
{
	public delegate void JobProcessingEventHandler(object sender, JobProcessingEventArgs e);
}
