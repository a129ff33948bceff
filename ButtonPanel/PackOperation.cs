namespace ButtonPanel
{
    /// <summary>
    /// What the button panel asks the packing tab to do with the pack.
    /// </summary>
    public enum PackOperation
    {
        download,
        scheduleBuild,
        clear
    }
}
