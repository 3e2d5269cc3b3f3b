namespace MainApp.Library.Native
{
    /// <summary>
    /// Each level has its text under RAIDLevel_&lt;name&gt; in Properties/Resources.resx.
    /// </summary>
    enum RAID_LEVEL
    {
        RAID0 = 0,
        RAID1 = 1,
        RAID4 = 4,
        RAID5 = 5,
        RAID10 = 10,
    }
}
