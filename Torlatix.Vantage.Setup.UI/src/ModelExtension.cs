/*
 * Reads the AppInstalled_* bootstrapper variables and, when the name matches the one application
 * the code knows, stores a new required-application object in model.RequiredApp and logs its
 * state; any other name, or an empty one, leaves RequiredApp untouched.
 */
using System;
using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;
using Torlatix.Vantage.Setup.UI.Utility;
using System.Collections.Generic;

namespace Torlatix.Vantage.Setup.UI
{
    public static class ModelExtension
    {
        public static void VerifyRelatedApplicationState(this Model model)
        {
            string requiredAppName = model.GetVariableValueSafe("AppInstalled_Name");
            if (string.IsNullOrEmpty(requiredAppName))
                return;

            model.Log(LogLevel.Standard, $"Try to figure out the state of " + requiredAppName + " app");

            bool needProceedIfNotInstalled = true;
            List<string> copiedFiles = new List<string>();

            string value = model.GetVariableValueSafe("AppInstalled_ProceedAnyway");
            // Proceeding is the default: only "no" in any casing turns it off, so "NO" gives
            // false, while "false" or a missing value keeps true.
            if (value != null && value.Equals("no", StringComparison.InvariantCultureIgnoreCase))
                needProceedIfNotInstalled = false;

            value = model.GetVariableValueSafe("AppInstalled_FilesToCopy");
            if (!string.IsNullOrEmpty(value))
            {
                // Splits on ';' without dropping empty parts, so "a;b;" yields "a", "b" and "".
                foreach (var file in value.Split(';'))
                    copiedFiles.Add(file);
            }

            if (requiredAppName == BluePrismApp.APP_NAME)
            {
                model.RequiredApp = new BluePrismApp(needProceedIfNotInstalled, copiedFiles);
                model.Log(LogLevel.Standard, $"{requiredAppName} state is [IsInstalled={model.RequiredApp.IsInstalled}, proceedAnyway={model.RequiredApp.ProceedAnyway}, files='{string.Join(";", copiedFiles)}']");
            }
        }
    }
}
