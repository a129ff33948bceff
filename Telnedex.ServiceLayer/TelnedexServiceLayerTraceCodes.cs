namespace Telnedex.ServiceLayer
{
    /// <summary>
    /// Event ids of the service layer's trace output.
    /// </summary>
    public enum TelnedexServiceLayerTraceCodes
    {
        Main
    }
}
