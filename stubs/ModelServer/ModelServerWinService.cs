// Part of the status server stand-in (see Status.cs): the server's service, which the client
// starts and stops under its own name. Here there is nothing to start; it keeps the name.
namespace ModelServer
{
    public class ModelServerWinService
    {
        public string Client { get; private set; }

        public void StartStatusDLL(string client)
        {
            Client = client;
        }

        public void StopStatusDLL()
        {
            Client = null;
        }
    }
}
