/*
 * Holds an install location and a table of packages keyed by id. Each package is added with state
 * Unknown and later given a state or a local flag.
 */
using System;
using System.Collections.Generic;
using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;

namespace Torlatix.Vantage.Setup.UI
{
    internal class InstallModel
    {
        public string Location = String.Empty;

        public InstallModel()
        {
        }

        readonly Dictionary<String, Package> Packages = new Dictionary<string, Package>(); 

        public void AddPackage(string package)
        {
            // Dictionary.Add throws ArgumentException if the same id is added twice.
            Packages.Add(package, new Package { PackageState = PackageState.Unknown });
        }

        public void AddPackageState(string package, PackageState state)
        {
            Packages[package].PackageState = state;
        }

        public void SetPackageLocal(string packageId, bool value)
        {
            try
            {
                Packages[packageId].SetLocal(value);
            }
            catch (Exception)
            {
                // Any exception, whether from an unknown id or one raised by SetLocal, is turned
                // into a user-facing message.
                throw new UserMessageException("Package not found: "+packageId, null);
            }
        }
    }
}
