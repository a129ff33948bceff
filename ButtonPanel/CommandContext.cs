namespace ButtonPanel
{
    /// <summary>
    /// The tab the program's command buttons act for: the packing tab, or the tab where a single
    /// job is prepared and can be added to the pack.
    /// </summary>
    public enum CommandContext
    {
        PackingTab,
        JobTab
    }
}
