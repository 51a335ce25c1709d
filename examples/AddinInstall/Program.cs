using System;
using System.Collections.Generic;
using System.ComponentModel.Composition.Hosting;
using System.IO;
using GarneVel.Addin;

namespace AddinInstall
{
    /// <summary>
    /// Does the service's install step for one addin, which is not in the code: composes the addin's installer
    /// assembly with MEF and calls Install(previous version) or Uninstall() on each exported IAddinInstallation.
    /// </summary>
    public static class Program
    {
        private static int Main(string[] args)
        {
            if (args.Length < 2 || (args[1] != "install" && args[1] != "uninstall"))
            {
                Console.Error.WriteLine("usage: AddinInstall <installer dll> install [previous version]\n"
                    + "   or: AddinInstall <installer dll> uninstall");
                return 2;
            }
            foreach (var installer in Run(args[0], args[1], args.Length > 2 ? args[2] : ""))
            {
                Console.WriteLine($"{installer}.{args[1]} done");
            }
            return 0;
        }

        /// <summary>Runs the step on the installer DLL's exports and answers their type names.</summary>
        public static string[] Run(string installerDll, string step, string previousVersion)
        {
            using (var catalog = new AssemblyCatalog(Path.GetFullPath(installerDll)))
            using (var container = new CompositionContainer(catalog))
            {
                var names = new List<string>();
                foreach (var installer in container.GetExportedValues<IAddinInstallation>())
                {
                    if (step == "install")
                    {
                        installer.Install(previousVersion);
                    }
                    else
                    {
                        installer.Uninstall();
                    }
                    names.Add(installer.GetType().FullName);
                }
                return names.ToArray();
            }
        }
    }
}
