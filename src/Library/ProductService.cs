/*
 * On Start, checks through Windows Installer whether a product with the fixed upgrade code is
 * installed. Only then does it build a ProductInfo for it; otherwise the property stays null.
 */
using MacDrive;
using RocketApp;
using RocketApp.Attributes;
using System;
using System.ServiceProcess;
using System.Windows.Controls;
using WindowsInstaller;

namespace MainApp.Library
{
    [Singleton]
    class ProductService : IBackgroundService
    {
        const string MacDriveUpgradeCode = "{B6916668-60EA-4EE6-AC3E-DA8989868EC0}";

        private bool ProductExists(string upgradeCode)
        {
            // Unlike the ProductInfo constructor, nothing here catches COM failures, so they
            // propagate out of Start.
            var installer = (Installer) Activator.CreateInstance(Type.GetTypeFromProgID("WindowsInstaller.Installer"));
            var relatedProducts = installer.RelatedProducts[upgradeCode];
            return (relatedProducts.Count > 0);
        }

        public void Start()
        {

            if ( ProductExists(MacDriveUpgradeCode) ) {
                MacDrive = new ProductInfo(MacDriveUpgradeCode);
            }
        }

        public ProductInfo MacDrive { get; private set; }

    }
}
