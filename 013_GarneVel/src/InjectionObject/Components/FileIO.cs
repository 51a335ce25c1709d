/*
 * Exposes file operations to COM script callers; each public method returns at once, does its work
 * on a thread-pool task and reports by invoking the passed callback objects through COMHelper.
 * Paths resolve against the shell root folder (LocalPath), except that when RunAsUwp is set the
 * lookup and create methods use the app's ApplicationData local folder instead. Writes are allowed
 * inside the local folder or to a path the user chose in ShowPickSaveFileAsync, which records it
 * in WritableFileList for AllowWritingFile to check later. So a save pick must come before any
 * write outside the local folder. Failures are logged and passed to the exception callback, or to
 * the plain callback with no argument.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using GarneVel.Dependency;
using GarneVel.Utilities.COM;
using Evritra.VantageService.Utilities.LogUtil;
using Evritra.VantageService.Utilities.SerializeUtil;
using Windows.Storage;

namespace GarneVel.InjectionObject.Components;

/// <summary>
/// With ClassInterfaceType.None no class interface is generated for COM, and ComVisible(true) makes
/// the public members reachable from COM clients.
/// </summary>
[ClassInterface(ClassInterfaceType.None)]
[ComVisible(true)]
public sealed class FileIO
{
    /// <summary>
    /// Read from the VantageAPI singleton on every access, so a changed root folder takes effect on
    /// the next call.
    /// </summary>
    public string LocalPath => VantageAPI.Instance.Shell.RootFolder;

    /// <summary>
    /// Full paths picked in the save dialog; guarded by locking the set itself because it is filled
    /// and read on different threads. A cancelled dialog adds an empty string, which cannot match a
    /// write because WriteTextAsync rejects empty paths first.
    /// </summary>
    public HashSet<string> WritableFileList = new HashSet<string>();

    /// <summary>
    /// The dialog runs through VantageUiDispatcher so it is shown on the UI thread; the callback
    /// gets the chosen path, or an empty string on cancel, and gets no argument if an exception is
    /// thrown.
    /// </summary>
    public void ShowPickSaveFileAsync(string title, string fileName, string filter, object callback)
    {
        Task.Run(async () =>
            {
                try
                {
                    await VantageUiDispatcher.RunAsync(() =>
                    {
                        string filePath = ShowSaveFileDialog(title, fileName, filter);
                        lock (WritableFileList)
                        {
                            WritableFileList.Add(filePath);
                        }
                        COMHelper.InvokeJsCallBack(callback, filePath);
                    });
                }
                catch (Exception e)
                {
                    LogUtil.Logger.Error($"VantageAPI::ShowPickSaveFileAsync({fileName}) exception: {e.Message}");
                    COMHelper.InvokeJsCallBack(callback);
                }
            }
        );
    }

    /// <summary>
    /// Only the name part of filePath is used, so "C:\docs\notes.txt" reads LocalPath\notes.txt;
    /// reads are therefore confined to the top level of the local folder.
    /// </summary>
    public void ReadTextAsync(string filePath, object callback, object exceptionCallback)
    {
        Task.Run(async () =>
        {
            try
            {
                if (string.IsNullOrEmpty(filePath))
                {
                    COMHelper.InvokeJsCallBack(exceptionCallback, "empty file path is not allowed");
                    return;
                }
                var fi = new FileInfo(filePath);
                var content = await File.ReadAllTextAsync(Path.Combine(LocalPath, fi.Name));
                COMHelper.InvokeJsCallBack(callback, content);
            }
            catch (Exception e)
            {
                LogUtil.Logger.Error($"VantageAPI::ReadTextAsync({filePath}) exception: {e.Message}");
                COMHelper.InvokeJsCallBack(exceptionCallback, e.Message);
            }
        });
    }

    /// <summary>
    /// Unlike ReadTextAsync, the full given path is written, so a relative path resolves against
    /// the process current directory, the same base AllowWritingFile uses through GetFullPath.
    /// </summary>
    public void WriteTextAsync(string filePath, string content, object callback, object exceptionCallback)
    {
        Task.Run(async () =>
        {
            try
            {
                if (string.IsNullOrEmpty(filePath))
                {
                    COMHelper.InvokeJsCallBack(exceptionCallback, "empty file path is not allowed");
                    return;
                }

                if (!AllowWritingFile(filePath))
                {
                    COMHelper.InvokeJsCallBack(exceptionCallback, $"not allow writing to {filePath}");
                    return;
                }

                // Success is reported with true; the content replaces any existing file.
                await File.WriteAllTextAsync(filePath, content);
                COMHelper.InvokeJsCallBack(callback, true);
            }
            catch (Exception e)
            {
                LogUtil.Logger.Error($"VantageAPI::WriteTextAsync({filePath}) exception: {e.Message}");
                COMHelper.InvokeJsCallBack(exceptionCallback, e.Message);
            }
        });
    }

    /// <summary>
    /// Has no exception callback: not found, a missing UWP local folder and any exception all
    /// invoke the callback with no argument.
    /// </summary>
    public void TryGetItemAsync(string name, object callback)
    {
        Task.Run(async () =>
        {
            try
            {
                if (VantageAPI.Instance.RunAsUwp)
                {
                    if (ApplicationData.Current == null || ApplicationData.Current.LocalFolder == null)
                    {
                        LogUtil.Logger.Error("FileIO.TryGetItemAsync: ApplicationData.Current.LocalFolder is null.");
                        COMHelper.InvokeJsCallBack(callback);
                        return;
                    }
                    var res = await ApplicationData.Current.LocalFolder!.TryGetItemAsync(name);
                    COMHelper.InvokeJsCallBack(callback, res == null ? null : new WinRtStorageItemWrapper(res));
                }
                else
                {
                    // name acts as a search pattern, so wildcards may match several entries and
                    // only the first is used; files are checked before folders.
                    var fileNames = Directory.GetFiles(LocalPath, name, SearchOption.TopDirectoryOnly);
                    if (fileNames.Any())
                    {
                        var file = new FileInfo(fileNames[0]);
                        COMHelper.InvokeJsCallBack(callback, new Win32StorageItemWrapper(file));
                        return;
                    }
                    var folderNames = Directory.GetDirectories(LocalPath, name, SearchOption.TopDirectoryOnly);
                    if (folderNames.Any())
                    {
                        var folder = new FileInfo(folderNames[0]);
                        COMHelper.InvokeJsCallBack(callback, new Win32StorageItemWrapper(folder));
                        return;
                    }
                    COMHelper.InvokeJsCallBack(callback);
                }
            }
            catch (Exception e)
            {
                LogUtil.Logger.Error($"VantageAPI::GetLocalFolderFileAsync({name}) exception: {e.Message}");
                COMHelper.InvokeJsCallBack(callback);
            }
        });
    }

    /// <summary>
    /// A missing file is reported differently per mode: on UWP GetFileAsync throws and the
    /// exception callback gets the message, while the Win32 branch invokes the plain callback with
    /// no argument.
    /// </summary>
    public void GetLocalFolderFileAsync(string fileName, object callback, object exceptionCallback)
    {
        Task.Run(async () =>
        {
            try
            {
                if (string.IsNullOrEmpty(fileName))
                {
                    COMHelper.InvokeJsCallBack(exceptionCallback, "empty file name is not allowed");
                    return;
                }
                if (VantageAPI.Instance.RunAsUwp)
                {
                    if (ApplicationData.Current == null || ApplicationData.Current.LocalFolder == null)
                    {
                        LogUtil.Logger.Error("FileIO.GetLocalFolderFileAsync: ApplicationData.Current is null.");
                        COMHelper.InvokeJsCallBack(callback);
                        return;
                    }
                    var file = await ApplicationData.Current.LocalFolder!.GetFileAsync(fileName);
                    COMHelper.InvokeJsCallBack(callback, file == null ? null : new WinRtStorageItemWrapper(file));
                }
                else
                {
                    var fileNames = Directory.GetFiles(LocalPath, fileName, SearchOption.TopDirectoryOnly);
                    if (fileNames.Any())
                    {
                        COMHelper.InvokeJsCallBack(callback, new Win32StorageItemWrapper(new System.IO.FileInfo(fileNames[0])));
                        return;
                    }
                    COMHelper.InvokeJsCallBack(callback);
                }
            }
            catch (Exception e)
            {
                LogUtil.Logger.Error($"VantageAPI::GetLocalFolderFileAsync({fileName}) exception: \n {e.Message}");
                COMHelper.InvokeJsCallBack(exceptionCallback, e.Message);
            }
        });
    }

    /// <summary>
    /// createOption is the integer value of the Windows.Storage CreationCollisionOption enum, so
    /// script callers pass the numbers of that enum.
    /// </summary>
    public void CreateLocalFolderFileAsync(string fileName, int createOption, object callback, object exceptionCallback)
    {
        Task.Run(async () =>
        {
            try
            {
                if (string.IsNullOrEmpty(fileName))
                {
                    COMHelper.InvokeJsCallBack(exceptionCallback, "empty file name is not allowed");
                    return;
                }
                if (VantageAPI.Instance.RunAsUwp)
                {
                    if (ApplicationData.Current == null || ApplicationData.Current.LocalFolder == null)
                    {
                        LogUtil.Logger.Error("FileIO.CreateLocalFolderFileAsync: ApplicationData.Current is null.");
                        COMHelper.InvokeJsCallBack(callback);
                        return;
                    }
                    var file = await ApplicationData.Current.LocalFolder!.CreateFileAsync(fileName, (CreationCollisionOption)createOption);
                    COMHelper.InvokeJsCallBack(callback, file == null ? null : new WinRtStorageItemWrapper(file));
                }
                else
                {
                    // Resolving before the check catches names such as "..\x.txt", which would
                    // land beside the local folder and is refused with
                    // UnauthorizedAccessException.
                    var fullFilePath = Path.GetFullPath(Path.Combine(LocalPath, fileName));
                    if (!IsInLocalFolder(fullFilePath))
                    {
                        throw new UnauthorizedAccessException($"File {fileName} is outside of the local folder");
                    }

                    // File.Create returns an open stream; it is kept here so the handle can be
                    // closed after the switch and later reads or writes can open the file.
                    FileStream? fs = null;
                    switch (createOption)
                    {
                        case (int)CreationCollisionOption.GenerateUniqueName:
                            throw new Exception("Option: GenerateUniqueName not supported");
                        case (int)CreationCollisionOption.ReplaceExisting:
                            fs = System.IO.File.Create(fullFilePath);
                            COMHelper.InvokeJsCallBack(callback, new Win32StorageItemWrapper(new System.IO.FileInfo(fullFilePath)));
                            break;
                        case (int)CreationCollisionOption.FailIfExists:
                            if (System.IO.File.Exists(fullFilePath))
                            {
                                throw new Exception($"File {fullFilePath} already exists");
                            }
                            fs = System.IO.File.Create(fullFilePath);
                            COMHelper.InvokeJsCallBack(callback, new Win32StorageItemWrapper(new System.IO.FileInfo(fullFilePath)));
                            break;
                        // An existing file is returned untouched; only a missing one is created
                        // empty.
                        case (int)CreationCollisionOption.OpenIfExists:
                            if (System.IO.File.Exists(fullFilePath))
                            {
                                COMHelper.InvokeJsCallBack(callback, new Win32StorageItemWrapper(new System.IO.FileInfo(fullFilePath)));
                            }
                            else
                            {
                                fs = System.IO.File.Create(fullFilePath);
                                COMHelper.InvokeJsCallBack(callback, new Win32StorageItemWrapper(new System.IO.FileInfo(fullFilePath)));
                            }
                            break;
                        default:
                            throw new Exception($"Option: {createOption} not supported");
                    }
                    // fs stays null on the OpenIfExists path for an existing file, hence the
                    // null-conditional close.
                    fs?.Close();
                }
            }
            catch (Exception e)
            {
                LogUtil.Logger.Error($"VantageAPI::CreateLocalFolderFileAsync({fileName}) exception: {e.Message}");
                COMHelper.InvokeJsCallBack(exceptionCallback, e.Message);
            }
        });
    }

    /// <summary>
    /// On UWP the path is resolved through StorageFolder, which throws for a missing or
    /// inaccessible folder; the Win32 branch echoes the given path without checking it exists. Both
    /// return the path serialized as JSON through ValueWrapper.
    /// </summary>
    public void GetFolderFromPathAsync(string path, object callback, object exceptionCallback)
    {
        Task.Run(async () =>
        {
            try
            {
                if (string.IsNullOrEmpty(path))
                {
                    COMHelper.InvokeJsCallBack(exceptionCallback, "path is null or empty");
                    return;
                }

                if (VantageAPI.Instance.RunAsUwp)
                {
                    var folder = await StorageFolder.GetFolderFromPathAsync(path);
                    COMHelper.InvokeJsCallBack(callback, new ValueWrapper<string>(folder.Path).ToJson());
                }
                else
                {
                    COMHelper.InvokeJsCallBack(callback, new ValueWrapper<string>(path).ToJson());
                }
            }
            catch (Exception e)
            {
                LogUtil.Logger.Error($"VantageAPI::GetFolderFromPathAsync({path}) exception: {e.Message}");
                COMHelper.InvokeJsCallBack(exceptionCallback, e.Message);
            }
        });
    }

    private string ShowSaveFileDialog(string title, string fileName, string filter)
    {
        //filter eg. "JPEG|*.jpg;*.jpe;*.jpeg|PNG|*.png" => JPEG|*.jpg;*.jpe;*.jpeg|PNG|*.png
        var filterArray = filter.Split('|').Select(x => x.Trim()).ToArray();
        // Odd indices hold patterns and even indices labels; each pattern lacking a leading '*'
        // gets one, e.g. "Text|.txt; .log" splits to ["Text", ".txt; .log"], index 1 becomes
        // "*.txt;*.log", giving "Text|*.txt;*.log".
        for (var i = 0; i < filterArray.Length; i++)
        {
            if (i % 2 == 0) continue;
            var exts = filterArray[i].Split(';').Select(x => x.Trim()).ToArray();
            filterArray[i] = string.Join(';', exts.Select(it => it.StartsWith('*') ? it : '*' + it));
        }

        var saveFileDialog = new Microsoft.Win32.SaveFileDialog
        {
            Title = title,
            Filter = string.Join('|', filterArray),
            FileName = fileName,
        };
        // ShowDialog returns a nullable bool; both false and null count as cancel and yield an
        // empty string.
        if (saveFileDialog.ShowDialog() != true)
        {
            return string.Empty;
        }

        return saveFileDialog.FileName;
    }

    /// <summary>
    /// Paths inside the local folder pass without any pick; others must equal a picked path
    /// ignoring case, after both are made full paths.
    /// </summary>
    private bool AllowWritingFile(string filePath)
    {
        var finalPath = System.IO.Path.GetFullPath(filePath);
        if (IsInLocalFolder(finalPath)) return true;

        lock (WritableFileList)
        {
            // ToList copies the set while the lock is held, so the comparison runs on a snapshot.
            return WritableFileList.ToList().Any((item) => string.Equals(item, finalPath, StringComparison.InvariantCultureIgnoreCase));
        }
    }

    /// <summary>
    /// Decides containment from the relative path between the local folder and fullPath: with base
    /// C:\root, "C:\root\a\b.txt" gives "a\b.txt" (inside), "C:\other.txt" gives "..\other.txt"
    /// (outside), and "D:\x" stays rooted (outside).
    /// </summary>
    private bool IsInLocalFolder(string fullPath)
    {
        // An empty LocalPath falls back to the current directory so GetFullPath does not fail on
        // an empty string.
        var basePath = Path.GetFullPath(string.IsNullOrEmpty(LocalPath) ? "." : LocalPath);
        var relative = Path.GetRelativePath(basePath, fullPath);
        // Testing ".." plus a separator instead of just ".." lets names like "..data" inside the
        // folder pass, while the base folder itself gives "." and counts as inside.
        return !Path.IsPathRooted(relative)
               && relative != ".."
               && !relative.StartsWith(".." + Path.DirectorySeparatorChar)
               && !relative.StartsWith(".." + Path.AltDirectorySeparatorChar);
    }
}
