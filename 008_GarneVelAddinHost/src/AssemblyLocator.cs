/*
 * Indexes by full name every assembly loaded after Init, and the resolve handler returns the
 * indexed instance or null. A later load of the same full name overwrites the entry.
 */
using System;
using System.Collections.Generic;
using System.Reflection;

namespace GarneVel.AddinHost
{
    /// <summary>
    /// Resolves assemblies by full name from those already loaded into the current domain
    /// </summary>
    public static class AssemblyLocator
    {
        private static Dictionary<string, Assembly> _loadedAssemblies;

        /// <summary>
        /// Must run before the loads it should index, because assemblies already loaded are never
        /// added.
        /// </summary>
        public static void Init()
        {
            _loadedAssemblies = new Dictionary<string, Assembly>();
            AppDomain.CurrentDomain.AssemblyLoad += OnAssemblyLoad;
            AppDomain.CurrentDomain.AssemblyResolve += OnAssemblyResolve;
        }

        private static Assembly OnAssemblyResolve(object sender, ResolveEventArgs args)
        {
            _loadedAssemblies.TryGetValue(args.Name, out Assembly assembly);
            return assembly;
        }

        private static void OnAssemblyLoad(object sender, AssemblyLoadEventArgs args)
        {
            var assembly = args.LoadedAssembly;
            _loadedAssemblies[assembly.FullName] = assembly;
        }
    }
}
