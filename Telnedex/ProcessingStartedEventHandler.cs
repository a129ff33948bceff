/*
 * Delegate for handlers notified when processing starts, with arguments.
 */
namespace Telnedex
{
	public delegate void ProcessingStartedEventHandler(object sender, ProcessingStartedEventArgs e);
}
