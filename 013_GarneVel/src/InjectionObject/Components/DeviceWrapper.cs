/*
 * Wraps the access information for one device class and relays its access changes to script
 * listeners. Each change becomes an "accesschanged" event carrying a JSON object with the new
 * status. The subscription is made in the constructor, so events can arrive as soon as a wrapper
 * exists.
 */
namespace GarneVel.InjectionObject.Components;

using Evritra.VantageService.Utilities.SerializeUtil;
using GarneVel.InjectionObject.Components.Shared;
using GarneVel.Utilities.COM;
using System.Runtime.InteropServices;
using Windows.Devices.Enumeration;
using Windows.Foundation;

[ClassInterface(ClassInterfaceType.None)]
[ComVisible(true)]
public class DeviceWrapper : EventListener
{
    private DeviceAccessInformation _deviceAccessInformation;

    internal DeviceWrapper(DeviceAccessInformation deviceAccessInformation)
    {
        _deviceAccessInformation = deviceAccessInformation;
        _deviceAccessInformation.AccessChanged += OnAccessChanged;
    }

    internal static DeviceWrapper CreateFromDeviceClass(int deviceClass)
    {
        var deviceAccessInformation = DeviceAccessInformation.CreateFromDeviceClass((DeviceClass)deviceClass);
        if (deviceAccessInformation == null)
        {
            return null;
        }

        return new DeviceWrapper(deviceAccessInformation);
    }

    internal void OnAccessChanged(DeviceAccessInformation sender, DeviceAccessChangedEventArgs arg)
    {
        // The anonymous type's lowercase member name becomes the "status" key in the JSON payload.
        var status = new { status = arg.Status };
        DispatchEvent("accesschanged", status.ToJson());
    }
}
