namespace GK_Lib.Workspace
{
    /// <summary>
    /// Indexes of the explorer tree's images, in the order they are added to its image list.
    /// </summary>
    public enum ExplorerImageList
    {
        WRKSPC_CLOSED = 0,
        PROJECT = 1,
        HOLE = 2,
        PROBE = 3,
        WRKSPC_OPEN = 4
    }
}
