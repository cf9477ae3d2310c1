/*
 * Shows the product name, version and company name in one message box, with the version read from
 * a text file in StreamingAssets.
 */
using System;
using System.IO;
using CYTATOR.Syverio.UI.Popups;
using UnityEngine;

namespace CYTATOR.Syverio.Infra
{
    /// <summary>
    /// Shows the licence information.
    /// </summary>
    public static class LicenseManager
    {
        public static void OpenLicenseInformation()
        {
            string versionFile = Path.Combine(Application.streamingAssetsPath, "AppVersion.txt");
            // A missing file gives a translated placeholder, and Trim drops surrounding whitespace
            // such as a trailing newline.
            string version = File.Exists(versionFile) ? File.ReadAllText(versionFile).Trim() : I18n.Tr("unknown version");
            PopupManager.OpenMessageBox(I18n.Tr("{0} {1}{2}(c) {3}",
                Application.productName, version, Environment.NewLine, Application.companyName));
        }
    }
}
