/*
 * Keeps the per-user settings for user-defined keyboard keys in a current-user registry node, with
 * one subkey per key type holding an Action value, a Parameter value and the last value saved for
 * each action kind. A lazily created singleton reads feature support from the machine registry and
 * a default URL from cloud settings when it is first built. GetUserDefinedKeyPayload turns every
 * key type into a response payload, and the Set methods write requests back. Launch-app-file
 * requests open a file or app selector dialog, reject a path that is already stored, and save each
 * new file under a GUID subkey with its security data.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using Windows.Data.Json;
using Evritra.VantageService.Utilities;
using Evritra.VantageService.Utilities.Addin;
using Evritra.VantageService.Utilities.DeviceInformation;
using Evritra.VantageService.Utilities.RegistryInformation;
using IdeaKBDManagerAddin.Entry.Utils;
using Microsoft.Win32;

namespace IdeaKBDManagerAddin.Entry.Agents
{
    using PayloadTypes.UserDefinedKey;

    class UserDefinedKeyAgent
    {
        #region Util
        /// <summary>
        /// Feature-support flag sent with every response payload; InitRegConfig sets it to "0"
        /// first and replaces it only with the machine's SupportCustomizeKeyVer value, and
        /// UpdateUDKFileRegistry parses it as an integer where any value above zero enables the
        /// DPAPI consent path.
        /// </summary>
        private string Support { get; set; } = string.Empty;
        /// <summary>
        /// Selection kinds used in two ways: as the SELECT_APPLICATION_METHOD request value ("0"
        /// opens the file dialog, "1" the app selector) and as the stored file type reported per
        /// file ("1" for shortcuts or validated apps, "0" otherwise).
        /// </summary>
        private static string FileTypeValue = "0";
        private static string AppTypeValue = "1";
        private static string LinkFileTypeExt = @".lnk";
        private static string KeyNodeUserDefined = @"UserDefinedKey";
        private static string KeySupportCustomize = @"SupportCustomizeKeyVer";
        private static string KeyFeatureCapability = @"FeatureCapability";
        private static string KeyDefaultUrl = @"DEFAULT_URL";
        private static string KeyAction = @"Action";
        private static string KeyParameter = "Parameter";
        private static string KeyDisplayName = "DisplayName";
        private static string KeyFullName = "FullName";
        private static string KeyValidationType = "ValidationType";
        private static string KeyFilePath = "FilePath";
        private static string KeyLaunchAppFile = "LaunchAppFile";
        /// <summary>
        /// Machine-wide service node; its UtilityVersion value decides whether the Capbility subkey
        /// below it is read for support.
        /// </summary>
        private static string NodeFnAndFunctionRegistry = @"SYSTEM\CurrentControlSet\Services\EvritraFnAndFunctionKeys";
        private static string NodeCapbilityRegistry = @"SYSTEM\CurrentControlSet\Services\" + @"EvritraFnAndFunctionKeys\Capbility";
        private static string NodeEvritraSettingsKBDMgr = @"SOFTWARE\Evritra\Evritra Settings KBDMgr";
        /// <summary>
        /// Root of all per-user key settings, under HKEY_CURRENT_USER; each subkey name under it is
        /// a key type, which holds Action, Parameter, OPEN_WEB, SEND_KEY_SEQUENCE, INPUT_TEXT and a
        /// LaunchAppFile subtree.
        /// </summary>
        private static string NodeUserDefinedKey = NodeEvritraSettingsKBDMgr + @"\" + KeyNodeUserDefined;
        /// <summary>
        /// Fallback URL from cloud settings; stays empty when the cloud entry is missing or cannot
        /// be parsed, so every fallback to it then yields an empty string.
        /// </summary>
        private string DefaultUrl { get; set; } = string.Empty;
        /// <summary>
        /// Result of the last dialog selection: a new file's display name and GUID, the GUID of an
        /// existing entry with the same path, or empty strings after a cancel.
        /// </summary>
        private SelectFileInfo LaunchFileInfo { get; set; } = new SelectFileInfo();

        /// <summary>
        /// Registry setup runs before the cloud settings load, so DefaultUrl is still empty while
        /// InitRegConfig runs; the constructor is private so that only Instance creates the object.
        /// </summary>
        private UserDefinedKeyAgent()
        {
            InitRegConfig();
            InitCloudSettings();
        }

        /// <summary>
        /// Sets per-monitor DPI awareness and WinForms visual styles once per instance;
        /// IsInitAppSelectorDlg blocks repeat calls, and a failure resets it so a later call tries
        /// again.
        /// </summary>
        public void InitForAppSelectorDlg()
        {
            try
            {
                if (IsInitAppSelectorDlg)
                {
                    return;
                }
                NativeMethods.SetProcessDpiAwareness(NativeMethodEnums.PROCESS_DPI_AWARENESS.Process_Per_Monitor_DPI_Aware);
                System.Windows.Forms.Application.EnableVisualStyles();
                System.Windows.Forms.Application.SetCompatibleTextRenderingDefault(false);
                IsInitAppSelectorDlg = true;
            }
            catch (Exception)
            {
                IsInitAppSelectorDlg = false;
            }
        }

        /// <summary>
        /// Looks up the process by id and kills it; any exception, such as an unknown id or an
        /// exited process, is swallowed.
        /// </summary>
        private bool EndSpecialKeyMonitor(int processId)
        {
            bool result = false;
            try
            {
                var proc = Process.GetProcessById(processId);
                if (proc != null)
                {
                    proc.Kill();
                }
            }
            catch (Exception)
            {
                result = false;
            }
            return result;
        }

        /// <summary>
        /// Lists the stored launch files for one key type by walking the subkeys of
        /// UserDefinedKey\&lt;type&gt;\LaunchAppFile; each subkey name is the file id and becomes
        /// FileSetting.Key, while Value holds the display name or, with displayName false, the file
        /// path. Entries that GetRegFileInfo cannot read are skipped, so the method returns true
        /// even when the list stays empty, and false only when the node is missing or a read fails.
        /// </summary>
        private bool GetLaunchAppFileSettings(string type, ref List<FileSetting> fileSettings, bool displayName = true)
        {
            RegistryKey baseRegistryKey = null;
            RegistryKey appRegistryKey = null;
            try
            {
                baseRegistryKey = RegistryKey.OpenBaseKey(RegistryHive.CurrentUser, RegistryView.Registry64);
                if (baseRegistryKey == null)
                {
                    return false;
                }
                var regPathLaunchAppFile = NodeUserDefinedKey + @"\" + type + @"\" + KeyLaunchAppFile;
                appRegistryKey = baseRegistryKey.OpenSubKey(regPathLaunchAppFile);
                if (appRegistryKey == null)
                {
                    baseRegistryKey.Close();
                    return false;
                }
                foreach (var subKeyName in appRegistryKey.GetSubKeyNames())
                {
                    string fileDisplayName = string.Empty;
                    string filePath = string.Empty;
                    string fileType = string.Empty;
                    var regPathFileInfo = regPathLaunchAppFile + @"\" + subKeyName;
                    // Each entry is read through its own registry open in GetRegFileInfo, with the
                    // full path built from the parent path and the subkey name.
                    if (GetRegFileInfo(regPathFileInfo, ref fileDisplayName, ref filePath, ref fileType))
                    {
                        var item = new FileSetting();
                        item.Key = subKeyName;
                        if (displayName)
                        {
                            item.Value = fileDisplayName;
                        }
                        else
                        {
                            item.Value = filePath;
                        }
                        item.Type = fileType;
                        fileSettings.Add(item);
                    }
                }
                appRegistryKey.Close();
                baseRegistryKey.Close();
                return true;
            }
            catch (Exception)
            {
                appRegistryKey?.Close();
                baseRegistryKey?.Close();
                return false;
            }
        }

        /// <summary>
        /// Reads DisplayName, FilePath and ValidationType from one file entry and derives the file
        /// type. A missing DisplayName or FilePath makes ToString throw, which is caught and
        /// returns false. Convert.ToInt32 turns a missing ValidationType into 0, which counts as a
        /// plain file. Example: ValidationType 0 with path "C:\x\tool.lnk" gives type "1"; the same
        /// path ending ".LNK" gives "0", because the extension check is case-sensitive; any
        /// non-zero ValidationType gives "1".
        /// </summary>
        private bool GetRegFileInfo(string regPathFileInfo, ref string fileDisplayName, ref string filePath, ref string fileType)
        {
            RegistryKey baseRegistryKey = null;
            RegistryKey appRegistryKey = null;
            try
            {
                baseRegistryKey = RegistryKey.OpenBaseKey(RegistryHive.CurrentUser, RegistryView.Registry64);
                if (baseRegistryKey == null)
                {
                    return false;
                }

                appRegistryKey = baseRegistryKey.OpenSubKey(regPathFileInfo);
                if (appRegistryKey == null)
                {
                    baseRegistryKey.Close();
                    return false;
                }

                string extension = string.Empty;
                string fileTypeTemp = string.Empty;
                fileDisplayName = appRegistryKey.GetValue(KeyDisplayName).ToString();
                filePath = appRegistryKey.GetValue(KeyFilePath).ToString();
                if (Convert.ToInt32(appRegistryKey.GetValue(KeyValidationType)) == 0)
                {
                    fileTypeTemp = FileTypeValue;
                    extension = Path.GetExtension(filePath);
                    if (!string.IsNullOrEmpty(extension) && extension.Equals(LinkFileTypeExt))
                    {
                        fileTypeTemp = AppTypeValue;
                    }
                }
                else
                {
                    fileTypeTemp = AppTypeValue;
                }

                if (!string.IsNullOrEmpty(fileTypeTemp))
                {
                    fileType = fileTypeTemp;
                }

                appRegistryKey.Close();
                baseRegistryKey.Close();
                if (string.IsNullOrEmpty(fileDisplayName) && string.IsNullOrEmpty(filePath) && string.IsNullOrEmpty(fileType))
                {
                    return false;
                }
                return true;
            }
            catch (Exception)
            {
                appRegistryKey?.Close();
                baseRegistryKey?.Close();
                return false;
            }
        }

        /// <summary>
        /// Reads one key type's stored values into the ref arguments and leaves an argument
        /// unchanged when its value is absent, except that the web address falls back to
        /// DefaultUrl. SEND_KEY_SEQUENCE must be a binary value: the cast to byte[] throws on any
        /// other type, which returns false. BitConverter.ToString renders bytes 0x41 and 0x42 as
        /// "41-42", the form GetVirtualKeySeqence parses.
        /// </summary>
        private bool GeUserDefinedKeySettings(string nodeUdkType, ref int iActionType, ref string strOpenWeb, ref string strSequence, ref string strInputText)
        {
            RegistryKey baseRegistryKey = null;
            RegistryKey appRegistryKey = null;
            try
            {
                baseRegistryKey = RegistryKey.OpenBaseKey(RegistryHive.CurrentUser, RegistryView.Registry64);
                if (baseRegistryKey == null)
                {
                    return false;
                }

                appRegistryKey = baseRegistryKey.OpenSubKey(nodeUdkType);
                if (appRegistryKey == null)
                {
                    baseRegistryKey.Close();
                    return false;
                }

                var regValueAction = appRegistryKey.GetValue(KeyAction);
                if (regValueAction != null)
                {
                    iActionType = Convert.ToInt32(regValueAction);
                }
                var regValueOpenWeb = appRegistryKey.GetValue("OPEN_WEB");
                if (regValueOpenWeb != null)
                {
                    strOpenWeb = Convert.ToString(regValueOpenWeb);
                }
                else
                {
                    strOpenWeb = DefaultUrl;
                }
                var regValueSequence = appRegistryKey.GetValue("SEND_KEY_SEQUENCE");
                if (regValueSequence != null)
                {
                    strSequence = BitConverter.ToString((byte[])regValueSequence);
                }
                var regValueInputText = appRegistryKey.GetValue("INPUT_TEXT");
                if (regValueInputText != null)
                {
                    strInputText = Convert.ToString(regValueInputText);
                }

                appRegistryKey.Close();
                baseRegistryKey.Close();
                return true;
            }
            catch (Exception)
            {
                appRegistryKey?.Close();
                baseRegistryKey?.Close();
                return false;
            }
        }
        #endregion

        #region static
        /// <summary>
        /// Double-checked singleton: volatile makes sure the reference written inside the lock is
        /// seen by threads that read it without locking.
        /// </summary>
        private static volatile UserDefinedKeyAgent instance;
        private static object syncRoot = new Object();
        #endregion

        #region Property
        /// <summary>
        /// Records whether InitForAppSelectorDlg has already finished its process-wide WinForms
        /// setup.
        /// </summary>
        private bool IsInitAppSelectorDlg { get; set; }
        public static UserDefinedKeyAgent Instance
        {
            get
            {
                if (instance == null)
                {
                    lock (syncRoot)
                    {
                        if (instance == null)
                        {
                            instance = new UserDefinedKeyAgent();
                        }
                    }
                }
                return instance;
            }
        }

        /// <summary>
        /// Shows the dialog for the requested kind and applies the result to the singleton's stored
        /// files. A requestType other than "0" or "1" leaves the result as None and so ends up in
        /// the cancel branch. This method runs on a separate STA thread for the file dialog, so it
        /// reaches state through Instance rather than through an instance method.
        /// </summary>
        private static void InvokeFileOrAppSelectorDialogProc(string requestType, string udkType, string udkActionType, string styleMode = "")
        {
            DialogInvoker invoker = new DialogInvoker();
            System.Windows.Forms.DialogResult result = System.Windows.Forms.DialogResult.None;
            if (requestType == FileTypeValue)
            {
                result = invoker.InvokeFileOpenDialog();
            }
            else if (requestType == AppTypeValue)
            {
                result = invoker.InvokeAppSelectorDialog(styleMode);
            }

            if (result != System.Windows.Forms.DialogResult.OK)
            {
                //app selector dlg cancel, reset to file attribute information
                Instance.ResetLaunchFileInfo();
                return;
            }

            // A path that is already stored under this key type is not added again; LaunchFileInfo
            // gets the existing entry's id instead, with an empty name and path.
            var selectFileInfo = invoker.GetSelectedFileInfo();
            //same path file is exist, reset to file attribute information
            var fileId = string.Empty;
            if (Instance.IsLaunchAppFileExist(udkType, selectFileInfo.FilePath, ref fileId))
            {
                Instance.ResetLaunchFileInfo(fileId);
                return;
            }

            // Only a new path reaches here; it is saved under a freshly generated GUID subkey.
            Instance.UpdateLaunchAppFileSettings(udkType, selectFileInfo);
        }
        #endregion

        #region unblock func
        /// <summary>
        /// Builds the response from the registry, with Support always filled in. Each key type
        /// subkey becomes one SettingItem with pairs for the type, the action number, the web
        /// address, a DEFAULT_URL flag, the key sequence and the input text, plus its launch files
        /// when they can be read. Key types whose values cannot be read are left out entirely. Any
        /// exception ends the loop and returns the items built so far.
        /// </summary>
        public UserDefinedKeyResponsePayload GetUserDefinedKeyPayload()
        {
            var payload = new UserDefinedKeyResponsePayload();
            payload.Support = Support;
            RegistryKey baseRegistryKey = null;
            RegistryKey appRegistryKey = null;
            try
            {
                baseRegistryKey = RegistryKey.OpenBaseKey(RegistryHive.CurrentUser, RegistryView.Registry64);
                if (baseRegistryKey == null)
                {
                    return payload;
                }

                appRegistryKey = baseRegistryKey.OpenSubKey(NodeUserDefinedKey);
                if (appRegistryKey == null)
                {
                    baseRegistryKey.Close();
                    return payload;
                }
                // With no key types stored yet, one item with only an OPEN_WEB pair set to
                // DefaultUrl is returned, so the caller still gets the default address.
                if (appRegistryKey.SubKeyCount == 0)
                {
                    var setting = new PayloadTypes.UserDefinedKey.SettingItem();
                    var settingItem = new PayloadTypes.UserDefinedKey.SettingPair();
                    settingItem.Key = UserDefinedKeyActionEnum.OPEN_WEB.ToString();
                    settingItem.Value = DefaultUrl;
                    setting.Settings.Add(settingItem);
                    payload.SettingList.Add(setting);
                }
                foreach (var subKeyName in appRegistryKey.GetSubKeyNames())
                {
                    var setting = new PayloadTypes.UserDefinedKey.SettingItem();
                    var settingItem = new PayloadTypes.UserDefinedKey.SettingPair();
                    settingItem.Key = "UserDefinedKeyType";
                    settingItem.Value = subKeyName;
                    setting.Settings.Add(settingItem);

                    var nodeUdkType = NodeUserDefinedKey + @"\" + subKeyName;
                    // int.MaxValue stays as the reported action type when the key type has no
                    // Action value.
                    int iActionType = int.MaxValue;
                    string strOpenWeb = string.Empty;
                    string strSequence = string.Empty;
                    string strInputText = string.Empty;
                    if (GeUserDefinedKeySettings(nodeUdkType, ref iActionType, ref strOpenWeb, ref strSequence, ref strInputText))
                    {
                        var settingItemAction = new PayloadTypes.UserDefinedKey.SettingPair();
                        settingItemAction.Key = "UserDefinedKeyActionType";
                        settingItemAction.Value = iActionType.ToString();
                        setting.Settings.Add(settingItemAction);

                        var settingItemOpenWeb = new PayloadTypes.UserDefinedKey.SettingPair();
                        settingItemOpenWeb.Key = UserDefinedKeyActionEnum.OPEN_WEB.ToString();
                        settingItemOpenWeb.Value = strOpenWeb;
                        setting.Settings.Add(settingItemOpenWeb);

                        var settingItemUrl = new PayloadTypes.UserDefinedKey.SettingPair();
                        settingItemUrl.Key = KeyDefaultUrl;
                        settingItemUrl.Value = "0";
                        if (String.Compare(strOpenWeb, DefaultUrl, true) == 0)
                        {
                            settingItemUrl.Value = "1";
                        }
                        setting.Settings.Add(settingItemUrl);

                        var settingItemSendKeySequence = new PayloadTypes.UserDefinedKey.SettingPair();
                        settingItemSendKeySequence.Key = UserDefinedKeyActionEnum.SEND_KEY_SEQUENCE.ToString();
                        // Converts the hex dump "41-42" into the decimal list "65 66" that
                        // requests send back and GetVirtualKeyByteList parses.
                        settingItemSendKeySequence.Value = GetVirtualKeySeqence(strSequence);
                        setting.Settings.Add(settingItemSendKeySequence);

                        var settingItemInputText = new PayloadTypes.UserDefinedKey.SettingPair();
                        settingItemInputText.Key = UserDefinedKeyActionEnum.INPUT_TEXT.ToString();
                        settingItemInputText.Value = strInputText;
                        setting.Settings.Add(settingItemInputText);

                        // Files are attached after the item is added to the list; the item is
                        // shared by reference, so the payload still gets them.
                        payload.SettingList.Add(setting);
                        var filesSettings = new List<FileSetting>();
                        if (GetLaunchAppFileSettings(subKeyName, ref filesSettings))
                        {
                            setting.Files = filesSettings;
                        }
                    }
                }
                appRegistryKey.Close();
                baseRegistryKey.Close();
            }
            catch (Exception)
            {
                appRegistryKey?.Close();
                baseRegistryKey?.Close();
            }
            return payload;
        }

        /// <summary>
        /// Rejects a missing or empty settings list before SetActionChange, which switches the
        /// action without taking new parameter data.
        /// </summary>
        private bool SetUserDefinedKeyActionChange(PayloadTypes.UserDefinedKey.SettingItem settingItem)
        {
            if (settingItem == null || settingItem.Settings == null || settingItem.Settings.Count == 0)
            {
                return false;
            }
            return SetActionChange(settingItem);
        }

        private bool SetUserDefinedKey(PayloadTypes.UserDefinedKey.SettingItem settingItem)
        {
            if (settingItem == null || settingItem.Settings == null || settingItem.Settings.Count == 0)
            {
                return false;
            }
            return SetActionAndParameter(settingItem);
        }

        /// <summary>
        /// Writes each requested item on its own; results for single items are ignored, so true
        /// only means the payload and its list were present.
        /// </summary>
        public bool SetUserDefinedKeyPayload(UserDefinedKeyRequestPayload payload)
        {
            if (payload == null || payload.SettingList == null)
            {
                return false;
            }

            foreach (var item in payload.SettingList)
            {
                SetUserDefinedKey(item);
            }
            return true;
        }

        public bool SetUserDefinedKeyActionChangePayload(UserDefinedKeyRequestPayload payload)
        {
            if (payload == null || payload.SettingList == null)
            {
                return false;
            }

            foreach (var item in payload.SettingList)
            {
                SetUserDefinedKeyActionChange(item);
            }
            return true;
        }

        public void Uninstall()
        {
            DeleteUserDefinedKey();
        }

        /// <summary>
        /// Clears the last selection; a null or empty id is stored as an empty string so FileID is
        /// never null afterwards.
        /// </summary>
        private void ResetLaunchFileInfo(string fileId = null)
        {
            LaunchFileInfo.DisplayName = string.Empty;
            LaunchFileInfo.FileID = fileId;
            if (string.IsNullOrEmpty(LaunchFileInfo.FileID))
            {
                LaunchFileInfo.FileID = string.Empty;
            }
            LaunchFileInfo.FilePath = string.Empty;
        }

        /// <summary>
        /// Switches a key type to another action and copies that action's last saved value into
        /// Parameter: OPEN_WEB falls back to DefaultUrl, SEND_KEY_SEQUENCE to an empty byte array
        /// and INPUT_TEXT to an empty string. For LAUNCH_APP_FILE only Action is written. A
        /// non-numeric action type makes Convert.ToInt32 throw, which returns false.
        /// </summary>
        private bool SetActionChange(PayloadTypes.UserDefinedKey.SettingItem settingItem)
        {
            RegistryKey appRegistryKey = null;
            try
            {
                var udkTypeSetting = settingItem.Settings?.Find(x => x.Key == "UserDefinedKeyType");
                var udkActionTypeSetting = settingItem.Settings?.Find(x => x.Key == "UserDefinedKeyActionType");
                if (udkTypeSetting == null || udkActionTypeSetting == null)
                {
                    return false;
                }

                var value = Convert.ToInt32(udkActionTypeSetting.Value);
                var actionType = (UserDefinedKeyActionEnum)value;
                LogUtil.Logger.Info($"actionType: {actionType.ToString()} actionType.value: {value.ToString()}");
                // CreateSubKey opens the key type node, creating it when missing, so a switch can
                // start a new key type.
                appRegistryKey = Microsoft.Win32.Registry.CurrentUser.CreateSubKey(NodeUserDefinedKey + @"\" + udkTypeSetting.Value);
                if (appRegistryKey == null)
                {
                    return false;
                }
                appRegistryKey.SetValue(KeyAction, value);
                if (actionType != UserDefinedKeyActionEnum.LAUNCH_APP_FILE)
                {
                    if (actionType == UserDefinedKeyActionEnum.OPEN_WEB)
                    {
                        // Direct casts to string throw when the stored value has another registry
                        // type, which ends in the catch and returns false.
                        string strValueOpenWeb = (string)appRegistryKey.GetValue("OPEN_WEB");
                        if (strValueOpenWeb != null)
                        {
                            appRegistryKey.SetValue(KeyParameter, strValueOpenWeb);
                        }
                        else
                        {
                            appRegistryKey.SetValue(KeyParameter, DefaultUrl);
                        }
                    }
                    else if (actionType == UserDefinedKeyActionEnum.SEND_KEY_SEQUENCE)
                    {
                        var regValueSequence = appRegistryKey.GetValue("SEND_KEY_SEQUENCE");
                        if (regValueSequence != null)
                        {
                            appRegistryKey.SetValue(KeyParameter, regValueSequence);
                        }
                        else
                        {
                            List<byte> virtualKeyByteList = new List<byte>();
                            appRegistryKey.SetValue(KeyParameter, virtualKeyByteList.ToArray());
                        }
                    }
                    else if (actionType == UserDefinedKeyActionEnum.INPUT_TEXT)
                    {
                        string strValueInputText = (string)appRegistryKey.GetValue("INPUT_TEXT");
                        if (strValueInputText != null)
                        {
                            appRegistryKey.SetValue(KeyParameter, strValueInputText);
                        }
                        else
                        {
                            appRegistryKey.SetValue(KeyParameter, "");
                        }
                    }
                }
                appRegistryKey.Close();
                return true;
            }
            catch (Exception)
            {
                appRegistryKey?.Close();
                return false;
            }
        }

        /// <summary>
        /// Saves a full action with its parameter. For LAUNCH_APP_FILE it first deletes the listed
        /// files when DELETE_APPLICATION_METHOD is present, then runs the selector named by
        /// SELECT_APPLICATION_METHOD. For the other action kinds the per-action value, Parameter
        /// and Action are written together, and only when the request holds that action's value. A
        /// request without the matching value leaves the registry unchanged and still returns true.
        /// </summary>
        private bool SetActionAndParameter(PayloadTypes.UserDefinedKey.SettingItem settingItem)
        {
            RegistryKey appRegistryKey = null;
            try
            {
                if (settingItem == null)
                {
                    return false;
                }

                var udkType = settingItem.Settings?.Find(x => x.Key == "UserDefinedKeyType");
                var udkActionType = settingItem.Settings?.Find(x => x.Key == "UserDefinedKeyActionType");
                if (udkType == null || udkActionType == null)
                {
                    return false;
                }
                var value = Convert.ToInt32(udkActionType.Value);
                var actionType = (UserDefinedKeyActionEnum)value;
                LogUtil.Logger.Info($"actionType: {actionType.ToString()} actionType.value: {value.ToString()}");
                appRegistryKey = Microsoft.Win32.Registry.CurrentUser.CreateSubKey(NodeUserDefinedKey + @"\" + udkType.Value);
                if (appRegistryKey == null)
                {
                    return false;
                }
                if (actionType == UserDefinedKeyActionEnum.LAUNCH_APP_FILE)
                {
                    // Records the last launch-app-file request for the type and action in
                    // CurrentUDKType and CurrentActionType.
                    CurrentActionType = udkActionType.Value;
                    CurrentUDKType = udkType.Value;
                    var deleteApplicationMethod = settingItem.Settings?.Find(x => x.Key == "DELETE_APPLICATION_METHOD");
                    if (deleteApplicationMethod != null && settingItem.Files != null)
                    {
                        DeleteLaunchAppFiles(udkType.Value, settingItem.Files);
                    }
                    var selectApplicationMethod = settingItem.Settings?.Find(x => x.Key == "SELECT_APPLICATION_METHOD");
                    if (selectApplicationMethod?.Value == FileTypeValue)
                    {
                        // The file dialog runs on its own STA thread, because WinForms common
                        // dialogs need a single-threaded apartment; Join blocks until the user
                        // closes it, so Action is written only after the selection is stored.
                        var runSelectFileDlg = new Thread(new ThreadStart(() => { InvokeFileOrAppSelectorDialogProc(FileTypeValue, udkType.Value, udkActionType.Value); }));
                        runSelectFileDlg.SetApartmentState(ApartmentState.STA);
                        runSelectFileDlg.Start();
                        runSelectFileDlg.Join();
                    }
                    else if (selectApplicationMethod?.Value == AppTypeValue)
                    {
                        var styleMode = settingItem.Settings?.Find(x => x.Key == "Style_Mode");
                        // The app selector runs on the calling thread and receives the optional
                        // Style_Mode value, which may be null.
                        InvokeFileOrAppSelectorDialogProc(AppTypeValue, udkType.Value, udkActionType.Value, styleMode?.Value);
                    }

                    // Action is written for launch requests whether the selection was made,
                    // cancelled or matched an existing file.
                    appRegistryKey.SetValue(KeyAction, value);
                }
                else if (actionType == UserDefinedKeyActionEnum.OPEN_WEB)
                {
                    var openWeb = settingItem.Settings?.Find(x => x.Key == "OPEN_WEB");
                    if (openWeb != null)
                    {
                        string url = openWeb.Value;
                        // An empty or missing URL is stored as DefaultUrl, which is itself empty
                        // when no cloud default was loaded.
                        if (string.IsNullOrEmpty(url))
                        {
                            url = DefaultUrl;
                        }
                        appRegistryKey.SetValue("OPEN_WEB", url);
                        appRegistryKey.SetValue(KeyParameter, url);
                        appRegistryKey.SetValue(KeyAction, value);
                    }
                }
                else if (actionType == UserDefinedKeyActionEnum.SEND_KEY_SEQUENCE)
                {
                    var sequence = settingItem.Settings?.Find(x => x.Key == "SEND_KEY_SEQUENCE");
                    if (sequence != null)
                    {
                        string keySequence = sequence.Value;
                        // The decimal list is reduced to one byte per key, e.g. "65 66" becomes
                        // {0x41, 0x42}, and stored in both SEND_KEY_SEQUENCE and Parameter.
                        var virtualKeyByteList = GetVirtualKeyByteList(keySequence);
                        appRegistryKey.SetValue("SEND_KEY_SEQUENCE", virtualKeyByteList.ToArray());
                        appRegistryKey.SetValue(KeyParameter, virtualKeyByteList.ToArray());
                        appRegistryKey.SetValue(KeyAction, value);
                    }
                }
                else if (actionType == UserDefinedKeyActionEnum.INPUT_TEXT)
                {
                    var inputText = settingItem.Settings?.Find(x => x.Key == "INPUT_TEXT");
                    if (inputText != null)
                    {
                        string strInputText = inputText.Value;
                        appRegistryKey.SetValue("INPUT_TEXT", strInputText);
                        appRegistryKey.SetValue(KeyParameter, strInputText);
                        appRegistryKey.SetValue(KeyAction, value);
                    }
                }
                appRegistryKey.Close();
                return true;
            }
            catch (Exception)
            {
                appRegistryKey?.Close();
                return false;
            }
        }

        /// <summary>
        /// Stores a newly selected file under UserDefinedKey\&lt;type&gt;\LaunchAppFile\{guid};
        /// GUID format "B" adds braces. LaunchFileInfo changes only when the registry write
        /// succeeds, but true is returned either way unless an exception escapes.
        /// </summary>
        private bool UpdateLaunchAppFileSettings(string type, SelectFileInfo selectFileInfo)
        {
            try
            {
                var fileId = Guid.NewGuid().ToString("B");
                var regPathFileInfo = NodeUserDefinedKey + @"\" + type + @"\" + KeyLaunchAppFile + @"\" + fileId;
                if (UpdateUDKFileRegistry(regPathFileInfo, selectFileInfo))
                {
                    LaunchFileInfo.DisplayName = selectFileInfo.DisplayName;
                    LaunchFileInfo.FileID = fileId;
                }

                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Finds a stored file for the type whose path is exactly equal, case included, and returns
        /// its subkey name in fileId; the first match wins when several entries share a path.
        /// </summary>
        private bool IsLaunchAppFileExist(string type, string filePath, ref string fileId)
        {
            var ret = false;
            try
            {
                List<FileSetting> filesSettings = new List<FileSetting>();
                if (GetLaunchAppFileSettings(type, ref filesSettings, false))
                {
                    var fileSetting = filesSettings.Where(x => x.Value == filePath).ToList().FirstOrDefault();
                    if (fileSetting != null)
                    {
                        fileId = fileSetting.Key;
                        ret = true;
                    }
                }
            }
            catch (Exception)
            {
                ret = false;
            }
            return ret;
        }

        /// <summary>
        /// Deletes the listed file subkeys by id from the type's LaunchAppFile node, opened
        /// writable. Missing ids are ignored, and a missing node deletes nothing but still returns
        /// true. An exception stops the loop, keeps earlier deletions and returns false.
        /// </summary>
        private bool DeleteLaunchAppFiles(string type, List<FileSetting> files)
        {
            var ret = true;
            RegistryKey appRegistryKey = null;
            try
            {
                appRegistryKey = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(NodeUserDefinedKey + @"\" + type + @"\" + KeyLaunchAppFile, true);
                foreach (var fileSetting in files)
                {
                    appRegistryKey?.DeleteSubKey(fileSetting.Key, false);
                }
            }
            catch (Exception)
            {
                ret = false;
            }
            appRegistryKey?.Close();
            return ret;
        }

        /// <summary>
        /// Removes the whole UserDefinedKey tree, including the FeatureCapability value and every
        /// stored file; errors are swallowed so uninstall goes on.
        /// </summary>
        private void DeleteUserDefinedKey()
        {
            RegistryKey udkRegistryKey = null;
            try
            {
                udkRegistryKey = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(NodeEvritraSettingsKBDMgr, true);
                udkRegistryKey?.DeleteSubKeyTree(KeyNodeUserDefined, false);
            }
            catch (Exception)
            {

            }
            udkRegistryKey?.Close();
        }


        #endregion

        #region Analyzing func
        /// <summary>
        /// Writes one file entry: DisplayName and FilePath, FullName for UAP apps, then the
        /// security data built here. For applications, user-consent entries or app-list selections
        /// it chooses DPAPI consent data when Support is above zero, a SHA-256 hash for consent
        /// files picked by file, or data read from the file otherwise. A UAP app overrides the
        /// security type afterwards, whichever branch ran. Convert.ToInt32 on a non-numeric Support
        /// throws and returns false before any security data is written.
        /// </summary>
        private bool UpdateUDKFileRegistry(string registryNode, SelectFileInfo selectFileInfo)
        {
            RegistryKey registryKey = null;
            try
            {
                registryKey = Microsoft.Win32.Registry.CurrentUser.CreateSubKey(registryNode);
                if (registryKey == null)
                {
                    return false;
                }

                registryKey.SetValue(KeyDisplayName, selectFileInfo.DisplayName);
                registryKey.SetValue(KeyFilePath, selectFileInfo.FilePath);
                SecurityInfo securityInfo = new SecurityInfo();
                FileSecurityAgent fileSecurityAgent = new FileSecurityAgent();
                var support = Convert.ToInt32(Support) > 0;
                LogUtil.Logger.Info($"IsApplication : " + selectFileInfo.IsApplication.ToString() + ", Type:" + selectFileInfo.Type.ToString()
                   + ", VerificationType:" + selectFileInfo.VerificationType + ", FilePath:" + selectFileInfo.FilePath);
                if (selectFileInfo.IsApplication || selectFileInfo.VerificationType == SecurtityType.UserConsent.ToString() ||
                    selectFileInfo.SelectApplicationMethod == SelectApplicationMethod.Applications)
                {
                    if (selectFileInfo.VerificationType == SecurtityType.UserConsent.ToString() && support)
                    {
                        string timeStamp;
                        byte[] cypher;
                        DateTime t = DateTime.Now;
                        t = t.ToUniversalTime();
                        // Whole seconds since the Unix epoch in UTC; "F0" drops the fraction, e.g.
                        // 1.5 seconds past 1970-01-01 would give "2". The time string is joined to
                        // the file path and encrypted with the machine key.
                        timeStamp = t.Subtract(new DateTime(1970, 1, 1)).TotalSeconds.ToString("F0");
                        cypher = Utils.DPAPIHelper.Encrypt(Utils.DPAPIHelper.KeyType.MachineKey, timeStamp + selectFileInfo.FilePath);
                        securityInfo.DpApiValue = cypher;
                        securityInfo.Type = SecurtityType.UserConsent;
                    }
                    else if (selectFileInfo.VerificationType == SecurtityType.UserConsent.ToString() &&
                        selectFileInfo.SelectApplicationMethod == SelectApplicationMethod.Files)
                    {
                        securityInfo.Type = SecurtityType.Others;
                        securityInfo.SHA256HashValue = fileSecurityAgent.GetSHA256Hash(selectFileInfo.FilePath);
                    }
                    else
                    {
                        fileSecurityAgent.GetSecurityInfoFromFile(selectFileInfo.FilePath, ref securityInfo);
                    }
                }
                if (selectFileInfo.Type == AppType.UAP)
                {
                    registryKey.SetValue(KeyFullName, selectFileInfo.FullName);
                    securityInfo.Type = SecurtityType.UAP;
                }

                LogUtil.Logger.Info($"launchAppInfo.SelectApplicationMethod : " + selectFileInfo.SelectApplicationMethod.ToString());
                securityInfo.SelectApplicationMethod = selectFileInfo.SelectApplicationMethod;
                // The security data is passed by ref together with the open key, so it is written
                // before the key is closed.
                fileSecurityAgent.WriteSecurityInfoToRegistry(ref registryKey, securityInfo);
                registryKey.Close();
                return true;
            }
            catch (Exception)
            {
                registryKey?.Close();
                return false;
            }
        }

        /// <summary>
        /// Reads one value from the 64-bit view of HKEY_LOCAL_MACHINE as a string. A missing node
        /// or value still returns true with an empty string; only an exception returns false.
        /// </summary>
        private bool ReadRegistryValue(string registryNode, string registryKey, out string regValue)
        {
            var ret = true;
            RegistryKey key = null;
            regValue = string.Empty;
            try
            {
                key = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64);
                if (key != null)
                {
                    key = key.OpenSubKey(registryNode);
                    if (key != null)
                    {
                        var value = key.GetValue(registryKey);
                        if (value != null)
                        {
                            regValue = value.ToString();
                        }
                    }
                }
                key?.Close();
            }
            catch (Exception)
            {
                key?.Close();
                ret = false;
            }
            return ret;
        }

        /// <summary>
        /// Turns the executing assembly's CodeBase URI into a local folder path, unescaping
        /// sequences such as %20 back to spaces.
        /// </summary>
        private string AssemblyDirectory
        {
            get
            {
                UriBuilder uri = new UriBuilder(Assembly.GetExecutingAssembly().CodeBase);
                return Path.GetDirectoryName(Uri.UnescapeDataString(uri.Path));
            }
        }

        /// <summary>
        /// Parses a space-separated list of decimal key codes and keeps the first byte of each as
        /// returned by BitConverter.GetBytes, which on little-endian machines is the low byte: "65
        /// 66" gives {0x41, 0x42}, and 321 would also give 0x41. A token that fails to parse,
        /// including the empty token from a double space, ends parsing and returns the bytes
        /// gathered so far.
        /// </summary>
        private List<byte> GetVirtualKeyByteList(string keySequence)
        {
            List<byte> virtualKeyByteList = new List<byte>();
            try
            {
                var keyArray = keySequence.Split(' ');
                foreach (var item in keyArray)
                {
                    var byteArr = BitConverter.GetBytes(Convert.ToInt32(item));
                    if (byteArr.Count() > 0)
                    {
                        virtualKeyByteList.Add(byteArr[0]);
                    }
                }
            }
            catch (Exception)
            {

            }
            return virtualKeyByteList;
        }

        /// <summary>
        /// Reverses BitConverter.ToString output: "41-42" gives "65 66". An empty input splits into
        /// one empty token that fails to parse, so the result is empty; a failure later on returns
        /// an empty string as well, since the trimmed result is only set after the whole loop.
        /// </summary>
        private string GetVirtualKeySeqence(string parameter)
        {
            string strKeySeqenceCodes = string.Empty;
            try
            {
                var keyArr = parameter.Split('-');
                foreach (string vsk in keyArr)
                {
                    int iVirtualKeyCode = int.Parse(vsk, System.Globalization.NumberStyles.HexNumber);
                    strKeySeqenceCodes += iVirtualKeyCode.ToString() + " ";
                }
                strKeySeqenceCodes = strKeySeqenceCodes.Trim();
            }
            catch (Exception)
            {

            }
            return strKeySeqenceCodes;
        }

        private string CurrentUDKType { get; set; }
        private string CurrentActionType { get; set; }

        private bool VersionGreaterThan(string utilityVer, string baseyVer)
        {
            string[] utilityNumbers = utilityVer.Split('.');
            string[] baseNumbers = baseyVer.Split('.');
            if (utilityNumbers.Length != 4 || baseNumbers.Length != 4)
            {
                return false;
            }

            UInt64 utilityVerU64 = (Convert.ToUInt64(utilityNumbers[0]) << 48) + (Convert.ToUInt64(utilityNumbers[1]) << 32) + (Convert.ToUInt64(utilityNumbers[2]) << 16) + Convert.ToUInt64(utilityNumbers[3]);
            UInt64 baseVerU64 = (Convert.ToUInt64(baseNumbers[0]) << 48) + (Convert.ToUInt64(baseNumbers[1]) << 32) + (Convert.ToUInt64(baseNumbers[2]) << 16) + Convert.ToUInt64(baseNumbers[3]);
            return utilityVerU64 >= baseVerU64;
        }

        private void InitRegConfig()
        {
            Support = "0";
            if (DeviceInformation.Device.Processor.ProcessorType.StartsWith("ARM", StringComparison.OrdinalIgnoreCase) == true)
            {
                LogUtil.Logger.Info($"ARM platform, not support now!.");
                return;
            }
            var registryUDK = Microsoft.Win32.Registry.CurrentUser.CreateSubKey(NodeUserDefinedKey);
            RegistryKey registryFnFunction = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(NodeFnAndFunctionRegistry);
            RegistryKey registryCapbility = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(NodeCapbilityRegistry);
            try
            {
                if (registryUDK != null)
                {
                    registryUDK.SetValue(KeyFeatureCapability, 1);
                }
                if (registryFnFunction != null)
                {
                    // A missing UtilityVersion reads as "", which has one part and so fails the
                    // version check.
                    var UtilityVersion = registryFnFunction.GetValue("UtilityVersion", "").ToString();
                    if (VersionGreaterThan(UtilityVersion, "2.0.11.0"))
                    {
                        if (registryCapbility != null)
                        {
                            Support = registryCapbility.GetValue(KeySupportCustomize, 0).ToString();
                        }
                    }
                }
            }
            catch
            {

            }
            registryUDK?.Close();
            registryFnFunction?.Close();
            registryCapbility?.Close();
        }

        /// <summary>
        /// The cloud entry named OPEN_WEB holds a JSON object; its DEFAULT_URL string becomes
        /// DefaultUrl. A missing entry, invalid JSON or a non-string value lands in the catch and
        /// leaves DefaultUrl unchanged.
        /// </summary>
        private void InitCloudSettings()
        {
            try
            {
                JsonObject jsonObject = JsonObject.Parse(AddinEnvironment.CloudSettings["OPEN_WEB"]);
                if (jsonObject == null || !jsonObject.ContainsKey(KeyDefaultUrl))
                {
                    LogUtil.Logger.Info($"Not DEFAULT URL.");
                    return;
                }
                DefaultUrl = jsonObject[KeyDefaultUrl].GetString();
            }
            catch (Exception ex)
            {
                LogUtil.Logger.Error($"CloudSettings Exception: {ex.Message}");
            }
        }

        #endregion




    }
}
