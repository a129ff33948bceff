/*
 * Delegate for handlers notified when processing completes, with arguments.
 */
namespace Telnedex
{
	public delegate void ProcessingCompletedEventHandler(object sender, ProcessingCompletedEventArgs e);
}
