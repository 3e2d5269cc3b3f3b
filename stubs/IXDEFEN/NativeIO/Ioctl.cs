// Stand-in for the maker's IXDEFEN native library: the CTL_CODE macro of winioctl.h and its parts.
namespace IXDEFEN.NativeIO
{
    public static class Ioctl
    {
        public static int CTL_CODE(FILE_DEVICE deviceType, int function, METHOD method, FILE access)
        {
            return ((int) deviceType << 16) | ((int) access << 14) | (function << 2) | (int) method;
        }
    }

    public enum FILE_DEVICE
    {
        MASS_STORAGE = 0x2D,
    }

    public enum METHOD
    {
        BUFFERED = 0,
    }

    public enum FILE
    {
        ANY_ACCESS = 0,
    }
}
