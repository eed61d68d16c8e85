/*
 * Loads assemblies embedded as manifest resources into the current AppDomain on first use of this
 * type, then hands them back through resolve handlers. The static constructor fills a shared
 * dictionary keyed by assembly full name, and ResolveAssembly looks requests up there, first by
 * exact name, then by simple name. Invoke then creates the client type from this assembly.
 * Progress and errors go to a log file in the temp folder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace Torlatix.Rpa.Vantage.BluePrism
{
    /// <summary>
    /// Loads the embedded libraries and creates the BluePrism client in <see cref="Invoke"/> method.
    /// </summary>
    public sealed class Loader
    {
        private const string bpVantageClientName = "Torlatix.Rpa.Vantage.BluePrism.VantageClient";
        // @formatter:off
        private static readonly Assembly _currentAsm = Assembly.GetAssembly(typeof(Loader));
        private static readonly string _tempLogFilePath = Path.Combine(Path.GetTempPath(), _currentAsm.GetName().Name + ".log");
        /// <summary>
        /// Keyed by full assembly name; written only by the static constructor and read by
        /// ResolveAssembly.
        /// </summary>
        private static readonly Dictionary<string, Assembly> _assemblies = new Dictionary<string, Assembly>();
        // @formatter:on

        static Loader()
        {
            var names = new[] { "Example", "Example.exe", "testhost", "ReSharperTestRunner64" };
            var friendlyName = AppDomain.CurrentDomain.FriendlyName;
            // In these hosts nothing is loaded and no handlers are registered, so ResolveAssembly
            // never runs there.
            if (names.Contains(friendlyName))
            {
                return;
            }

            Debug("INF: begin loading dlls.");
            var loadedAssemblies = AppDomain.CurrentDomain.GetAssemblies();

            foreach (var resource in _currentAsm.GetManifestResourceNames())
            {
                // A resource whose name equals an already loaded assembly's full name is skipped.
                if (loadedAssemblies.Any(y => string.Equals(y.FullName, resource, StringComparison.OrdinalIgnoreCase)))
                {
                    Debug($"INF: assembly {resource} is already loaded");
                    continue;
                }

                Debug("INF: loading assembly " + resource);

                using (var stream = _currentAsm.GetManifestResourceStream(resource))
                {
                    var assemblyData = new byte[stream.Length];
                    stream.Read(assemblyData, 0, assemblyData.Length);

                    try
                    {
                        var asm = Assembly.Load(assemblyData);
                        // A later resource with the same full name replaces the earlier entry.
                        _assemblies[asm.FullName] = asm;
                    }
                    catch (BadImageFormatException ex)
                    {
                        // A resource that is not a valid assembly image is logged and skipped; the
                        // loop goes on.
                        Debug($"An error occurred while library loading: {ex}");
                    }
                }
            }

            // Handlers are added only after the loop, so the dictionary is filled before any
            // lookup.
            AppDomain.CurrentDomain.ReflectionOnlyAssemblyResolve += ResolveAssembly;
            AppDomain.CurrentDomain.AssemblyResolve += ResolveAssembly;
        }

        /// <summary>
        /// Creates instance of the BluePrism client
        /// </summary>
        public object Invoke()
        {
            var clientType = _currentAsm.GetType(bpVantageClientName);
            return Activator.CreateInstance(clientType);
        }

        #region local methods

        private static Assembly ResolveAssembly(object sender, ResolveEventArgs args)
        {
            if (args.Name.Contains(".resources, Version="))
            {
                // Returning null for satellite resource requests leaves them to the runtime's own
                // probing.
                return null;
            }

            Debug("INF: ResolveAssembly: " + args.Name);

            if (_assemblies.TryGetValue(args.Name, out var asm))
            {
                return asm;
            }

            asm = _assemblies.FirstOrDefault(x => SimpleName(x.Key).Equals(SimpleName(args.Name), StringComparison.OrdinalIgnoreCase)).Value;

            if (asm == null)
            {
                Debug("ERR: ResolveAssembly: can not find assembly " + args.Name);
            }

            return asm;
        }

        private static string SimpleName(string asmName)
        {
            return asmName.Split(',')[0];
        }

        private static void Debug(string txt)
        {
            // Uses the 24-hour "HH" format, so the order of entries is plain.
            File.AppendAllText(_tempLogFilePath, $"{DateTime.Now:yyyy-MM-dd HH:mm:ss} {txt}\r\n");
        }

        #endregion
    }
}
