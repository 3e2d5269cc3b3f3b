using IXDEFEN.NativeIO;
using System;
using System.Runtime.InteropServices;

using MainApp.Library.Native;

namespace MainApp.Library
{
    internal static class RAIDVolume
    {
        /// <summary>
        /// Combines device type, function number, transfer method and access in the same way as the
        /// Windows CTL_CODE macro.
        /// </summary>
        static readonly int IOCTL_STORAGE_QUERY_PROPERTY = Ioctl.CTL_CODE(
            FILE_DEVICE.MASS_STORAGE,
            0x500,
            METHOD.BUFFERED,
            FILE.ANY_ACCESS);

        /// <summary>
        /// Finds which disk holds a volume, reads that disk's device descriptor, and decides from
        /// its vendor and product ids whether it is one of two RAID styles. When it is, the RAID
        /// level comes from the extended descriptor; otherwise it returns null.
        /// </summary>
        internal static RAID_VOLUME? TryGetRaidVolume(string mountPoint)
        {
            // The mount point is turned into a device path. For example, "E:\" loses its trailing
            // backslash to give "E:", which opens \\.\E:.
            using ( var volumeFile = NativeFile.OpenDevice($@"\\.\{mountPoint.TrimEnd('\\')}", NativeFile.DeviceAccessFlags.None) ) {
                // Only DeviceNumber is used below; the partition number is ignored.
                var deviceNumber = STORAGE_DEVICE_NUMBER.FromDeviceFile(volumeFile);

                // For example, device number 2 opens \\.\PhysicalDrive2.
                using ( var physicalDrive = NativeFile.OpenDevice($@"\\.\PhysicalDrive{deviceNumber.DeviceNumber}", NativeFile.DeviceAccessFlags.None) ) {
                    var query = new STORAGE_PROPERTY_QUERY() {
                        PropertyId = STORAGE_PROPERTY_ID.StorageDeviceProperty,
                        QueryType = STORAGE_QUERY_TYPE.PropertyStandardQuery
                    };

                    // We have to use low level these API calls because there's no
                    // high-level APIs to determine RAID that I can find.

                    using ( var input = HGlobal.Alloc(Marshal.SizeOf(typeof(STORAGE_PROPERTY_QUERY))) ) {
                        // fDeleteOld is false because the fresh buffer holds no earlier structure
                        // whose memory would need freeing.
                        Marshal.StructureToPtr(query, input.Handle, fDeleteOld: false);

                        // No size query is made here, so the descriptor, its strings and the
                        // extended fields must all fit in 1024 bytes.
                        using ( var output = HGlobal.Alloc(1024) ) {
                            physicalDrive.DeviceIoControl(IOCTL_STORAGE_QUERY_PROPERTY, input, output);

                            var descriptor = Marshal.PtrToStructure<STORAGE_DEVICE_DESCRIPTOR>(output.Handle);

                            string vendorId = null, productId = null;

                            // These strings are null terminated, so we have to be careful when interpreting them
                            if ( descriptor.VendorIdOffset != 0 ) {
                                // Trim removes the space padding that often surrounds these ids.
                                vendorId = Marshal.PtrToStringAnsi(output.Handle + descriptor.VendorIdOffset).Trim();
                            }

                            if ( descriptor.ProductIdOffset != 0 ) {
                                productId = Marshal.PtrToStringAnsi(output.Handle + descriptor.ProductIdOffset).Trim();
                            }

                            // Both styles need the same fixed vendor id; the product id prefix
                            // chooses between them.
                            bool is_soft_raid = vendorId != null && vendorId == "IXDEFEN" &&
                                productId != null && productId.StartsWith("SoftRAID");

                            bool is_apple_raid = vendorId != null && vendorId == "IXDEFEN" &&
                                productId != null && productId.StartsWith("ApplRAID");

                            if ( is_soft_raid ) {
                                // Both branches read the same extended layout from the start of
                                // the buffer and differ only in Style.
                                var raidDescriptor = Marshal.PtrToStructure<SOFTRAID_DEVICE_DESCRIPTOR>(output.Handle);

                                return new RAID_VOLUME {
                                    Style = RAID_STYLE.SoftRAID,
                                    Level = raidDescriptor.Properties.RaidLevel,
                                };
                            } else if ( is_apple_raid ) {
                                var raidDescriptor = Marshal.PtrToStructure<SOFTRAID_DEVICE_DESCRIPTOR>(output.Handle);

                                return new RAID_VOLUME {
                                    Style = RAID_STYLE.AppleRAID,
                                    Level = raidDescriptor.Properties.RaidLevel,
                                };
                            }

                            // Returned for any device whose ids match neither style.
                            return null;
                        }
                    }
                }
            }
        }
    }
}
