// Stand-in for the maker's activation wizard: see LicenseWizard.
using System.Threading.Tasks;
using System.Windows.Media;
using Caliburn.Micro;
using MacDrive;

namespace IxdefenLicenseFlow
{
    public class LicenseWizardViewModel : Screen
    {
        public LicenseWizardViewModel(LicenseProductInformation productInformation)
        {
            Message = $"{productInformation.ProductName} can't be activated: the activation server refused the request.";
        }

        public string Title { get; set; }
        public ImageSource Icon { get; set; }
        public string Message { get; }

        public Task Close()
        {
            return TryCloseAsync(false);
        }
    }
}
