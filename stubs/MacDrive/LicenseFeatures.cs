// Stand-in for the maker's licence library: the features that a licence turns on.
using System;
using IxdefenLicense;

namespace MacDrive
{
    [Flags]
    public enum LicenseFeatures
    {
        None = 0,
        Pro = 1,
        ExpiringLicense = 2,
    }

    public static class LicenseFeaturesExtensions
    {
        public static bool AreProFeaturesEnabled(this ILicense license)
        {
            return license.IsActive && ((LicenseFeatures) license.ActiveFeatures).HasFlag(LicenseFeatures.Pro);
        }
    }
}
