using System;
using System.IO;
using System.Security.AccessControl;
using System.Security.Principal;

namespace Evritra.VantageService.Utilities
{
    public static class FileSystemUtil
    {
        public static class SystemSecureFolder
        {
            /// <summary>
            /// Creates the folder (if missing) so that only administrators and SYSTEM may use it,
            /// inheriting nothing from its parent. Where the platform has no access control lists
            /// (Mono on Linux) the folder is created with the process's own permissions.
            /// </summary>
            public static bool CreateFolderWithAdminAccessOnly(string path)
            {
                try
                {
                    var folder = Directory.CreateDirectory(path);
                    try
                    {
                        var security = new DirectorySecurity();
                        security.SetAccessRuleProtection(true, false);
                        foreach (var sid in new[] { WellKnownSidType.BuiltinAdministratorsSid, WellKnownSidType.LocalSystemSid })
                        {
                            security.AddAccessRule(new FileSystemAccessRule(new SecurityIdentifier(sid, null), FileSystemRights.FullControl,
                                InheritanceFlags.ContainerInherit | InheritanceFlags.ObjectInherit, PropagationFlags.None, AccessControlType.Allow));
                        }
                        folder.SetAccessControl(security);
                    }
                    catch (Exception e) when (e is PlatformNotSupportedException || e is NotImplementedException)
                    {
                        LogUtil.Logger.Trace($"No access control lists here for {path}: {e.Message}");
                    }
                    return true;
                }
                catch (Exception e)
                {
                    LogUtil.Logger.Error($"CreateFolderWithAdminAccessOnly {path}: {e.Message}");
                    return false;
                }
            }
        }
    }
}
