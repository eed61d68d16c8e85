/*
 * Reads string values from the Windows registry given a path such as HKLM\SOFTWARE\Name, choosing
 * the 32-bit or 64-bit registry view by a search policy. GetRegistryValue picks the view or the
 * order of views, GetRegistryValueForPlatform walks the path one subkey at a time, and
 * GetRegistryHive maps the path's first segment to a hive. A missing key or value comes back as an
 * empty string.
 */
using Microsoft.Win32;

using System;
using System.Linq;

namespace Torlatix.Vantage.Setup.UI.Utility
{
    /// <summary>
    /// Values start at 1, so a default-valued policy matches no case in GetRegistryValue and yields
    /// an empty string.
    /// </summary>
    enum RegistrySearchPolicy
    {
        OnlyX86 = 1,
        OnlyX64,
        FirstX86,
        FirstX64
    }

    class RegestryHelper
    {
        /// <summary>
        /// Accepts HKLM, HKCU or their full names in any case; any other hive name throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        private static RegistryHive GetRegistryHive(String name)
        {
            String pName = name.ToUpper();
            if (pName.Equals("HKLM"))
            {
                return RegistryHive.LocalMachine;
            }
            if (pName.Equals("HKEY_LOCAL_MACHINE"))
            {
                return RegistryHive.LocalMachine;
            }
            if (pName.Equals("HKCU"))
            {
                return RegistryHive.CurrentUser;
            }
            if (pName.Equals("HKEY_CURRENT_USER"))
            {
                return RegistryHive.CurrentUser;
            }
            throw new ArgumentOutOfRangeException("Can't find HIVE with name='" + name + "'");
        }
        
        private static String GetRegistryValueForPlatform(String regKeyPath, String regValue, RegistryView regView)
        {
            // Example: HKLM\SOFTWARE\Name splits into HKLM, SOFTWARE and Name; the first picks the
            // hive, the rest are opened in order.
            String[] keys = regKeyPath.Split(new char[] { '\\' });
            RegistryKey key = RegistryKey.OpenBaseKey(GetRegistryHive(keys[0]), regView);

            foreach (String subKeyPath in keys.Skip(1))
            {
                // Subkeys open read-only; a missing subkey yields an empty string rather than an
                // error. Each parent key is closed once its subkey has been opened.
                RegistryKey parent = key;
                key = key.OpenSubKey(subKeyPath);
                parent.Dispose();
                if (key == null)
                {
                    return "";
                }
            }

            object value = key.GetValue(regValue);
            key.Dispose();
            String ret = (String)value;
            // An absent value becomes an empty string, so callers cannot tell it apart from a
            // missing key.
            if (ret == null)
            {
                return "";
            }
            return ret;
        }

        public static String GetRegistryValue(String regKeyPath, String regValue, RegistrySearchPolicy searchPolicy)
        {
            switch (searchPolicy)
            {
                case RegistrySearchPolicy.OnlyX86:
                    return GetRegistryValueForPlatform(regKeyPath, regValue, RegistryView.Registry32);
                case RegistrySearchPolicy.OnlyX64:
                    return GetRegistryValueForPlatform(regKeyPath, regValue, RegistryView.Registry64);
                case RegistrySearchPolicy.FirstX86:
                    String retVal = GetRegistryValueForPlatform(regKeyPath, regValue, RegistryView.Registry32);
                    // Falls back to the 64-bit view only when the 32-bit lookup is empty and the
                    // OS is 64-bit.
                    if (String.IsNullOrEmpty(retVal) && Environment.Is64BitOperatingSystem)
                    {
                        retVal = GetRegistryValueForPlatform(regKeyPath, regValue, RegistryView.Registry64);
                    }
                    return retVal;
                case RegistrySearchPolicy.FirstX64:
                    String retVal2 = "";
                    // On a 32-bit OS only the 32-bit view is read.
                    if (Environment.Is64BitOperatingSystem)
                    {
                        retVal2 = GetRegistryValueForPlatform(regKeyPath, regValue, RegistryView.Registry64);
                    }
                    if (String.IsNullOrEmpty(retVal2))
                    {
                        retVal2 = GetRegistryValueForPlatform(regKeyPath, regValue, RegistryView.Registry32);
                    }
                    return retVal2;
            }
            return "";
        }
    }
}
