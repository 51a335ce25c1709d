/*
 * Copies a validated hotkey widget folder path from the current user's registry into the
 * machine-wide key, and creates, sets or deletes registry values described by a JSON payload.
 * ReWriteWidgetPath reads and checks the folder with GetFileLocationFromHKCU, then stores it
 * through WriteFileLocationToHKLM. RegisterWidgetPath and UnRegisterWidgetPath pass the payload to
 * ParseRegInfo, which only accepts subkeys at or under the widget path. SetRegInfo or
 * DeleteRegInfo then act on it, using GetRegistryHive to map hive names and OpenRegistry to open
 * or create keys. All members are static and share only the two read-only constants; failures are
 * logged and reported as false.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using Evritra.VantageService.Utilities.LogUtil ;
using Evritra.VantageService.Utilities.DeviceInformation;
using Evritra.VantageService.Utilities.SerializeUtil;
using Microsoft.Win32;
using DeviceSettingsSystemAddin.PayloadTypes;


namespace DeviceSettingsSystemAddin.ContractHandlers.RegHandler
{
    public class DeviceInfoAgent
    {
        /// <summary>
        /// Relative key path. WriteFileLocationToHKLM writes under it, and ParseRegInfo requires
        /// every requested subkey to equal it or lie beneath it, in whichever hive the payload
        /// names.
        /// </summary>
        private static readonly string _HotkeyWidgetPath = @"SOFTWARE\Evritra\HotkeyWidget";
        /// <summary>
        /// Value name used both when reading the current user's key and when writing the machine
        /// key.
        /// </summary>
        private static readonly string _HotkeyWidgetFileLocation = "Location" ;
        /// <summary>
        /// Never reports success to the caller. A null path from step 1 makes the write log and
        /// return false, so "Failed" is logged. Any exception from either step, including one from
        /// Path.GetFullPath or the registry, is logged and swallowed here.
        /// </summary>
        public static void ReWriteWidgetPath()
        {
            Logger.Info("[ReWriteWidgetPath] begin to re-write path...");

            try
            {
                // Step1: Get hotkey path from HKCU
                string strHotkeyWidgetPath = GetFileLocationFromHKCU() ;

                // Step2: Save hotkey path to HKLM
                string result = WriteFileLocationToHKLM(strHotkeyWidgetPath) ? "Successful" : "Failed";
                
                Logger.Info("[ReWriteWidgetPath] write file location to HKLM: " + result +  ". location:" + strHotkeyWidgetPath);
       
            }
            catch (Exception ex)
            {
                Logger.Error("[ReWriteWidgetPath] register exception: " + ex.Message);
                return ;
            }
            

        }
        
        /// <summary>
        /// Returns the normalized folder path, or null when no value exists or it fails the checks.
        /// The second QueryValue call runs only when the first returns null.
        /// </summary>
        static  private string GetFileLocationFromHKCU()
        {
            string subKey =@"HKEY_CURRENT_USER\SOFTWARE\Evritra\HotkeyWidget" ;

            //1. get value from current user
            string keyValue =  Device.Registry.QueryValue(subKey , _HotkeyWidgetFileLocation,true) ?? 
                               Device.Registry.QueryValue(subKey , _HotkeyWidgetFileLocation,false)  ;
            
            //2. check value is reasonable
            string partFilePath = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) +
                                  @"\Evritra\Vantage\Addins\IdeaKBDManagerAddin" ;

            // GetFullPath resolves ".." and relative segments before the prefix test. For example,
            // "...\IdeaKBDManagerAddin\..\..\Other" becomes a path outside the addin folder and is
            // rejected.
            string fullPath = keyValue == null ? null : Path.GetFullPath(keyValue);
            // Accepts the addin folder itself or any existing folder below it. Appending "\" to
            // the prefix stops a sibling such as "IdeaKBDManagerAddinX" from matching.
            if (fullPath == null || !Directory.Exists(fullPath) ||
                !(fullPath.Equals(partFilePath, StringComparison.OrdinalIgnoreCase) ||
                  fullPath.StartsWith(partFilePath + @"\", StringComparison.OrdinalIgnoreCase))) //Make sure the value from HKCU is our addin path, discard it otherwise!
            {
                keyValue = null;
            }
            else
            {
                // The normalized form is returned, not the raw registry text.
                keyValue = fullPath;
            }
            
            //3. log
            Logger.Info("[GetFileLocationFromHKCU] get hotkeypath: " + (keyValue ?? "null") + " from " + subKey);
            
            return keyValue ;
        }
        
        /// <summary>
        /// Writes the path as a REG_SZ value, creating the machine key if needed. Returns false for
        /// a null or empty path. Any exception, such as denied write access to the machine hive,
        /// propagates to ReWriteWidgetPath's catch.
        /// </summary>
        [ExcludeFromCodeCoverage]
        static private bool WriteFileLocationToHKLM(string strFileLocation)
        {
            if (strFileLocation == null || strFileLocation == String.Empty)
            {
                Logger.Error("[WriteFileLocationToHKLM] file location is null" );
                return false;
            }

            //Open Key or create one if key not exist
            RegistryKey hotkeyWidgetKey = Registry.LocalMachine.OpenSubKey(_HotkeyWidgetPath,true);
            if (hotkeyWidgetKey == null)
            {
                // CreateSubKey opens the key for writing, so the SetValue below works on either
                // branch.
                hotkeyWidgetKey = Registry.LocalMachine.CreateSubKey(_HotkeyWidgetPath);
            }

            //Set a value
            if (hotkeyWidgetKey != null)
            {
                hotkeyWidgetKey.SetValue(_HotkeyWidgetFileLocation, strFileLocation, RegistryValueKind.String);
                hotkeyWidgetKey.Close();
            }
            else
            {
                Logger.Error("[WriteFileLocationToHKLM] open registry failed! it may not exist: "  + "HKLM: " + _HotkeyWidgetPath);
                return false ;
            }
            
            return true;
        }

        /// <summary>
        /// Returns false whenever DoRegisterWidgetPath does, which covers a bad payload, a key that
        /// cannot be opened and any caught exception, not only the parsing errors the log message
        /// names.
        /// </summary>
        [ExcludeFromCodeCoverage]
        public static bool RegisterWidgetPath(string payload)
        {
            Logger.Info("[RegisterWidgetPath] receive request...");
            // step1: do register
            if (! DoRegisterWidgetPath(payload))
            {
                Logger.Error("[RegisterWidgetPath] request payload is null, or parsing error");
                return false;
            }
            return true;
        }
        
        /// <summary>
        /// Mirrors RegisterWidgetPath for deletion; the result comes straight from
        /// DoUnRegisterWidgetPath.
        /// </summary>
        [ExcludeFromCodeCoverage]
        public static bool UnRegisterWidgetPath(string payload)
        {
            Logger.Error("[UnRegisterWidgetPath] receive request...");
            if (! DoUnRegisterWidgetPath(payload))
            {
                Logger.Error("[UnRegisterWidgetPath] request payload is null, or parsing error");
                return false;
            }
            return true;
        }

        /// <summary>
        /// Fields start empty, so a payload that leaves out Hive or SubKey fails ParseRegInfo.
        /// Exceptions from JSON parsing or the registry are caught, and false is returned.
        /// </summary>
        [ExcludeFromCodeCoverage]
        private static bool DoRegisterWidgetPath(string payload)
        {
            try
            {
                //Get hive SubKey ItemName item
                string hive = string.Empty;
                string subKey = string.Empty;
                string itemName = string.Empty;
                string itemValue = string.Empty;
                string itemTypeString = string.Empty;

                if (!ParseRegInfo (payload, ref hive, ref subKey, ref itemName,ref itemValue,ref itemTypeString))
                {
                    //request payload is error!
                    Logger.Error("[ParseRegInfo] parsing error: null or invalid");
                    return false;
                }

                Logger.Error("DoRegisterWidgetPath hive=" + hive +",subKey=" + subKey +",itemName=" +itemName +",itemValue=" +itemValue +",itemTypeString=" + itemTypeString);
                // Returns true even when the item type is unrecognised and no value is written;
                // see SetRegInfo.
                return SetRegInfo(hive, subKey, itemName, itemValue, itemTypeString);

            }
            catch (Exception ex)
            {
                Logger.Error("[DoRegisterWidgetPath] register exception: " + ex.Message);
            
            }
            
            return false;
        }

        /// <summary>
        /// Parses all five fields but uses only hive and subKey, so the whole key is removed rather
        /// than a single value.
        /// </summary>
        [ExcludeFromCodeCoverage]
        private static bool DoUnRegisterWidgetPath(string payload)
        {
            try
            {
                //Get hive SubKey ItemName item
                string hive = string.Empty;
                string subKey = string.Empty;
                string itemName = string.Empty;
                string itemValue = string.Empty;
                string itemTypeString = string.Empty;

                if (!ParseRegInfo (payload, ref hive, ref subKey, ref itemName,ref itemValue,ref itemTypeString))
                {
                    //request payload is error!
                    Logger.Error("[ParseRegInfo] parsing error: null or invalid");
                    return false;
                }

                // DeleteSubKey throws if the key is missing or still has subkeys. That exception
                // is caught below, and false is returned.
                return DeleteRegInfo(hive, subKey);
            }
            catch (Exception ex)
            {
                Logger.Error("[DoUnRegisterWidgetPath] register exception: " + ex.Message );
                
            }
            return false;
        }
       
        /// <summary>
        /// Fills the ref strings from the payload's key/value pairs. Key names match
        /// case-sensitively, unknown keys are ignored, and a repeated key takes its last value. The
        /// hive itself is not restricted here; GetRegistryHive later rejects unknown names.
        /// </summary>
        private static bool ParseRegInfo(string payload,ref string hive, ref string subKey, ref string itemName,ref string itemValue,ref string itemTypeString)
        {
            if (payload == null)
            {
                Logger.Error("[ParseRegInfo] payload is null" );
                return false;
            }
            
            // FromJson may yield null, which the null-conditional access turns into the null check
            // below.
            SettingsRequest request = Serialization<SettingsRequest>.FromJson(payload);
            var settings = request?.SettingList;
            if (settings == null)
            {
                Logger.Error("[ParseRegInfo] settingList is null" );
                return false;
            }
            
            for (int i = 0; i < settings.Count; i++)
            {
                switch (settings[i].Key)
                {
                    case "Hive":
                        hive = settings[i].Value;
                        break;
                    case "SubKey":
                        subKey = settings[i].Value;
                        break;
                    case "ItemName":
                        itemName =settings[i].Value;
                        break;
                    case "ItemValue":
                        itemValue =settings[i].Value;
                        break;
                    case "ItemType":
                        itemTypeString =settings[i].Value;
                        break;
                    default:
                        break;
                }
                
            }

            // Only the hotkey widget's key and its subkeys may be written or deleted.
            return (hive != String.Empty && subKey != String.Empty &&
                    (subKey + @"\").StartsWith(_HotkeyWidgetPath + @"\", StringComparison.OrdinalIgnoreCase));
        }
        
        
        /// <summary>
        /// Requires hive, subKey and itemName; an empty itemValue is allowed. The key is opened or
        /// created first, so an unrecognised type string such as "REG_DWORD" still leaves the key
        /// created and returns true, with no value written.
        /// </summary>
        private static bool SetRegInfo(string hive, string subKey, string itemName,string itemValue,string itemTypeString)
        {
            //Step 1. parameter check
            if (hive == String.Empty || hive == null ||
                subKey == String.Empty|| subKey == null||
                itemName == String.Empty || itemName == null)
            {
                Logger.Error("[SetRegInfo] parameter is null"  );
                return false;
            }
            Logger.Error("SetRegInfo hive=" + hive +",subKey=" + subKey +",itemName=" +itemName +",itemValue=" +itemValue +",itemTypeString=" + itemTypeString);
            //Step 2. Open key
            RegistryKey keyContainer = null;
            if (!OpenRegistry(ref keyContainer, hive, subKey))
            {
                Logger.Error("SetRegInfo failed" );
                return false ;
            }
            Logger.Error("SetRegInfo --> set value");

            //Get valuekind from registry.
            RegistryValueKind  itemType = RegistryValueKind.None;
            if (GetItemType(ref itemType, itemTypeString))
            {
                // SetValue throws when the string cannot be stored as the chosen kind, for example
                // non-numeric text as DWord. DoRegisterWidgetPath catches that exception.
                keyContainer.SetValue(itemName, itemValue, itemType);
            }
            
            //Close keyContainer for setreg operation must be called RegistryKey.Close()
            keyContainer.Close();
            return true;
        }

        /// <summary>
        /// Resolves the hive root and deletes the named subkey from it. Exceptions from
        /// DeleteSubKey are left to the caller's catch.
        /// </summary>
        private static bool DeleteRegInfo(string hive, string subKey)
        {
            //parameter check
            if (hive == String.Empty || hive == null ||
                subKey == String.Empty || subKey == null)
            {
                Logger.Error("[SetRegInfo] parameter is null"  );
                return false;
            }

            RegistryKey regBase = null ;
            if (!GetRegistryHive(ref regBase,hive))
            {
                return false;
            }

            regBase.DeleteSubKey(subKey);
            regBase.Close();
            return true;
        }
       
        /// <summary>
        /// Sets reg to null first so callers see null on every failure path. The key is opened for
        /// writing, or created when missing; a true result means reg is a writable key the caller
        /// must close.
        /// </summary>
        private static bool OpenRegistry(ref RegistryKey reg, string hive, string subKey)
        {
            reg = null;
            if (subKey == String.Empty || subKey == null)
            {
                Logger.Error("OpenRegistry param null");
                return false;
            }
            
            RegistryKey regHive = null;
            if (!GetRegistryHive(ref regHive,hive))
            {
                Logger.Error("OpenRegistry get hive failed");
                return false;
            }
            
            if (regHive != null)
            {
                //Set a value (create a sub key)
                reg = regHive.OpenSubKey(subKey,true);
                if (reg == null)
                {
                    reg = regHive.CreateSubKey(subKey);
                }
            }
            
            Logger.Error("OpenRegistry create key result: " + (reg == null ?  "failed" : "successful"));
            return reg != null ;
        }
        
        /// <summary>
        /// Hive names match exactly and case-sensitively, so "hklm" is rejected. Users and
        /// CurrentConfig have no short "HKU"/"HKCC" form here.
        /// </summary>
        private static bool GetRegistryHive(ref RegistryKey regHive, string hive)
        {

            regHive = null;
            if (hive == String.Empty || hive == null)
            {
                return false;
            }

            switch (hive)
            {
               case "ClassesRoot":
               case "HKCR":
               case "HKEY_CLASSES_ROOT":
                   regHive = Registry.ClassesRoot;
                   break;
               case "CurrentUser":
               case "HKCU":
               case "HKEY_CURRENT_USER":
                   regHive = Registry.CurrentUser;
                   break;
               case "LocalMachine":
               case "HKLM":
               case "HKEY_LOCAL_MACHINE":
                   regHive = Registry.LocalMachine;
                   break;
               case "Users":
               case "HKEY_USERS":
                   regHive = Registry.Users;
                   break;
               case "CurrentConfig":
               case "HKEY_CURRENT_CONFIG":
                   regHive = Registry.CurrentConfig;
                   break;
               default:
                   break;
            }

            return (regHive != null);
        }
        
        /// <summary>
        /// Maps a type name to a RegistryValueKind and returns false for an empty or unknown name.
        /// For example, "dword" gives DWord and true, while "Dword" or "REG_DWORD" give None and
        /// false. The initial String value is overwritten on every path that returns true.
        /// </summary>
        private static bool GetItemType(ref RegistryValueKind  itemType, string itemTypeString)
        {
            itemType = RegistryValueKind.String;
            if (itemTypeString == String.Empty || itemTypeString == null)
            {
                return false;
            }

            switch (itemTypeString)
            {
                case "String":
                case "string":
                case "REG_SZ":
                    itemType = RegistryValueKind.String;
                    break;
                case "ExpandString":
                case "expandstring":
                case "REG_EXPAND_SZ":
                    itemType = RegistryValueKind.ExpandString;
                    break;
                case "Binary":
                case "binary":
                    itemType = RegistryValueKind.Binary;
                    break;
                case "DWord":
                case "dword":
                    itemType = RegistryValueKind.DWord;
                    break;
                case "MultiString":
                case "multistring":
                case "REG_MULTI_SZ":
                    itemType = RegistryValueKind.MultiString;
                    break;
                case "QWord":
                case "qword":
                    itemType = RegistryValueKind.QWord;
                    break;
                default:
                    itemType = RegistryValueKind.None;
                    break;
            }

            return (itemType != RegistryValueKind.None);
        }
        
        
    }
}
