// Stand-in for the maker's activation wizard. There is no activation server here: the wizard says
// that activation was refused, and closes with false.
using IxdefenLicense;
using MacDrive;

namespace IxdefenLicenseFlow
{
    public static class LicenseWizard
    {
        public static LicenseWizardViewModel CreateWizardViewModel(ILicense license, LicenseProductInformation productInformation)
        {
            return new LicenseWizardViewModel(productInformation);
        }
    }
}
