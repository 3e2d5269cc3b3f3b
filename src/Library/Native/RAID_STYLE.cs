/*
 * Which RAID scheme a volume uses; RAID_VOLUME pairs it with a level.
 */
namespace MainApp.Library.Native
{
    enum RAID_STYLE
    {
        SoftRAID,
        AppleRAID,
    }
}
