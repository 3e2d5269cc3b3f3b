/*
 * A default value reads as SoftRAID at level RAID0, since both are zero.
 */
namespace MainApp.Library.Native
{
    struct RAID_VOLUME
    {
        public RAID_STYLE Style;
        public RAID_LEVEL Level;
    }
}
