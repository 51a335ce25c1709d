/*
 * Installs an AssemblyResolve handler that answers failed assembly loads with a DLL from this
 * assembly's own folder, matched by simple name only. The folder listing is taken once, when
 * Redirect runs, so DLLs added later are not found. Each call to Redirect adds another handler.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Evritra.VantageService.Utilities;

namespace GenericMessagingAddin.Utilities
{
    public class BindingRedirector
    {
        public static void Redirect()
        {
            try
            {
                var workDir = Path.GetDirectoryName(typeof(BindingRedirector).Assembly.Location);
                var dirInfo = new DirectoryInfo(workDir);

                // The "dll" suffix test is case-sensitive, and keys are bare file names.
                var workingDirFiles = dirInfo.GetFiles()
                    .Where(x => x.Name.EndsWith("dll"))
                    .ToDictionary(x => x.Name, x => x.FullName);

                AppDomain.CurrentDomain.AssemblyResolve += (_, args) =>
                {
                    var asmName = new AssemblyName(args.Name);

                    foreach (var kv in workingDirFiles)
                    {
                        // Exact match: the file named after the requested simple name wins,
                        // whatever its version.
                        if (string.Equals(kv.Key, asmName.Name + ".dll", StringComparison.OrdinalIgnoreCase))
                        {
                            return Assembly.Load(AssemblyName.GetAssemblyName(kv.Value));
                        }
                    }

                    // Returning null lets the runtime report the original load failure.
                    return null;
                };
            }
            catch (Exception ex)
            {
                // If the folder cannot be read, no handler is installed.
                LogUtil.Logger.Fatal($"Exception while binding redirect. ErrMsg:{ex.Message}");
            }
        }
    }
}
