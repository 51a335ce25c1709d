using System.Runtime.InteropServices;
using Evritra.VantageService.Utilities.SerializeUtil;
using GarneVel.Utilities.COM;
using Windows.Devices.Geolocation;

namespace GarneVel.InjectionObject.Components
{
    /// <summary>
    /// vantageAPI.GeoLocator: the device's position for the web app (weather, local offers), only
    /// when the user allowed location access. The callback gets
    /// {"status":..,"latitude":..,"longitude":..,"accuracy":..}; status is the access state or "error".
    /// </summary>
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.None)]
    public sealed class GeoLocatorWrapper
    {
        public void GetGeopositionAsync(object callback)
        {
            _ = Task.Run(async () =>
            {
                object result;
                try
                {
                    var access = await Geolocator.RequestAccessAsync();
                    if (access == GeolocationAccessStatus.Allowed)
                    {
                        var position = await new Geolocator().GetGeopositionAsync();
                        var point = position.Coordinate.Point.Position;
                        result = new { status = access.ToString(), latitude = point.Latitude, longitude = point.Longitude, accuracy = position.Coordinate.Accuracy };
                    }
                    else
                    {
                        result = new { status = access.ToString() };
                    }
                }
                catch (Exception e)
                {
                    LogUtil.Logger.Error($"Exception while GetGeopositionAsync. ErrMsg: {e.Message}");
                    result = new { status = "error", message = e.Message };
                }

                COMHelper.InvokeJsCallBack(callback, SerializeUtil.ToJson(result));
            });
        }
    }
}
