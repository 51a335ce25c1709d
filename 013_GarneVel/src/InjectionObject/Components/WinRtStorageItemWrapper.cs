/*
 * Adapts a WinRT storage item to the same script-facing interface as the FileInfo-based wrapper,
 * delegating every property and operation to the item. Rename and delete await the WinRT call on a
 * thread-pool task. They report success, or the exception message, through the two callbacks.
 */
namespace GarneVel.InjectionObject.Components;

using GarneVel.Utilities.COM;
using System;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using Windows.Storage;

[ClassInterface(ClassInterfaceType.None)]
[ComVisible(true)]
public class WinRtStorageItemWrapper : IStorageItemWrapper
{
    private readonly IStorageItem _storageItem;

    internal WinRtStorageItemWrapper(IStorageItem storageItem)
    {
        _storageItem = storageItem;
    }

    public int Attributes => (int)_storageItem.Attributes;

    /// <summary>
    /// DateCreated is a DateTimeOffset, and its tick count is converted to double.
    /// </summary>
    public double DateCreated => _storageItem.DateCreated.Ticks;

    public string Name => _storageItem.Name;

    public string Path => _storageItem.Path;

    public void RenameAsync(string desiredName, int option, dynamic callback, dynamic exceptionCallback) =>
        Task.Run(async () =>
        {
            try
            {
                // The option is cast straight to NameCollisionOption, so callers pass that enum's
                // numeric values; checking the name is left to WinRT.
                await _storageItem.RenameAsync(desiredName, (NameCollisionOption)option);
                _ = COMHelper.InvokeJsCallBack(callback);
            }
            catch (Exception ex)
            {
                _ = COMHelper.InvokeJsCallBack(exceptionCallback, ex.Message);
            }
        });

    public void DeleteAsync(int option, dynamic callback, dynamic exceptionCallback) =>
        Task.Run(async () =>
        {
            try
            {
                // The option is cast to StorageDeleteOption, which chooses between the default
                // delete and a permanent one.
                await _storageItem.DeleteAsync((StorageDeleteOption)option);
                _ = COMHelper.InvokeJsCallBack(callback);
            }
            catch (Exception ex)
            {
                _ = COMHelper.InvokeJsCallBack(exceptionCallback, ex.Message);
            }
        });

    /// <summary>
    /// The type check is answered by WinRT, not derived from attributes as in the Win32 wrapper.
    /// </summary>
    public bool IsOfType(int type) => _storageItem.IsOfType((StorageItemTypes)type);
}
