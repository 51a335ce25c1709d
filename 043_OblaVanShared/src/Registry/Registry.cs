/*
 * Wraps Win32 registry access in a small class tree. Registry exposes three shared roots: local
 * machine, current user, and the current user's hive under Users. Each root also has X86 and X64
 * children that open the same hive in a forced 32-bit or 64-bit view. All the read, write, copy
 * and delete helpers live in RegistryInterface and differ only in the key returned by the
 * overridden GetKey, and each helper catches exceptions and reports failure as null or false
 * instead of throwing.
 */
using Evritra.VantageService.Utilities.Impersonate;
using Microsoft.Win32;
using System.Collections.Generic;
using System.Security.Principal;

namespace OblaVan.Shared.Registry
{
    /// <summary>
    /// Registry GetKey Tree
    /// </summary>
    public static class Registry
    {
        /// <summary>
        /// GetKey(LocalMachine);
        /// </summary>
        public static RegistryBase HKLM = new LocalMachine();

        /// <summary>
        /// GetKey(CurrentUser);
        /// </summary>
        public static RegistryBase HCUR = new CurrentUser();

        /// <summary>
        /// GetKey(Users);
        /// </summary>
        public static RegistryBase USERS = new ActivateUsers();
    }


    /// <summary>
    /// Common Registry Base
    /// </summary>
    public abstract class RegistryBase : RegistryInterface
    {
        /// <summary>
        /// GetKey X86 
        /// </summary>
        public RegistryBit X86;

        /// <summary>
        /// Get X64 Key
        /// </summary>
        public RegistryBit X64;

        /// <summary>
        /// Create Key
        /// </summary>
        public RegistryBase()
        {
            // GetRegistryHive is virtual and called from the constructor; C# dispatches to the
            // derived override even here, so LocalMachine's X86 and X64 are built on the
            // LocalMachine hive. The overrides return constants and read no fields, which is what
            // lets this call run before derived constructors.
            X86 = new Registry32Bit(GetRegistryHive());
            X64 = new Registry64Bit(GetRegistryHive());
        }

        /// <summary>
        /// GetKey Base Hive
        /// </summary>
        /// <returns></returns>
        public virtual RegistryHive GetRegistryHive()
        {
            // Hive used when a subclass does not override this method.
            return RegistryHive.ClassesRoot;
        }

        /// <summary>
        /// Check if Exist in x32 or x64
        /// </summary>
        /// <param name="root"></param>
        /// <returns></returns>
        public override bool IsExist(string root)
        {
            // True if the key exists in either the 32-bit or the 64-bit view; the key from this
            // object's own GetKey is not consulted.
            return X86.IsExist(root) || X64.IsExist(root);
        }
    }

    /// <summary>
    /// Registry Local Machine
    /// </summary>
    public class LocalMachine : RegistryBase
    {
        public override RegistryKey GetKey(bool bOpen = false)
        {
            // Returns the predefined key in the process's default view, and bOpen is ignored; use
            // X86 or X64 to force a view.
            return Microsoft.Win32.Registry.LocalMachine;
        }
        public override RegistryHive GetRegistryHive()
        {
            return RegistryHive.LocalMachine;
        }
    }

    /// <summary>
    /// Registry Default Current User
    /// </summary>
    public class CurrentUser : RegistryBase
    {
        public override RegistryKey GetKey(bool bOpen = false)
        {
            return Microsoft.Win32.Registry.CurrentUser;
        }
        public override RegistryHive GetRegistryHive()
        {
            return RegistryHive.CurrentUser;
        }
    }

    /// <summary>
    /// Registry Activate User
    /// </summary>
    public class ActivateUsers : RegistryBase
    {
        public override RegistryKey GetKey(bool bOpen = false)
        {
            // Opens the Users subkey named by the current identity's SID, writable when bOpen is
            // true.
            RegistryKey regKey = Microsoft.Win32.Registry.Users;
            if (null == regKey)
            {
                return null;
            }

            // The SID is read while the ImpersonateHelper is in scope, so
            // WindowsIdentity.GetCurrent reports the token in effect at that point.
            using (new ImpersonateHelper())
            {
                using (WindowsIdentity identity = WindowsIdentity.GetCurrent())
                {
                    string sid = identity.User?.Value;
                    if (null != sid)
                    {
                        return regKey.OpenSubKey(sid, bOpen);
                    }
                }
            }

            // Also reached when the identity has no user SID.
            return null;
        }

