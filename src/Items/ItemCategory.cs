namespace CallaDex.Items
{
    /// <summary>
    /// Top-level category of a collectible item.
    /// </summary>
    public enum ItemCategory
    {
        /// <summary>
        /// Values are implicit, so appending keeps existing numbers while reordering changes them.
        /// </summary>
        Resource,
        Tool,
        RoadTile,
        Loot,
        Acorn,
        MammothMark
    }
}
