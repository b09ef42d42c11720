/*
 * Enumerations for the sortable pano list columns and the sort direction.
 */
namespace ScrollOffsetBinding
{
    public enum PanoSelColumn
    {
        None,
        Name,
        Height,
        Date
    }

    public enum SortOrder
    {
        Asc,
        Desc
    }
}
