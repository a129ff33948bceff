namespace commonnet
{
    /// <summary>
    /// The layer height the printer is set to, as text in the display units.
    /// </summary>
    public class LayerResolution
    {
        public string layerResolution { get; set; } = "";
    }
}
