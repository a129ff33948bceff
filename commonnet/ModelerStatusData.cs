namespace commonnet
{
    /// <summary>
    /// The printer's lock state and its controller's running state, as a subject the tabs import.
    /// </summary>
    public class ModelerStatusData
    {
    }
}
