/*
 * Read-only description of a required application: whether it is needed or installed, its paths,
 * override flag and copied files.
 */
using System.Collections.Generic;

namespace Torlatix.Vantage.Setup.UI
{
    public interface IRequiredAppInfo
    {
        bool IsRequired { get; }
        bool IsInstalled { get; }
        string AppName { get; }
        string InstallationPath { get; }
        string DefaultInstallationPath { get; }
        bool ProceedAnyway { get; }
        IEnumerable<string> CopiedFiles { get; }
    }
}
