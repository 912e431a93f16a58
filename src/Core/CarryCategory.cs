namespace CallaDex.Core
{
    /// <summary>
    /// How a carried holding (Holding.Category) is shown. The numbers are those of
    /// Items.ItemCategory: a resource, a road-tile stack, or a single item found by its catalog
    /// index.
    /// </summary>
    public enum CarryCategory
    {
        Resource = 0,
        RoadTile = 2,
        Item = 3,
    }
}
