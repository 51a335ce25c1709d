using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Win32;

namespace GenericMessagingAddin.Shared.Settings
{
    /// <summary>Opens settings containers by path; null when the container does not exist.</summary>
    public interface IContainerSystem
    {
        IContainer LoadContainer(string path);
    }

    /// <summary>A settings container (a registry key) with named values and sub-containers.</summary>
    public interface IContainer
    {
        IContainerValue GetValue(string name);

        IEnumerable<IContainerValue> GetValues(bool includeEmpty);

        bool SetValue(string name, string value);

        bool CreateSubContainer(string name);

        bool CreateSubContainer(string name, IDictionary<string, string> initialValues);

        IContainer GetSubContainer(string name);
    }

    public interface IContainerValue
    {
        string GetName();

        string GetValueAsString();

        int? GetValueAsInt();
    }

    /// <summary>
    /// Containers over the registry: a path starts with its hive (HKEY_CURRENT_USER\..., HKEY_LOCAL_MACHINE\...).
    /// </summary>
    public class RegistrySystem : IContainerSystem
    {
        public IContainer LoadContainer(string path)
        {
            var parts = (path ?? string.Empty).TrimEnd('\\').Split(new[] { '\\' }, 2);
            var hive = OpenHive(parts[0]);
            if (hive == null)
            {
                return null;
            }

            if (parts.Length == 1)
            {
                return new RegistryContainer(hive, string.Empty);
            }

            using (var key = hive.OpenSubKey(parts[1]))
            {
                return key == null ? null : new RegistryContainer(hive, parts[1]);
            }
        }

        private static RegistryKey OpenHive(string name)
        {
            switch (name.ToUpperInvariant())
            {
                case "HKEY_CURRENT_USER":
                case "HKCU":
                    return Registry.CurrentUser;
                case "HKEY_LOCAL_MACHINE":
                case "HKLM":
                    return Registry.LocalMachine;
                case "HKEY_CLASSES_ROOT":
                    return Registry.ClassesRoot;
                case "HKEY_USERS":
                    return Registry.Users;
                default:
                    return null;
            }
        }

        private class RegistryContainer : IContainer
        {
            private readonly RegistryKey _hive;
            private readonly string _path;

            public RegistryContainer(RegistryKey hive, string path)
            {
                _hive = hive;
                _path = path;
            }

            public IContainerValue GetValue(string name)
            {
                using (var key = _hive.OpenSubKey(_path))
                {
                    var value = key?.GetValue(name);
                    return value == null ? null : new ContainerValue(name, value);
                }
            }

            public IEnumerable<IContainerValue> GetValues(bool includeEmpty)
            {
                using (var key = _hive.OpenSubKey(_path))
                {
                    if (key == null)
                    {
                        return Enumerable.Empty<IContainerValue>();
                    }

                    return key.GetValueNames()
                        .Select(name => new ContainerValue(name, key.GetValue(name)))
                        .Where(v => includeEmpty || !string.IsNullOrEmpty(v.GetValueAsString()))
                        .ToList();
                }
            }

            public bool SetValue(string name, string value)
            {
                try
                {
                    using (var key = _hive.CreateSubKey(_path))
                    {
                        key.SetValue(name, value ?? string.Empty, RegistryValueKind.String);
                        return true;
                    }
                }
                catch (Exception)
                {
                    return false;
                }
            }

            public bool CreateSubContainer(string name)
            {
                return CreateSubContainer(name, null);
            }

            /// <summary>The name may be a nested path (A\B\C); every missing level is created.</summary>
            public bool CreateSubContainer(string name, IDictionary<string, string> initialValues)
            {
                try
                {
                    using (var key = _hive.CreateSubKey(SubPath(name)))
                    {
                        foreach (var pair in initialValues ?? new Dictionary<string, string>())
                        {
                            key.SetValue(pair.Key, pair.Value ?? string.Empty, RegistryValueKind.String);
                        }

                        return true;
                    }
                }
                catch (Exception)
                {
                    return false;
                }
            }

            public IContainer GetSubContainer(string name)
            {
                using (var key = _hive.OpenSubKey(SubPath(name)))
                {
                    return key == null ? null : new RegistryContainer(_hive, SubPath(name));
                }
            }

            private string SubPath(string name)
            {
                return string.IsNullOrEmpty(_path) ? name.Trim('\\') : _path + "\\" + name.Trim('\\');
            }
        }

        private class ContainerValue : IContainerValue
        {
            private readonly string _name;
            private readonly object _value;

            public ContainerValue(string name, object value)
            {
                _name = name;
                _value = value;
            }

            public string GetName() => _name;

            public string GetValueAsString() => _value?.ToString();

            public int? GetValueAsInt()
            {
                if (_value is int i)
                {
                    return i;
                }

                return int.TryParse(GetValueAsString(), out var parsed) ? parsed : (int?)null;
            }
        }
    }
}
