/*
 * Reads storage device information through DeviceIoControl. The query first learns the
 * descriptor's full size from its header, then fetches the whole descriptor into a buffer of that
 * size. Also reads a device's number through a separate control code.
 */
using IXDEFEN;
using IXDEFEN.NativeIO;
using System.Runtime.InteropServices;

namespace MainApp.Library.Native
{
    internal static class StorageDevice
    {
        public static STORAGE_DEVICE_DESCRIPTOR GetDeviceDescriptor(string FilePath)
        {
            // The struct's fields are copied out before the buffer is freed, so any offsets in the
            // returned descriptor point into freed memory and cannot be followed.
            using ( var resultsBuffer = QueryProperty(FilePath, STORAGE_PROPERTY_ID.StorageDeviceProperty) ) {
                return resultsBuffer.PtrToStructure<STORAGE_DEVICE_DESCRIPTOR>();
            }
        }

        /// <summary>
        /// The caller owns the returned HGlobal and must dispose it. If the second query fails, it
        /// is freed here instead.
        /// </summary>
        private static HGlobal QueryProperty(string FilePath, STORAGE_PROPERTY_ID storagePropertyID)
        {
            using ( var volumeFile = NativeFile.OpenDevice(FilePath, NativeFile.DeviceAccessFlags.None) ) {
                var query = new STORAGE_PROPERTY_QUERY() {
                    PropertyId = storagePropertyID,
                    QueryType = STORAGE_QUERY_TYPE.PropertyStandardQuery
                };

                using ( var queryBuffer = HGlobal.Alloc(Marshal.SizeOf(typeof(STORAGE_PROPERTY_QUERY))) ) {
                    queryBuffer.StructureToPtr(query);

                    int resultsSize;

                    using ( var headerBuffer = HGlobal.Alloc(Marshal.SizeOf(typeof(STORAGE_DESCRIPTOR_HEADER))) ) {
                        // A header-sized buffer is enough for the device to report the
                        // descriptor's full length in Size.
                        volumeFile.DeviceIoControl(IXDEFEN.FSCTL.STORAGE_QUERY_PROPERTY, queryBuffer, headerBuffer);
                        resultsSize = (int) headerBuffer.PtrToStructure<STORAGE_DESCRIPTOR_HEADER>().Size;
                    }

                    var resultsBuffer = HGlobal.Alloc(resultsSize);
                    try {
                        // The same query runs again with a buffer of the reported size, so the
                        // variable-length data fits.
                        volumeFile.DeviceIoControl(IXDEFEN.FSCTL.STORAGE_QUERY_PROPERTY, queryBuffer, resultsBuffer);

                        return resultsBuffer;

                    } catch {
                        resultsBuffer.Dispose();
                        throw;
                    }
                }
            }
        }
    }

#pragma warning disable CS0649
    /// <summary>
    /// Field order follows the native STORAGE_DEVICE_NUMBER layout that the control code fills in,
    /// so changing it breaks marshaling.
    /// </summary>
    internal struct STORAGE_DEVICE_NUMBER
    {
        internal FILE_DEVICE DeviceType;
        internal int DeviceNumber;
        internal int PartitionNumber;

        internal static STORAGE_DEVICE_NUMBER FromDeviceFile(NativeFile deviceFile)
        {
            return deviceFile.DeviceIoControl<STORAGE_DEVICE_NUMBER>(IXDEFEN.FSCTL.STORAGE_GET_DEVICE_NUMBER);
        }
    }
#pragma warning restore CS0649
}
