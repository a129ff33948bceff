namespace commonnet
{
    public enum CmbFileNameValid
    {
        /// <summary>
        /// Values follow declaration order from 0; reordering changes their numbers.
        /// </summary>
        valid,
        makeValid
    }
}
