/*
 * Holds string names shared by the setup UI: a command-line parameter, bootstrapper engine
 * variable names and the main package identifier, plus a check against that identifier.
 */
using System;

namespace Torlatix.Vantage.Setup.UI.Utility
{
    static class Constants
    {
        /// <summary>
        /// Case-sensitive ordinal match against Connector; a null packageId throws
        /// NullReferenceException rather than returning false.
        /// </summary>
        internal static bool IsMainPackage(string packageId)
        {
            return packageId.Equals(PackageName.Connector);
        }

        public static class CmdParam
        {
            /// <summary>
            /// Same text as EngineVar.InstallDir, so the command-line parameter and the engine
            /// variable share one name.
            /// </summary>
            public const String InstallDir = "InstallFolder";
        }

        public static class EngineVar
        {
            public const String InstallDir = "InstallFolder";
            public const String VantageInstallState = "VantageInstallState";
            public const String VantageInstallDir = "VantageInstallDir";
            public const String ShortName = "ShortName";
            public const String StoppedProcessNames = "StoppedProcessNames";
            public const String ApplicationFolderName = "ApplicationFolderName";
            public const String Platform = "Platform";
            public const String AppInstalled_Name = "AppInstalled_Name";
            public const String AppInstalled_ProceedAnyway = "AppInstalled_ProceedAnyway";
            public const String AppInstalled_FilesToCopy = "AppInstalled_FilesToCopy";

            /// <summary>
            /// The MSI_ prefix is only in the constant names; the variable strings themselves lack
            /// it.
            /// </summary>
            public const String MSI_RelatedApp_SrcDir = "RelatedApp_SrcDir";
            public const String MSI_RelatedApp_DestDir = "RelatedApp_DestDir";
            public const String MSI_RelatedApp_Files = "RelatedApp_Files";
        }

        public static class PackageName
        {
            public const String Connector = "Connector";
        }

    }
}
