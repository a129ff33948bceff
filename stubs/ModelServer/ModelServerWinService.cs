// Part of the status server stand-in (see Status.cs): the server's service, which the client
// starts and stops under its own name. Here there is nothing to start or stop.
namespace ModelServer
{
    public class ModelServerWinService
    {
        public void StartStatusDLL(string client)
        {
        }

        public void StopStatusDLL()
        {
        }
    }
}
