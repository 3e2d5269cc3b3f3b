/*
 * Looks up an installed product by its upgrade code through Windows Installer COM automation,
 * reading its code, name, version and install location. It can also start a repair of that
 * product.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using WindowsInstaller;

namespace MainApp.Library
{
    class ProductInfo
    {
        public ProductInfo(string upgradeCode)
        {
            UpgradeCode = upgradeCode;

            try {
                // Any failure here is swallowed, whether the COM object cannot be created or a
                // property cannot be read, and the affected properties stay null.
                var installer = (Installer) Activator.CreateInstance(Type.GetTypeFromProgID("WindowsInstaller.Installer"));
                var relatedProducts = installer.RelatedProducts[UpgradeCode];
                if ( relatedProducts.Count > 0 ) {
                    // When several products share the upgrade code, only the first one is used.
                    ProductCode = relatedProducts[0];
                    ProductName = installer.ProductInfo[ProductCode, "ProductName"];
                    ProductVersion = installer.ProductInfo[ProductCode, "VersionString"];
                    InstallLocation = installer.ProductInfo[ProductCode, "InstallLocation"];
                }
            } catch { }

            // Falls back to a fixed name when the lookup failed or found nothing.
            ProductName = ProductName ?? "MacDrive 11";
        }

        public string ProductName { get; private set; }
        public string ProductVersion { get; private set; }
        public string InstallLocation { get; private set; }
        public string ProductCode { get; private set; }
        public string UpgradeCode { get; private set; }

        public void InitiateProductRepair()
        {
            try {
                // Starts msiexec with the repair options for ProductCode and returns at once
                // without waiting for it to finish.
                System.Diagnostics.Process.Start(
                    "msiexec.exe",
                    $"/famus {ProductCode} /qb+ /norestart");
            } catch ( Win32Exception ) {
                // (hide) User said "No" to elevation
            }
        }
    }
}
