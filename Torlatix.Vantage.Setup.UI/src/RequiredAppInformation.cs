/*
 * Holds two IRequiredAppInfo implementations: a placeholder that reports nothing required, nothing
 * installed and empty values, and one that takes the proceed flag and file list from its caller
 * and works out the installed state itself from the registry at construction.
 */
using System.Collections.Generic;
using Torlatix.Vantage.Setup.UI.Utility;

namespace Torlatix.Vantage.Setup.UI
{
    public class NoRequiredApp : IRequiredAppInfo
    {
        public bool IsRequired => false;
        public bool IsInstalled => false;
        public string AppName => "";
        public string InstallationPath => "";
        public string DefaultInstallationPath => "";
        public bool ProceedAnyway => false;
        /// <summary>
        /// Returns a new empty list on every read.
        /// </summary>
        public IEnumerable<string> CopiedFiles => new List<string>();
    }

    public class BluePrismApp : IRequiredAppInfo
    {
        public static string APP_NAME = "Blue Prism";

        public bool IsRequired => true;
        public bool IsInstalled { get; private set; }
        public string AppName => APP_NAME;
        public string InstallationPath { get; private set; }
        public string DefaultInstallationPath => "C:\\Program Files\\Blue Prism Limited\\Blue Prism Automate";
        public bool ProceedAnyway { get; private set; }
        public IEnumerable<string> CopiedFiles => _copiedFiles;
        private List<string> _copiedFiles = new List<string>();
        public BluePrismApp(bool proceedAnyway, IEnumerable<string> filesToCopy)
        {
            this.IsInstalled = false;
            this.InstallationPath = "";
            this.ProceedAnyway = proceedAnyway;
            // AddRange copies the items at construction, so later changes to the caller's list
            // don't reach CopiedFiles; a null list throws ArgumentNullException.
            _copiedFiles.AddRange(filesToCopy);

            var filePath = RegestryHelper.GetRegistryValue(@"HKLM\SOFTWARE\Blue Prism Limited\Automate", "InstallDir", RegistrySearchPolicy.FirstX64);
            // Counts as installed only when the registry value is non-empty and names an existing
            // directory; otherwise the object stays not installed with an empty InstallationPath.
            if (string.IsNullOrEmpty(filePath) ||
                !System.IO.Directory.Exists(filePath))
                return;
            this.IsInstalled = true;
            this.InstallationPath = filePath;
        }
    }
}
