/*
 * Gives script callers a storage-item interface over a plain file-system entry described by
 * FileInfo, matching the members of the WinRT-backed wrapper. Property reads go straight to the
 * FileInfo. Rename and delete run on a thread-pool task and report through two callbacks. The
 * first callback gets no arguments on success, and the second gets the exception message on any
 * failure.
 */
namespace GarneVel.InjectionObject.Components;

using GarneVel.Utilities.COM;
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using NameCollisionOption = Windows.Storage.NameCollisionOption;
using StorageItemTypes = Windows.Storage.StorageItemTypes;

[ClassInterface(ClassInterfaceType.None)]
[ComVisible(true)]
public class Win32StorageItemWrapper : IStorageItemWrapper
{
    private readonly FileInfo _fileInfo;

    internal Win32StorageItemWrapper(FileInfo fileInfo)
    {
        _fileInfo = fileInfo;
    }

    public int Attributes => (int)_fileInfo.Attributes;

    /// <summary>
    /// The local creation time is reported as a count of 100-nanosecond ticks, converted to double.
    /// </summary>
    public double DateCreated => _fileInfo.CreationTime.Ticks;

    public string Name => _fileInfo.Name;

    public string Path => _fileInfo.FullName;

    public void RenameAsync(string desiredName, int option, dynamic callback, dynamic exceptionCallback) =>
        Task.Run(() =>
        {
            try
            {
                if (_fileInfo.Directory == null)
                {
                    throw new Exception("_fileInfo.Directory is null");
                }
                // Rejects anything that is not a bare name. For "sub\\a.txt", GetFileName returns
                // "a.txt", so the names differ; "." and ".." would refer to the folder itself or
                // its parent.
                if (string.IsNullOrEmpty(desiredName)
                    || desiredName != System.IO.Path.GetFileName(desiredName)
                    || desiredName == "."
                    || desiredName == ".."
                    || desiredName.IndexOfAny(System.IO.Path.GetInvalidFileNameChars()) >= 0)
                {
                    throw new ArgumentException($"'{desiredName}' is not a valid file name", nameof(desiredName));
                }
                switch (option)
                {
                    // File.Delete ignores a missing target, so any existing file with the desired
                    // name is removed before the move.
                    case (int)NameCollisionOption.ReplaceExisting:
                        File.Delete(_fileInfo.Directory.FullName + "\\" + desiredName); _fileInfo.MoveTo(_fileInfo.Directory.FullName + "\\" + desiredName);
                        break;
                    case (int)NameCollisionOption.FailIfExists:
                        // MoveTo throws when the destination already exists, and the catch turns
                        // that into a call to the error callback with the message.
                        _fileInfo.MoveTo(_fileInfo.Directory.FullName + "\\" + desiredName);
                        break;
                    default:
                        {
                            throw new Exception($"option {option} is not supported");
                        }
                }
                // The success callback is reached only when the move completed without throwing.
                _ = COMHelper.InvokeJsCallBack(callback);
            }
            catch (Exception ex)
            {
                _ = COMHelper.InvokeJsCallBack(exceptionCallback, ex.Message);
            }
        });

    public void DeleteAsync(int option, dynamic callback, dynamic exceptionCallback) =>
        Task.Run(() =>
        {
            try
            {
                _fileInfo.Delete();
                _ = COMHelper.InvokeJsCallBack(callback);
            }
            catch (Exception ex)
            {
                _ = COMHelper.InvokeJsCallBack(exceptionCallback, ex.Message);
            }
        });

    public bool IsOfType(int type)
    {
        var isRequiredType = true;
        // Type values other than File and Folder leave the result true, so for example
        // StorageItemTypes.None (0) returns true.
        switch (type)
        {
            case (int)StorageItemTypes.File:
                // An entry counts as a file only when the Directory attribute is absent.
                isRequiredType = !_fileInfo.Attributes.HasFlag(FileAttributes.Directory);
                break;
            case (int)StorageItemTypes.Folder:
                isRequiredType = _fileInfo.Attributes.HasFlag(FileAttributes.Directory);
                break;
        }
        return isRequiredType;
    }
}
