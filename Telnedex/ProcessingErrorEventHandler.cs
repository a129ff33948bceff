/*
 * Delegate for handlers notified of a processing error, with arguments.
 */
namespace Telnedex
{
	public delegate void ProcessingErrorEventHandler(object sender, ProcessingErrorEventArgs e);
}
