/*
 * Exposes Windows device enumeration, battery lookups and PnP object lookups to script callers
 * through COM. Each lookup method returns at once and runs the WinRT query on a thread-pool task.
 * It then serializes the result to JSON and passes that string to the callback the caller
 * supplied. No state is kept between calls, and both device-list queries share one projection that
 * reduces each device to its id and enclosure panel.
 */
namespace GarneVel.InjectionObject.Components;

using Evritra.VantageService.Utilities.SerializeUtil;
using GarneVel.InjectionObject.Components.Shared;
using GarneVel.Utilities.COM;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using Windows.Devices.Enumeration;
using Windows.Devices.Enumeration.Pnp;
using Windows.Devices.Power;

[ClassInterface(ClassInterfaceType.None)]
[ComVisible(true)]
public class DeviceManager : EventListener
{
    internal DeviceManager()
    {
    }

    /// <summary>
    /// Access-change monitoring is handed to DeviceWrapper, which returns null when the class has
    /// no access information.
    /// </summary>
    public DeviceWrapper CreateFromDeviceClass(int deviceClass) => DeviceWrapper.CreateFromDeviceClass(deviceClass);

    /// <summary>
    /// The integer is cast straight to DeviceClass, so callers must send that enum's numeric
    /// values.
    /// </summary>
    public void FindAllByDeviceClassAsync(int deviceClass, dynamic resultCallback) =>
         _ = Task.Run(async () =>
         {
             var devices = await DeviceInformation.FindAllAsync((DeviceClass)deviceClass);
             _ = COMHelper.InvokeJsCallBack(resultCallback, ExtractInfoFromDevices(devices));
         });

    public void FindAllBySelectorAsync(string selector, string additionalProperties, dynamic resultCallback) =>
        _ = Task.Run(async () =>
        {
            DeviceInformationCollection devices;
            // additionalProperties is a JSON array of property-name strings; a null or empty
            // string selects the overload without extra properties.
            if (string.IsNullOrEmpty(additionalProperties))
            {
                devices = await DeviceInformation.FindAllAsync(selector);
            }
            else
            {
                var properties = JsonConvert.DeserializeObject<List<string>>(additionalProperties);
                devices = await DeviceInformation.FindAllAsync(selector, properties);
            }

            _ = COMHelper.InvokeJsCallBack(resultCallback, ExtractInfoFromDevices(devices));
        });

    public void BatteryFromIdAsync(string id, dynamic resultCallback) =>
        _ = Task.Run(async () =>
        {
            var device = await Battery.FromIdAsync(id);
            // The null-conditional keeps a missing battery from throwing here; the resulting null
            // report is still passed on to ToJson.
            var result = device?.GetReport();
            _ = COMHelper.InvokeJsCallBack(resultCallback, result.ToJson());
        });

    public void CreatePnpObjectFromIdAsync(int type, string id, string requestedProperties, dynamic resultCallback) =>
        _ = Task.Run(async () =>
        {
            // requestedProperties must also be a JSON string array, and type is cast directly to
            // PnpObjectType.
            var properties = JsonConvert.DeserializeObject<List<string>>(requestedProperties);
            var device = await PnpObject.CreateFromIdAsync((PnpObjectType)type, id, properties);

            _ = COMHelper.InvokeJsCallBack(resultCallback, device.ToJson());
        });

    private string ExtractInfoFromDevices(DeviceInformationCollection devices)
    {
        // Each device becomes { Key = id, Value = { Panel } }, and Value is null when the device
        // has no enclosure data; a front-panel camera, for example, gives Panel = Front.
        var devicesInfo = devices?.Select(x => new { Key = x.Id, Value = x.EnclosureLocation is null ? null : new { Panel = x.EnclosureLocation.Panel } });

        return devicesInfo.ToJson();
    }
}
