// Stand-in for the maker's licence library SafirLicenseCore, which cannot be had: it always refuses.
using System;
using System.Windows;

namespace SafirLicenseCore
{
    public static class SafirLicense
    {
        public static void ValidateLicenseAtStartup(string appName, string version)
        {
            MessageBox.Show($"{appName} {version} için geçerli bir lisans bulunamadı.\n\nUygulama kapatılacak.",
                            "Safir – Lisans", MessageBoxButton.OK, MessageBoxImage.Error);
            Environment.Exit(1);
        }
    }
}
