// Stand-in for the maker's licence library: names the product to the activation wizard.
namespace MacDrive
{
    public class LicenseProductInformation
    {
        public string ProductName => "MacDrive 11";
    }
}
