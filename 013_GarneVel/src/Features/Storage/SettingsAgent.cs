/*
 * Keeps settings as JSON files, one file per named container. Each static SettingsAgent method
 * builds a fresh VantageDataContainer, which makes sure the folder and file exist and loads the
 * file into a dictionary. The method then reads that dictionary, or reloads, changes and rewrites
 * the whole file. Writes and GetData hold a static lock shared by all containers, and file reads
 * and writes hold a second static lock. GetValue, SetValue and DeleteKey log errors and return
 * null or false, while ContainsKey lets a failure while building the container escape.
 */
using GarneVel.InjectionObject;
using Evritra.VantageService.Utilities;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;

namespace GarneVel.Features.Storage
{
    public sealed class SettingsAgent
    {
        public SettingsAgent() { }

        #region static methods
        /// <summary>
        /// Check if the setting contains the given key.
        /// </summary>
        /// <param name="container">Setting container name.</param>
        /// <param name="key">Setting key.</param>
        /// <returns>Return true if found the specified key in settings container.</returns>
        static public bool ContainsKey(string container, string key)
        {
            // Keys match here ignoring case, so "Theme" finds "theme"; GetData and RemoveData use
            // the dictionary's own exact key lookup instead.
            var vantageDataContainer = new VantageDataContainer(container);
            var containerValues = vantageDataContainer.Values;
            // Values is null when the file is empty, because an empty file deserializes to no
            // dictionary at all.
            if (containerValues != null)
            {
                foreach (var item in containerValues)
                {
                    if (item.Key.Equals(key, StringComparison.OrdinalIgnoreCase))
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Return value in settings by given key in specified container.
        /// </summary>
        /// <param name="container">Setting container name.</param>
        /// <param name="key">Setting key.</param>
        /// <returns>Return the object associated with key</returns>
        static public object GetValue(string container, string key)
        {
            // Null comes back both for a missing key and for a failure, so callers cannot tell the
            // two apart from the result.
            object retValue = null;
            
            try
            {
                var vantageDataContainer = new VantageDataContainer(container);
                // Values come back in the types Json.NET picks when reading into object, so an int
                // that was stored reads back as a long and a nested object as a JObject.
                retValue = vantageDataContainer.GetData(key);
            }
            catch (Exception ex)
            {
                LogUtil.Logger.Info($"Exception while GetValue. container:{container}, key: {key}, ErrMsg: {ex.Message}");
            }

            return retValue;
        }

        /// <summary>
        /// Set value in setting by given key in specified container.
        /// </summary>
        /// <param name="container">Setting container name.</param>
        /// <param name="key">Setting key.</param>
        /// <param name="value">Setting value.</param>
        static public bool SetValue(string container, string key, object value)
        {
            var ret = false;
            
            try
            {
                var vantageDataContainer = new VantageDataContainer(container);
                // AddData inserts or overwrites and returns true in both cases, so false here only
                // means an exception was caught and logged.
                ret = vantageDataContainer.AddData(key, value);
            }
            catch (Exception ex)
            {
                LogUtil.Logger.Info($"Exception while ContainsKey: container: {container}, key: {key}, value: {value}, ErrMsg: {ex.Message}");
            }

            return ret;
        }

        /// <summary>
        /// Delete one setting item by given key in specified container.
        /// </summary>
        /// <param name="container">Setting container name.</param>
        /// <param name="key">Setting key.</param>
        static public bool DeleteKey(string container, string key)
        {
            var ret = false;

            try
            {
                var vantageDataContainer = new VantageDataContainer(container);
                // RemoveData returns false when the reloaded file has no such key, so deleting a
                // key that is already gone also gives false.
                ret = vantageDataContainer.RemoveData(key);
            }
            catch (Exception ex)
            {
                LogUtil.Logger.Info($"Exception while DeleteKey. container: {container}, key: {key}, ErrMsg: {ex.Message}");
            }

            return ret;
        }
        #endregion
    }

    /// <summary>
    /// One JSON file per container name, held in memory as a string-to-object dictionary; every
    /// instance works on the file it finds on disk.
    /// </summary>
    internal class VantageDataContainer
    {
        private readonly string _dataFilePath;

        /// <summary>
        /// Static, so every container instance, whatever its name, shares this lock for each
        /// read-modify-write and for GetData.
        /// </summary>
        private static readonly object lockObj = new();

        /// <summary>
        /// Static and taken only around the file read or write itself, inside lockObj when called
        /// from the write methods.
        /// </summary>
        private static readonly object fileLockObj = new();

        /// <summary>
        /// The last loaded copy of the file; it stays null after loading an empty file until
        /// AddData creates a dictionary.
        /// </summary>
        private Dictionary<string, object> _defaultDictionary;


        public VantageDataContainer(string containerName)
        {
            // For the name "VantageShell" the file becomes
            // RootFolder/AppSettings/VantageShell/VantageShell, a file named after its own folder.
            var settingFolder = Path.Combine(VantageAPI.Instance.Shell.RootFolder, "AppSettings", containerName);
            if (!Directory.Exists(settingFolder))
            {
                Directory.CreateDirectory(settingFolder);
            }

            _dataFilePath = Path.Combine(settingFolder, containerName);

            if (!File.Exists(_dataFilePath))
            {
                // Close releases the handle that File.Create opens, so the later ReadAllText and
                // WriteAllText calls can open the file.
                File.Create(_dataFilePath).Close();
            }

           // Loaded here; AddData, UpdateData and RemoveData reload before writing, but reads do not see later writes by
           // other instances until a new container is made.
           _defaultDictionary = LoadAllData();
        }

        /// <summary>
        /// Returns the loaded dictionary itself, not a copy, and it may be null.
        /// </summary>
        public IDictionary<string, object> Values
        {
            get
            {
                return _defaultDictionary;
            }
        }

        /// <summary>
        /// Reloading under the lock means the whole file is rewritten from the latest disk state,
        /// so keys saved by other instances since this one was built are kept.
        /// </summary>
        public bool AddData(string key, object value)
        {
            lock (lockObj)
            {
                _defaultDictionary = LoadAllData();
                if (_defaultDictionary == null)
                {
                    _defaultDictionary = new Dictionary<string, object>() { { key, value } };
                }
                else
                {
                    if (_defaultDictionary.ContainsKey(key))
                    {
                        _defaultDictionary[key] = value;
                        SaveAllData(_defaultDictionary);
                        return true;
                    }
                    else
                    {
                        _defaultDictionary.Add(key, value);
                    }
                }

                SaveAllData(_defaultDictionary);
                return true;
            }
        }

        /// <summary>
        /// Only replaces a key that already exists and never adds one; the value is a string,
        /// unlike AddData.
        /// </summary>
        public bool UpdateData(string key, string value)
        {
            lock (lockObj)
            {
                _defaultDictionary = LoadAllData();
                if (_defaultDictionary != null && _defaultDictionary.ContainsKey(key))
                {
                    _defaultDictionary[key] = value;
                    SaveAllData(_defaultDictionary);
                    return true;
                }
                return false;
            }
        }

        public bool RemoveData(string key)
        {
            lock(lockObj) 
            {
                _defaultDictionary = LoadAllData();
                if (_defaultDictionary != null && _defaultDictionary.ContainsKey(key))
                {
                    _defaultDictionary.Remove(key);
                    SaveAllData(_defaultDictionary);
                    return true;
                }
                return false;
            }
        }

        /// <summary>
        /// Reads the copy loaded by the constructor or the last write on this instance, without
        /// going back to disk.
        /// </summary>
        public object GetData(string key)
        {
            lock (lockObj)
            {
                if (_defaultDictionary != null && _defaultDictionary.ContainsKey(key))
                {
                    return _defaultDictionary[key];
                }
                return null;
            }
        }

        private void SaveAllData(Dictionary<string, object> keyValuePairs)
        {
            // If the file has been removed, nothing is written and the in-memory change is kept
            // only on this instance.
            if (File.Exists(_dataFilePath))
            {
                lock (fileLockObj)
                {
                    var serializeObject = JsonConvert.SerializeObject(keyValuePairs);
                    File.WriteAllText(_dataFilePath, serializeObject);
                }
            }
        }

        private Dictionary<string, object> LoadAllData()
        {
            if (File.Exists(_dataFilePath))
            {
                lock (fileLockObj)
                {
                    // An empty file yields null, and text that is not a JSON object throws out to
                    // the caller, which for the constructor means out of the agent methods.
                    return JsonConvert.DeserializeObject<Dictionary<string, object>>(File.ReadAllText(_dataFilePath)); ;
                }
            } 
            else
            {
                // A missing file gives an empty dictionary rather than null.
                return new Dictionary<string, object>();
            }
        }

        /// <summary>
        /// Removes the backing file; after that SaveAllData writes nothing and LoadAllData returns
        /// an empty dictionary.
        /// </summary>
        private void DeleteAllData()
        {
            if (File.Exists(_dataFilePath))
            {
                File.Delete(_dataFilePath);
            }
        }
    }
}
