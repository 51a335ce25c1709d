// Run-time stand-in for WinRT's camera enumeration and capture controls (Windows.Devices.Enumeration,
// Windows.Media.Capture, Windows.Media.Devices). The machine's cameras are the subkeys of
// HKCU\Software\Evritra\StandIn\Camera, named by friendly name, with "Panel" (Front/Back); when the key is absent
// the machine has one front camera, "Integrated Camera". Each camera's controls report a plain 0..100 range.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading.Tasks;
using Microsoft.Win32;
using Windows.Foundation;
using WinRTStandIn;

namespace Windows.Devices.Enumeration
{
    public enum DeviceClass { All = 0, AudioCapture = 1, AudioRender = 2, PortableStorageDevice = 3, VideoCapture = 4, ImageScanner = 5, Location = 6 }

    public enum Panel { Unknown = 0, Front = 1, Back = 2, Top = 3, Bottom = 4, Left = 5, Right = 6 }

    public sealed class EnclosureLocation
    {
        internal EnclosureLocation(Panel panel) { Panel = panel; }

        public Panel Panel { get; }
    }

    public sealed class DeviceInformation
    {
        internal const string CameraKeyPath = @"Software\Evritra\StandIn\Camera";

        internal DeviceInformation(string name, Panel panel)
        {
            Name = name;
            Id = @"\\?\USB#VID_0000&PID_0000#" + name;
            EnclosureLocation = new EnclosureLocation(panel);
        }

        public string Name { get; }
        public string Id { get; }
        public EnclosureLocation EnclosureLocation { get; }

        public static IAsyncOperation<DeviceInformationCollection> FindAllAsync(DeviceClass deviceClass)
        {
            var devices = new List<DeviceInformation>();
            if (deviceClass == DeviceClass.VideoCapture || deviceClass == DeviceClass.All)
            {
                using (RegistryKey cameras = Registry.CurrentUser.OpenSubKey(CameraKeyPath))
                {
                    if (cameras == null)
                        devices.Add(new DeviceInformation("Integrated Camera", Panel.Front));
                    else
                        foreach (string name in cameras.GetSubKeyNames())
                            using (RegistryKey camera = cameras.OpenSubKey(name))
                                devices.Add(new DeviceInformation(name, Enum.TryParse(camera.GetValue("Panel") as string, true, out Panel panel) ? panel : Panel.Unknown));
                }
            }
            return new StandInAsync<DeviceInformationCollection>(Task.FromResult(new DeviceInformationCollection(devices)));
        }
    }

    public sealed class DeviceInformationCollection : IReadOnlyList<DeviceInformation>
    {
        private readonly List<DeviceInformation> _devices;

        internal DeviceInformationCollection(List<DeviceInformation> devices) { _devices = devices; }

        public DeviceInformation this[int index] => _devices[index];
        public int Count => _devices.Count;
        public IEnumerator<DeviceInformation> GetEnumerator() => _devices.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => _devices.GetEnumerator();
    }
}

namespace Windows.Media.Capture
{
    using Windows.Media.Devices;

    public enum StreamingCaptureMode { AudioAndVideo = 0, Audio = 1, Video = 2 }

    public enum PhotoCaptureSource { Auto = 0, VideoPreview = 1, Photo = 2 }

    /// <summary>WinRT names a property setter put_X; the code compiled against the winmd calls these.</summary>
    public sealed class MediaCaptureInitializationSettings
    {
        public string AudioDeviceId { get; private set; }
        public string VideoDeviceId { get; private set; }
        public StreamingCaptureMode StreamingCaptureMode { get; private set; }
        public PhotoCaptureSource PhotoCaptureSource { get; private set; }

        public void put_AudioDeviceId(string value) => AudioDeviceId = value;
        public void put_VideoDeviceId(string value) => VideoDeviceId = value;
        public void put_StreamingCaptureMode(StreamingCaptureMode value) => StreamingCaptureMode = value;
        public void put_PhotoCaptureSource(PhotoCaptureSource value) => PhotoCaptureSource = value;
    }

    public sealed class MediaCapture : IDisposable
    {
        public VideoDeviceController VideoDeviceController { get; private set; }

        // WinRT's IClosable, seen by .NET as IDisposable: the capture lets its camera go.
        public void Dispose() => VideoDeviceController = null;

        public IAsyncAction InitializeAsync(MediaCaptureInitializationSettings mediaCaptureInitializationSettings)
        {
            VideoDeviceController = new VideoDeviceController();
            return new StandInAsync<bool>(Task.FromResult(true));
        }
    }
}

namespace Windows.Media.Devices
{
    public sealed class MediaDeviceControlCapabilities
    {
        public bool Supported => true;
        public double Min => 0;
        public double Max => 100;
        public double Step => 1;
        public double Default => 50;
        public bool AutoModeSupported => false;
    }

    public sealed class MediaDeviceControl
    {
        public MediaDeviceControlCapabilities Capabilities { get; } = new MediaDeviceControlCapabilities();
    }

    public sealed class VideoDeviceController
    {
        public MediaDeviceControl Brightness { get; } = new MediaDeviceControl();
        public MediaDeviceControl Contrast { get; } = new MediaDeviceControl();
        public MediaDeviceControl Exposure { get; } = new MediaDeviceControl();
    }
}
