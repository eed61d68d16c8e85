/*
 * Estimates the disk space the setup needs by summing package sizes per drive and comparing each
 * sum with that drive's free space. The constructor finds the drives holding the system folder and
 * the install folder and keeps a byte total for each. PlanDiskSpaceForPackage is called once per
 * package to add its installed size, and IsOutOfDiskSpace and GetOutOfDiskSpaceInfo then read
 * those totals. A check counts only the packages planned before it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Torlatix.Vantage.Setup.UI.Utility;
using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;

namespace Torlatix.Vantage.Setup.UI {
    public class InstallCost {
        /// <summary>
        /// Bytes required per drive: one entry when the system and install folders share a root,
        /// two otherwise.
        /// </summary>
        private Dictionary<DriveInfo, long> drives;
        private DriveInfo installDrive;
        private DriveInfo windowsDrive;

        public InstallCost(string installFolder) {
            if (string.IsNullOrEmpty(installFolder)) {
                throw new ArgumentNullException("Destination folder");
            }

            drives = new Dictionary<DriveInfo, long>();

            string windowsDriveName =
                Path.GetPathRoot(new FileInfo(Environment.SystemDirectory).FullName);
            // For example, "D:\Apps\Tool" gives "D:\", while a system folder on C gives "C:\", so
            // both drives are tracked.
            string installDriveName = Path.GetPathRoot(new FileInfo(installFolder).FullName);

            foreach (DriveInfo d in DriveInfo.GetDrives()) {
                // Drive names are matched against the path roots, ignoring case, for example
                // "C:\". If no drive matches, the field stays null and planning for it throws.
                if (d.Name.Equals(windowsDriveName, StringComparison.OrdinalIgnoreCase)) {
                    windowsDrive = d;
                    drives.Add(windowsDrive, 0);
                }
                if (d.Name.Equals(installDriveName, StringComparison.OrdinalIgnoreCase)) {
                    installDrive = d;
                    // Keeps the same drive from being added twice when both roots match, which
                    // would make Add throw.
                    if (!installDriveName.Equals(windowsDriveName, StringComparison.OrdinalIgnoreCase)) {
                        drives.Add(installDrive, 0);
                    }
                }
            }
        }

        public void PlanDiskSpaceForPackage(string package) {
            long pkgSize = App.Current.BootstrapperApplicationData.GetPackageInstalledSize(package);
            // Only the package named exactly "Connector" (case-sensitive) is charged to the
            // install drive, and every other package goes to the system drive. For example, a 300
            // MB Connector with the install on D: plus a 50 MB package puts 300 MB on D: and 50 MB
            // on C:.
            if (package.Equals("Connector")) {
                drives[installDrive] += pkgSize;
            }
            else {
                drives[windowsDrive] += pkgSize;
            }

            this.Log(LogLevel.Standard, string.Format("Maximum space required to install package '{0}' : {1}.", package,
                pkgSize));
        }

        private bool isOutOfDiskSpace(DriveInfo d, long requiredSize) {
            // Free space equal to the requirement counts as out of space, so a drive with 0 bytes
            // free fails even when nothing was planned for it.
            return d.AvailableFreeSpace <= requiredSize;
        }

        /// <summary>
        /// True as soon as any tracked drive fails the check.
        /// </summary>
        public bool IsOutOfDiskSpace {
            get {
                foreach (var driveEntry in drives) {
                    if (isOutOfDiskSpace(driveEntry.Key, driveEntry.Value)) {
                        return true;
                    }
                }
                return false;
            }
        }

        public string GetOutOfDiskSpaceInfo() {
            StringBuilder message = new StringBuilder("");
            foreach (var driveEntry in drives) {
                if (isOutOfDiskSpace(driveEntry.Key, driveEntry.Value)) {
                    // Sizes are bytes divided by 1024, that is kilobytes. Each failing drive gets
                    // its own newline-ended line, and the result is empty when no drive fails.
                    message.Append(string.Format(
                                       Resource.OutOfSpace_Page_Info,
                                       driveEntry.Key.Name,
                                       driveEntry.Value/1024,
                                       driveEntry.Key.AvailableFreeSpace/1024) + "\n");
                }
            }

            return message.ToString();
        }
    }
}
