/*
 * Delegate for handlers notified when processing is aborted, with arguments.
 */
namespace Telnedex
{
	public delegate void ProcessingAbortedEventHandler(object sender, ProcessingAbortedEventArgs e);
}
