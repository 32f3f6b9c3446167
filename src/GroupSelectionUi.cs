public static class GroupSelectionUi
{
    /// <summary>
    /// Stars from group 0 that open group 1.
    /// </summary>
    public static int Group2LockStarCount = 6;
}
