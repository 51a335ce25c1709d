/*
 * Lets the user choose either a file through a standard open dialog or an application through a
 * separate selector program, and records the choice in a SelectFileInfo that callers read
 * afterwards through GetSelectedFileInfo. InvokeFileOpenDialog finds an owner window and uses
 * IsAdminGroupMember on the foreground process only for logging. It then asks the user to confirm
 * scripts and executables whose signature and location checks both fail. InvokeAppSelectorDialog
 * refuses to start AppSelWindow.exe unless its signature is trusted, reads the child's encoded
 * answer from standard output, and decodes it into the same field. Each call replaces the previous
 * selection, even when it is cancelled.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using IdeaKBDManagerAddin.Entry.Agents;
using Evritra.CertificateValidation;
using Evritra.VantageService.Utilities.LogUtil;

namespace IdeaKBDManagerAddin.Entry
{
    public class DialogInvoker
    {
        /// <summary>
        /// Four label/pattern pairs separated by '|' (documents, video, audio, image); FilterIndex
        /// is 1-based, so the dialog opens on the document pair.
        /// </summary>
        private const string FileFilterPart =
            "File(*.doc;*.docx;*.odt;*.pdf;*.rtf;*.tex;*.txt;*.wpd;*.ods;*.xls;*.xlsm;*.xlsx;*.csv;*.xml;*.key;*.odp;*.pps;*.ppt;*.pptx)|" +
            "*.doc;*.docx;*.odt;*.pdf;*.rtf;*.tex;*.txt;*.wpd;*.ods;*.xls;*.xlsm;*.xlsx;*.csv;*.xml;*.key;*.odp;*.pps;*.ppt;*.pptx|" +
            "Video(*.3g2;*.3gp;*.avi;*.flv;*.h264;*.m4v;*.mkv;*.mov;*.mp4;*.mpg;*.rm;*.swf;*.vob;*.webm;*.wmv)|" +
            "*.3g2;*.3gp;*.avi;*.flv;*.h264;*.m4v;*.mkv;*.mov;*.mp4;*.mpg;*.rm;*.swf;*.vob;*.webm;*.wmv|" +
            "Audio(*.aif;*.cda;*.mid;*.midi;*.mp3;*.mpa;*.ogg;*.wav;*.wma;*.wpl)|" +
            "*.aif;*.cda;*.mid;*.midi;*.mp3;*.mpa;*.ogg;*.wav;*.wma;*.wpl|" +
            "Image(*.ai;*.bmp;*.gif;*.ico;*.jpeg;*.png;*.jpg;*.ps;*.psd;*.svg;*.tif;*.tiff;*.webp)|" +
            "*.ai;*.bmp;*.gif;*.ico;*.jpeg;*.png;*.jpg;*.ps;*.psd;*.svg;*.tif;*.tiff;*.webp";

        /// <summary>
        /// Replaced with a new instance on every dialog call, so after a cancel it holds only
        /// default values rather than the earlier choice.
        /// </summary>
        private SelectFileInfo _selectedFileInfo;
        /// <summary>
        /// These match the Win32 access rights TOKEN_DUPLICATE (0x2) and TOKEN_QUERY (0x8), and the
        /// value 2 that means SecurityImpersonation and TokenImpersonation in their enumerations.
        /// </summary>
        public const int TOKEN_DUPLICATE = 2;
        public const int TOKEN_QUERY = 8;
        public const int SecurityImpersonation = 2;
        public const int TokenImpersonation = 2;

        public SelectFileInfo GetSelectedFileInfo()
        {
            return _selectedFileInfo;
        }

        public static bool IsAdminGroupMember(int processId)
        {
            // Limited query access is tried first because it is granted on more processes; full
            // query access is the fallback. If both fail, the zero handle makes the token open
            // below fail, and the result is false.
            IntPtr hProcess = NativeMethods.OpenProcess(ProcessAccessFlags.QueryLimitedInformation, false, processId);
            if (hProcess == IntPtr.Zero)
            {
                hProcess = NativeMethods.OpenProcess(ProcessAccessFlags.QueryInformation, false, processId);
            }

            return IsAdminGroupMember(hProcess);
        }

        /// <summary>
        /// Takes ownership of hProcess: it is closed on every path, so callers must not use or
        /// close it afterwards.
        /// </summary>
        public static bool IsAdminGroupMember(IntPtr hProcess)
        {
            IntPtr hToken = IntPtr.Zero;
            IntPtr tokenHandle = IntPtr.Zero;
            // Opening with duplicate rights is enough here, since only the duplicated token is
            // queried.
            if (!NativeMethods.OpenProcessToken(hProcess, TOKEN_DUPLICATE, out hToken))
            {
                if (hProcess != IntPtr.Zero)
                {
                    NativeMethods.CloseHandle(hProcess);
                }

                return false;
            }
            // CheckTokenMembership needs an impersonation token, so the process's primary token is
            // copied as one with query access.
            var duplicated = NativeMethods.DuplicateTokenEx(hToken,
                TOKEN_QUERY, IntPtr.Zero,
                TokenImpersonation, SecurityImpersonation,
                out tokenHandle);
            NativeMethods.CloseHandle(hToken);

            if (hProcess != IntPtr.Zero)
            {
                NativeMethods.CloseHandle(hProcess);
            }

            if (!duplicated)
            {
                return false;
            }

            // The first CreateWellKnownSid call passes no buffer, so it only writes the required
            // size into adminSidLength, which sizes the allocation below.
            uint adminSidLength = 0;
            bool isMember = false;
            NativeMethods.CreateWellKnownSid(WELL_KNOWN_SID_TYPE.WinBuiltinAdministratorsSid,
                                             IntPtr.Zero, IntPtr.Zero, ref adminSidLength);

            IntPtr adminSid = Marshal.AllocCoTaskMem(Convert.ToInt32(adminSidLength));

            // Short-circuits, so a failed allocation or SID creation skips the membership check
            // and leaves isMember false.
            bool result = adminSid != IntPtr.Zero &&
                NativeMethods.CreateWellKnownSid(WELL_KNOWN_SID_TYPE.WinBuiltinAdministratorsSid,
                IntPtr.Zero, adminSid, ref adminSidLength) &&
                NativeMethods.CheckTokenMembership(tokenHandle, adminSid, out isMember);
            Marshal.FreeCoTaskMem(adminSid);
            NativeMethods.CloseHandle(tokenHandle);
            // True only if every call succeeded and the token is in the built-in Administrators
            // group.
            return result && isMember;
        }
        public DialogResult InvokeFileOpenDialog()
        {
            DialogResult result = DialogResult.None;
            using (OpenFileDialog dialog = new OpenFileDialog())
            {
                dialog.Filter = FileFilterPart;
                dialog.FilterIndex = 1;
                dialog.RestoreDirectory = true;
                dialog.Multiselect = false;

                // The foreground window's process handle is handed to IsAdminGroupMember, which
                // closes it, so later only its numeric value is compared with zero.
                IntPtr hWnd = NativeMethods.GetForegroundWindow();
                IntPtr processHandle = NativeMethods.GetProcessHandleFromHwnd(hWnd);
                int pID = NativeMethods.GetProcessId(processHandle);
                bool isHVADMIN_pHandle = IsAdminGroupMember(processHandle);
                bool isHVADMIN_pID = IsAdminGroupMember(pID);

                Logger.Debug($"windowHandle: {hWnd} processHandle: {processHandle} pID : {pID}  {isHVADMIN_pHandle}  {isHVADMIN_pID}");
                // Owner priority: the foreground window if it and its process handle are both
                // non-zero, then the desktop window, then no owner.
                if (processHandle != IntPtr.Zero && hWnd != IntPtr.Zero)
                {
                    Logger.Debug("InvokeFileOpenDialog 1");
                    var owner = new WindowWrapper(hWnd);
                    result = dialog.ShowDialog(owner);
                }
                else
                {
                    Logger.Debug("InvokeFileOpenDialog 2");
                    hWnd = NativeMethods.GetDesktopWindow();
                    if (hWnd != IntPtr.Zero)
                    {
                        Logger.Debug("InvokeFileOpenDialog 3");
                        var owner = new WindowWrapper(hWnd);
                        result = dialog.ShowDialog(owner);
                    }
                    else
                    {
                        Logger.Debug("InvokeFileOpenDialog 4");
                        result = dialog.ShowDialog();
                    }
                }

                _selectedFileInfo = new SelectFileInfo();
                if (result == DialogResult.OK)
                {
                    FileInfo fileInfo = new FileInfo(dialog.FileName);
                    string fileExtension = Path.GetExtension(dialog.FileName);
                    // Compared in lower case, so ".EXE" and ".Ps1" are also treated as programs.
                    if (fileExtension.ToLower() == ".exe" || fileExtension.ToLower() == ".bat" || fileExtension.ToLower() == ".ps1")
                    {
                        FileSecurityAgent fileSecurityAgent = new FileSecurityAgent();
                        // The warning appears only when both checks fail; either one passing lets
                        // the file through without asking.
                        if (!fileSecurityAgent.CVlibrary(dialog.FileName) && !fileSecurityAgent.IsTrustedInstallerAvailable(dialog.FileName))
                        {
                            var owner = new WindowWrapper(hWnd);
                            Dictionary<string, string> dict = new Dictionary<string, string>()
                        {
                            { "waringinfo", "GarneVel cannot verify the digital signature or protected directory location of this application. Choose [Yes] to proceed with adding this application to your set of User-defined functions or [No] to return to the Select files window" },
                            { "strtitle", "Select files" },
                        };
                            // The owner is whichever window hWnd holds at this point, which may be
                            // the desktop window chosen above.
                            if (MessageBox.Show(owner,
                                             dict["waringinfo"],
                                             dict["strtitle"],
                                             MessageBoxButtons.YesNo,
                                             MessageBoxIcon.Exclamation) == DialogResult.Yes)
                            {
                                _selectedFileInfo.VerificationType = SecurtityType.UserConsent.ToString();
                            }
                            else
                            {
                                // Answering No reopens the dialog recursively, and that call's
                                // result, and the selection it records, become the result of this
                                // one.
                                return InvokeFileOpenDialog();
                            }
                        }
                    }

                    string displayName = string.Empty;
                    BaseUtilityAgent baseUtilityAgent = new BaseUtilityAgent();
                    // For an executable the version resource description is the display name;
                    // without one, for example "tool.exe" with no description, the plain file name
                    // is used.
                    if (baseUtilityAgent.IsExecutable(fileInfo.FullName))
                    {
                        displayName = FileVersionInfo.GetVersionInfo(fileInfo.FullName).FileDescription;
                        _selectedFileInfo.IsApplication = true;
                        if (string.IsNullOrEmpty(displayName))
                        {
                            displayName = fileInfo.Name;
                        }
                    }
                    else
                    {
                        displayName = fileInfo.Name;
                    }

                    _selectedFileInfo.DisplayName = displayName;
                    _selectedFileInfo.FilePath = fileInfo.FullName;
                    _selectedFileInfo.SelectApplicationMethod = SelectApplicationMethod.Files;
                }
                else
                {
                    // Cancel or any other non-OK result is reported as None, so callers see only
                    // OK or None.
                    result = DialogResult.None;
                }
            }

            return result;
        }

        /// <summary>
        /// Returns None when the selector's signature is not trusted, No when it prints nothing,
        /// and otherwise the result the selector encoded in its output.
        /// </summary>
        public DialogResult InvokeAppSelectorDialog(string styleMode)
        {
            var appSelectorWindowPath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) + "\\AppSelWindow.exe";
            //Digital signature & certificate
            if (FileValidator.GetTrustStatus(appSelectorWindowPath) != TrustStatus.Trusted)
            {
                //log error message
                Logger.Error($"Certificate validation failed: {appSelectorWindowPath}");
                return DialogResult.None;
            }

            // Prepares the agent before the child process runs.
            UserDefinedKeyAgent.Instance.InitForAppSelectorDlg();
            String content = string.Empty;
            Logger.Log(Logger.Level.Info, $"{appSelectorWindowPath}");
            using (var proc = new Process())
            {
                proc.StartInfo.UseShellExecute = true;
                proc.StartInfo.FileName = appSelectorWindowPath;
                proc.StartInfo.Arguments = "show_dialog";
                // The style is appended only if it is made of letters, digits, '_' or '-':
                // "dark_mode" gives "show_dialog dark_mode", while "a b" is dropped and just
                // "show_dialog" is passed.
                if (!string.IsNullOrEmpty(styleMode) && styleMode.All(c => char.IsLetterOrDigit(c) || c == '_' || c == '-'))
                {
                    proc.StartInfo.Arguments += " ";
                    proc.StartInfo.Arguments += styleMode;
                }

                // This later assignment is the one that takes effect; UseShellExecute must be
                // false for standard output to be redirected.
                proc.StartInfo.UseShellExecute = false;
                proc.StartInfo.RedirectStandardOutput = true;
                proc.Start();
                // Read before the wait, so a child that fills the pipe is not left blocked.
                content = proc.StandardOutput.ReadToEnd();
                proc.WaitForExit();
            }

            _selectedFileInfo = new SelectFileInfo();
            if (!string.IsNullOrEmpty(content))
            {
                // The output is Base64 of UTF-16 text holding six '|'-separated fields: display
                // name, path, app type number, full name, verification type and dialog result
                // number.
                byte[] byteArray = Convert.FromBase64String(content);
                string str = System.Text.Encoding.Unicode.GetString(byteArray);
                var parameters = str.Split('|');
                Logger.Log(Logger.Level.Info, $"{str}");
                _selectedFileInfo.DisplayName = parameters[0];
                _selectedFileInfo.FilePath = parameters[1];
                _selectedFileInfo.Type = (AppType)Convert.ToInt32(parameters[2]);
                _selectedFileInfo.FullName = parameters[3];
                _selectedFileInfo.VerificationType = parameters[4];
                _selectedFileInfo.SelectApplicationMethod = SelectApplicationMethod.Applications;
                // Only Win32 entries whose path passes the executable check are marked as
                // applications.
                if (_selectedFileInfo.Type == AppType.Win32 && new BaseUtilityAgent().IsExecutable(_selectedFileInfo.FilePath))
                {
                    _selectedFileInfo.IsApplication = true;
                }

                // The last field is the numeric DialogResult value, so "1" yields OK and "7"
                // yields No.
                return (DialogResult)Convert.ToInt32(parameters[5]);
            }

            return DialogResult.No;

        }
    }
}