        public override RegistryHive GetRegistryHive()
        {
            return RegistryHive.Users;
        }
    }

    /// <summary>
    /// Common Registry of X32 and X64
    /// </summary>
    public abstract class RegistryBit : RegistryInterface
    {
        /// <summary>
        /// Registry Hive LocalMachine/CurrentUser/Users
        /// </summary>
        public RegistryHive RegHive;

        /// <summary>
        /// Registry View X32 Or X64
        /// </summary>
        public RegistryView RegView;

        /// <summary>
        /// Create Key
        /// </summary>
        /// <param name="hive">CurrentUser/LocalMachine/Users</param>
        public RegistryBit(RegistryHive hive)
        {
            // RegView keeps its default here; the derived constructor sets it after this runs.
            this.RegHive = hive;
        }

        /// <summary>
        /// GetKey X32 And X64 Registry Key
        /// </summary>
        /// <param name="bOpen">Is Open Exist Key For Round</param>
        /// <returns></returns>
        public override RegistryKey GetKey(bool bOpen = false)
        {
            RegistryKey baseKey = RegistryKey.OpenBaseKey(this.RegHive, this.RegView);
            if (null == baseKey)
            {
                return null;
            }

            // For the Users hive the current identity's SID subkey is opened, like ActivateUsers
            // but in the fixed view; bOpen only matters on this path.
            if (this.RegHive == RegistryHive.Users)
            {
                using (new ImpersonateHelper())
                {
                    using (WindowsIdentity identity = WindowsIdentity.GetCurrent())
                    {
                        string sid = identity.User?.Value;
                        if (null != sid)
                        {
                            return baseKey.OpenSubKey(sid, bOpen);
                        }
                    }
                }
            }

            // For LocalMachine and CurrentUser the base key itself is returned.
            return baseKey;
        }
    }

    /// <summary>
    /// Registry X32
    /// </summary>
    public class Registry32Bit : RegistryBit
    {
        /// <summary>
        /// Create Key
        /// </summary>
        /// <param name="hive">CurrentUser/LocalMachine/Users</param>
        public Registry32Bit(RegistryHive hive) : base(hive)
        {
            // Forces the 32-bit view regardless of the process bitness.
            RegView = RegistryView.Registry32;
        }
    }

    /// <summary>
    /// Registry X64
    /// </summary>
    public class Registry64Bit : RegistryBit
    {
        /// <summary>
        /// Create Key
        /// </summary>
        /// <param name="hive">CurrentUser/LocalMachine/Users</param>
        public Registry64Bit(RegistryHive hive) : base(hive)
        {
            // Forces the 64-bit view regardless of the process bitness.
            RegView = RegistryView.Registry64;
        }
    }

    /// <summary>
    /// Registry Interface
    /// </summary>
    public abstract class RegistryInterface
    {
        /// <summary>
        /// GetKey Value
        /// </summary>
        /// <param name="root">Regedit Node</param>
        /// <param name="name">Regedit Node Item</param>
        /// <returns></returns>
        public object Get(string root, string name)
        {
            // GetKey is overridden for each root. The base version returns null, in which case
            // OpenSubKey throws and the catch makes the result null.
            RegistryKey regKey = GetKey(false);
            try
            {
                // regKey is replaced by the subkey, so the finally block closes the subkey rather
                // than the root returned by GetKey.
                regKey = regKey.OpenSubKey(root);

                if (null != regKey)
                {
                    // Returns the raw value object, such as a string, an int or a byte[], or null
                    // when the name is absent.
                    return regKey.GetValue(name);
                }
            }
            catch
            {
            }
            finally
            {
                if (null != regKey)
                {
                    regKey.Close();
                }
            }

            return null;
        }

        public string GetStr(string root, string name)
        {
            RegistryKey regKey = GetKey(false);
            try
            {
                regKey = regKey.OpenSubKey(root);
                if (null != regKey)
                {
                    // A value that is not a string, such as a DWORD, becomes null through the as
                    // cast.
                    return regKey.GetValue(name) as string;
                }
            }
            catch
            {
            }
            finally
            {
                if (null != regKey)
                {
                    regKey.Close();
                }
            }

            return null;
        }

