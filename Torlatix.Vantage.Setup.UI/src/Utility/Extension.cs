/*
 * Writes messages to the running App's bootstrapper engine log, prefixed with the caller's full
 * type name.
 */
using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;

using System;

namespace Torlatix.Vantage.Setup.UI.Utility
{
    public static class Extension
    {
        public static void Log(this Object logOwner, LogLevel level, String message)
        {
            App.Current.Engine.Log(level, String.Format("{0}: {1}", logOwner.GetType(), message));
        }
    }
}
