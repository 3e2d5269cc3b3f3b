// Stand-in for the maker's IXDEFEN helpers: a byte count as people read it ("1.5 GB"), in units of
// 1000 bytes.
namespace IXDEFEN.Helpers
{
    public static class ByteSize
    {
        static readonly string[] _units = { "bytes", "KB", "MB", "GB", "TB", "PB", "EB" };

        public static string ToString(long bytes)
        {
            double size = bytes;
            var unit = 0;
            while ( size >= 1000 && unit < _units.Length - 1 ) {
                size /= 1000;
                unit++;
            }
            return unit == 0 ? $"{bytes:N0} bytes" : $"{size:0.#} {_units[unit]}";
        }
    }
}