        /// <summary>
        /// GetKey Value
        /// </summary>
        /// <param name="root">Regedit Node</param>
        /// <param name="names">Regedit Node Items</param>
        /// <returns></returns>
        public string[] GetStr(string root, string[] names)
        {
            List<string> values = null;

            RegistryKey regKey = GetKey(false);
            try
            {
                regKey = regKey.OpenSubKey(root);

                if (null != regKey)
                {
                    values = new List<string>();

                    // Holds one entry per requested name, in order, with null where the value is
                    // missing or is not a string.
                    foreach (string name in names)
                    {
                        values.Add(regKey.GetValue(name) as string);
                    }

                    // Returns the array as soon as any entry is non-null. If every entry is null,
                    // e.g. names {"A","B"} both missing, the method returns null rather than
                    // {null,null}; an empty names array also gives null.
                    foreach (string value in values)
                    {
                        if (null != value)
                        {
                            return values.ToArray();
                        }
                    }
                }
            }
            catch
            {
            }
            finally
            {
                if (null != regKey)
                {
                    regKey.Close();
                }
            }

            return null;
        }

        /// <summary>
        /// Get Regedit
        /// </summary>
        /// <param name="root">root</param>
        /// <param name="getSubKeys">true=GetSubKeyNames false=GetValueNames</param>
        /// <returns></returns>
        public string[] GetStr(string root, bool getSubKeys = false)
        {
            RegistryKey regKey = GetKey(false);
            try
            {
                regKey = regKey.OpenSubKey(root);

                if (null != regKey)
                {
                    string[] keys = null;

                    if (getSubKeys)
                    {
                        keys = regKey.GetSubKeyNames();
                    }
                    else
                    {
                        keys = regKey.GetValueNames();
                    }

                    // An empty list is reported as null, the same as a missing key.
                    if (null != keys && 0 < keys.Length)
                    {
                        return keys;
                    }
                }
            }
            catch
            {
            }
            finally
            {
                if (null != regKey)
                {
                    regKey.Close();
                }
            }

            return null;
        }

        /// <summary>
        /// Is Exist Key
        /// </summary>
        /// <param name="root">root</param>
        /// <returns></returns>
        public virtual bool IsExist(string root)
        {
            RegistryKey regKey = GetKey(false);
            try
            {
                regKey = regKey.OpenSubKey(root);
                // True only if the subkey opens; access errors also end as false through the
                // catch.
                return null != regKey;
            }
            catch
            {
            }
            finally
            {
                if (null != regKey)
                {
                    regKey.Close();
                }
            }

            return false;
        }

        /// <summary>
        /// Set Registry Value
        /// </summary>
        /// <param name="root">root</param>
        /// <param name="name">name</param>
        /// <param name="value">value</param>
        /// <param name="bType">Value Type</param>
        /// <returns></returns>
        public bool Set(string root, string name, string value, RegistryValueKind bType = RegistryValueKind.String)
        {
            // GetKey(true) asks for a writable root, which only changes the result for the Users
            // hive.
            RegistryKey baseKey = GetKey(true);
            try
            {
                // Opens the subkey writable and creates it if missing; CreateSubKey also creates
                // any missing intermediate keys.
                RegistryKey regKey = baseKey.OpenSubKey(root, true);
                if (null == regKey)
                {
                    regKey = baseKey.CreateSubKey(root);
                    if (null == regKey)
                    {
                        return false;
                    }
                }

                // Written with the requested kind; a string that cannot be converted to that kind
                // throws, and the method returns false.
                regKey.SetValue(name, value, bType);

                if (null != regKey)
                {
                    regKey.Close();
                }

                return true;
            }
            catch
            {
            }
            finally
            {
                // The root from GetKey is closed here, while the subkey is closed inside the try.
                if (null != baseKey)
                {
                    baseKey.Close();
                }
            }

            return false;
        }

