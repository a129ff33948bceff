/*
 * Delegate for handlers of operation progress events, given sender and arguments.
 */
namespace Telnedex
{
	public delegate void OperationProgressEventHandler(object sender, OperationProgressEventArgs e);
}
