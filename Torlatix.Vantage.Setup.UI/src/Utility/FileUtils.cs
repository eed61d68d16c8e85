using System;
using System.IO;
using System.Windows;

namespace Torlatix.Vantage.Setup.UI.Utility
{
    class FileUtils
    {
        public static Boolean IsValidFullPath(String path)
        {
            try
            {
                // Only an already normalized absolute path passes: GetFullPath changes relative or
                // dotted paths, so they compare unequal; any exception from it counts as invalid.
                return Path.GetFullPath(path).Equals(path);
            }
            catch (Exception)
            {
                return false;
            }
        }

        public static String TrimEndFolder(String path, String folder)
        {
            // Only a whole last segment matches, so a path ending in a longer name such as "MyApp"
            // keeps its last segment.
            if (path.EndsWith(Path.DirectorySeparatorChar + folder, StringComparison.InvariantCultureIgnoreCase))
            {
                return Path.GetDirectoryName(path);
            }
            return path;
        }

        public static String AddEndFolder(String path, String folder)
        {
            if (path.EndsWith(Path.DirectorySeparatorChar + folder, StringComparison.InvariantCultureIgnoreCase))
            {
                return path;
            }
            // No separator check is needed; Path.Combine adds one, but if folder is rooted it
            // replaces path entirely.
            return Path.Combine(path, folder);
        }
    }
}