        /// <summary>
        /// Set Registry Value
        /// </summary>
        /// <param name="root">root</param>
        /// <param name="names">names</param>
        /// <param name="values">values</param>
        /// <param name="bType">Value Type</param>
        /// <returns></returns> 
        public bool Set(string root, string[] names, string[] values, RegistryValueKind bType = RegistryValueKind.String)
        {
            RegistryKey baseKey = GetKey(true);
            try
            {
                RegistryKey regKey = baseKey.OpenSubKey(root, true);
                if (null == regKey)
                {
                    regKey = baseKey.CreateSubKey(root);
                    if (null == regKey)
                    {
                        return false;
                    }
                }

                // Iterates over names, so values must be at least as long. A shorter values array
                // throws partway through, leaving the earlier values written and returning false.
                for (int i = 0; i < names.Length; ++i)
                {
                    if (null != values[i])
                    {
                        regKey.SetValue(names[i], values[i], bType);
                    }
                    else
                    {
                        // A null entry is written as an empty string of the requested kind rather
                        // than skipped.
                        regKey.SetValue(names[i], string.Empty, bType);
                    }
                }

                if (null != regKey)
                {
                    regKey.Close();
                }

                return true;
            }
            catch
            {
            }
            finally
            {
                if (null != baseKey)
                {
                    baseKey.Close();
                }
            }

            return false;
        }

        /// <summary>
        /// Copies string values from strSource under this root to strTarget under regTarget. names
        /// lists value names to skip, not to copy, and a null list copies every string value.
        /// Values of other kinds are not copied. The result of each regTarget.Set is not checked,
        /// so true means the source key was read, not that every write succeeded.
        /// </summary>
        public virtual bool Copy(string strSource, string strTarget, RegistryInterface regTarget, string[] names = null)
        {
            RegistryKey regKey = GetKey(false);
            try
            {
                regKey = regKey.OpenSubKey(strSource);
                if (null == regKey)
                {
                    return false;
                }

                string[] aNames = regKey.GetValueNames();
                foreach (string name in aNames)
                {
                    string value = regKey.GetValue(name) as string;
                    if (null != value)
                    {
                        bool bFind = false;
                        if (null != names)
                        {
                            foreach (string item in names)
                            {
                                if (item == name)
                                {
                                    bFind = true;
                                    break;
                                }
                            }

                            if (bFind)
                            {
                                continue;
                            }
                        }

                        // Set uses its default String kind, so an ExpandString source, which
                        // GetValue returns already expanded, is stored as a plain String.
                        regTarget.Set(strTarget, name, value);
                    }
                }
            }
            catch
            {
                // Any exception during the loop yields false, and values copied before it stay
                // written.
                return false;
            }
            finally
            {
                if (null != regKey)
                {
                    regKey.Close();
                }
            }

            return true;
        }

        /// <summary>
        /// Delete Exist Node Items
        /// </summary>
        /// <param name="root">root</param>
        /// <param name="name">name</param>
        /// <returns></returns>
        public bool Delete(string root, string name)
        {
            RegistryKey regKey = GetKey(false);
            try
            {
                // Only the subkey is opened writable; the root came from GetKey(false).
                regKey = regKey.OpenSubKey(root, true);
                if (null != regKey)
                {
                    // DeleteValue without the throwOnMissing argument throws when the value does
                    // not exist, so a missing value ends as false.
                    regKey.DeleteValue(name);
                }

                // A missing subkey counts as success: nothing is deleted and the result is true.
                return true;
            }
            catch
            {
            }
            finally
            {
                if (null != regKey)
                {
                    regKey.Close();
                }
            }

            return false;
        }

        /// <summary>
        /// Delete Node
        /// </summary>
        /// <param name="root">root</param>
        /// <param name="name">name</param>
        /// <returns></returns>
        public bool DeleteSubKeyTree(string root, string name)
        {
            RegistryKey regKey = GetKey(false);
            try
            {
                regKey = regKey.OpenSubKey(root, true);
                if (null != regKey)
                {
                    // Removes name and every key beneath it; a missing name throws
                    // ArgumentException, which is caught and returned as false.
                    regKey.DeleteSubKeyTree(name);
                }

                return true;
            }
            catch
            {
            }
            finally
            {
                if (null != regKey)
                {
                    regKey.Close();
                }
            }

            return false;
        }

        /// <summary>
        /// GetKey Registry Key
        /// </summary>
        /// <param name="bOpen">Is Open Exist Key For Round</param>
        /// <returns></returns>
        public virtual RegistryKey GetKey(bool bOpen = false)
        {
            // Default for classes that do not override it; every helper then ends in its catch and
            // returns null or false.
            return null;
        }
    }

}
