/*
 * Exports, through MEF, an add-in installer that forwards install, update and uninstall to a
 * native handler DLL kept in the same folder as the running assembly. Each operation adds that
 * folder to the DLL search path and loads SystemAddinInstallerHandle.dll or, failing that,
 * UserAddinInstallerHandle.dll. It then looks up the matching export by name, calls it and frees
 * the module. All exceptions are caught and discarded, so callers get no signal of failure.
 */
using System;
using System.ComponentModel.Composition;
using System.IO;
using System.Reflection;
using GarneVel.Addin;
using GarneVel.GamingAddin.GamingUtilities;

namespace GarneVel.Installer
{
    [Export(typeof(IAddinInstallation))]
    public class AddinInstaller : IAddinInstallation
    {
        public static string GetGamingAddinFolder()
        {
            try
            {
                // Uses the same location logic as PathUtility.GetCurrentFolder but without
                // logging. On failure the handler names are passed to LoadLibrary without a
                // folder.
                UriBuilder uri = new UriBuilder(Assembly.GetExecutingAssembly().CodeBase);
                return Path.GetDirectoryName(Uri.UnescapeDataString(uri.Path)) + "\\";
            }
            catch (Exception)
            {
                return "";
            }
        }

        /// <summary>
        /// for dll implentation of installer interface
        /// </summary>
        public void Install(string previousVersion)
        {
            try
            {
                // Must run before LoadModule so that DLLs the handler depends on are found in the
                // add-in folder.
                PathUtility.AddCurrentFolderToSearchPath();
                //load dll handler
                ModuleWrap _installer = new ModuleWrap();
                //try load system dll
                bool _bre = _installer.LoadModule(GetGamingAddinFolder() + "SystemAddinInstallerHandle.dll");
                if (!_bre)
                {
                    //try load user dll
                    _bre = _installer.LoadModule(GetGamingAddinFolder() + "UserAddinInstallerHandle.dll");
                }
                if (!_bre)
                {
                    // Neither handler loaded, so there is no handle to release.
                    return;
                }
                // A non-empty previous version selects the Update export, so "1.0" calls
                // Update("1.0"). A null or empty value calls Install with that same value.
                if (previousVersion != null && previousVersion.Length > 0)
                {
                    _install _fun = (_install)_installer.Excute("Update", typeof(_install));
                    // A null delegate means the handler has no such export, and the call is
                    // skipped.
                    _fun?.Invoke(previousVersion);
                }
                else
                {
                    _install _fun = (_install)_installer.Excute("Install", typeof(_install));
                    _fun?.Invoke(previousVersion);
                }
                _installer.Release();
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// for dll implentation of installer interface
        /// </summary>
        public void Uninstall()
        {
            try
            {
                PathUtility.AddCurrentFolderToSearchPath();
                ModuleWrap _installer = new ModuleWrap();
                //try load system dll
                bool _bre = _installer.LoadModule(GetGamingAddinFolder() + "SystemAddinInstallerHandle.dll");
                if (!_bre)
                {
                    //try user dll
                    _bre = _installer.LoadModule(GetGamingAddinFolder() + "UserAddinInstallerHandle.dll");
                }
                if (!_bre)
                {
                    return;
                }

                // The export must take no arguments to match _uninstall. It is skipped if the
                // handler lacks it.
                _uninstall _fun = (_uninstall)_installer.Excute("Uninstall", typeof(_uninstall));
                _fun?.Invoke();
                _installer.Release();
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// These are the signatures the handler's Install, Update and Uninstall exports must match.
        /// Install and Update share _install.
        /// </summary>
        private delegate void _install(string previousVersion);
        private delegate void _uninstall();
    }
}
