// Stand-in for the maker's IXDEFEN native library: the storage control codes (winioctl.h).
namespace IXDEFEN
{
    public static class FSCTL
    {
        public const int STORAGE_QUERY_PROPERTY = 0x002D1400;
        public const int STORAGE_GET_DEVICE_NUMBER = 0x002D1080;
    }
}
