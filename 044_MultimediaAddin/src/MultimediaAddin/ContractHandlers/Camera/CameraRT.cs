/*
 * Finds the video capture devices on the front and back panels. For each one it briefly opens a
 * MediaCapture to read the contrast, brightness and exposure capability ranges into a
 * CameraContext list. Loading is lazy and belongs to each instance: Cameras and GetCameraContext
 * both block on Initialize. Initialize does nothing once a full enumeration pass has finished. A
 * device whose panel lookup or capture setup throws is skipped, and the other devices are still
 * processed.
 */
using System.Threading.Tasks;
using System.Collections.Generic;
using System;

using Windows.Media.Capture;
using Windows.Media.Devices;
using Windows.Storage;
using Windows.Graphics.Imaging;
using Windows.Devices.Enumeration;

using MultimediaAddin.PayloadTypes.Camera;

using DeviceId = System.String;
using FriendlyName = System.String;

namespace MultimediaAddin.ContractHandlers.Camera
{
    public sealed class CameraRT
    {
        /// <summary>
        /// Cache filled by Initialize. It holds only Front or Rear contexts, in enumeration order.
        /// </summary>
        private List<CameraContext> _camContextList = new List<CameraContext>();
        /// <summary>
        /// Set only after the device loop finishes. If FindAllAsync throws, it stays false and the
        /// next access enumerates again. Failures on single devices do not stop it from being set.
        /// </summary>
        private bool _init = false;
        private Windows.Devices.Enumeration.Panel _panel;

        public CameraRT()
        {
        }

        private async Task Initialize()
        {
            if (_init)
               return;
            
            try
            {
                DeviceInformationCollection devices = await DeviceInformation.FindAllAsync(Windows.Devices.Enumeration.DeviceClass.VideoCapture);

                foreach (DeviceInformation device in devices)
                {
                    // Each device has its own try block, so a device whose enclosure location or
                    // capture setup throws is logged and skipped without losing the others.
                    try
                    {
                        Windows.Devices.Enumeration.Panel panel = device.EnclosureLocation.Panel;

                        // Devices on any panel other than Front or Back add no context.
                        if (panel == Windows.Devices.Enumeration.Panel.Front)
                        {
                            MediaCapture mediaCaptureMgrFront = new MediaCapture();
                            try
                            {
                            var settingsF = new MediaCaptureInitializationSettings();
                            // The empty audio id together with Video-only streaming opens just the
                            // camera, with no audio device.
                            settingsF.AudioDeviceId = "";
                            settingsF.VideoDeviceId = device.Id;
                            settingsF.StreamingCaptureMode = StreamingCaptureMode.Video;
                            settingsF.PhotoCaptureSource = PhotoCaptureSource.Auto;
                            // Initialize MediaCapture
                            await mediaCaptureMgrFront.InitializeAsync(settingsF);

                            // The controller comes from the initialized MediaCapture, so the
                            // capability values are read only while this capture is open.
                            VideoDeviceController controllerF = mediaCaptureMgrFront.VideoDeviceController;

                            // The context is built inside the Add call, so it is added only if
                            // every capability read succeeds. The Step value is stored as Delta.
                            _camContextList.Add(new CameraContext { FriendlyName = device.Name, SymbolicId = device.Id, Location = CameraLocation.Front,
                                ContrastInfo = new MediaControlInformation {
                                    FriendlyName = device.Name,
                                    Id = device.Id,
                                    Minimum = controllerF.Contrast.Capabilities.Min,
                                    Maximum = controllerF.Contrast.Capabilities.Max,
                                    Delta = controllerF.Contrast.Capabilities.Step,
                                    Default = controllerF.Contrast.Capabilities.Default,
                                    AutoModeSupported = controllerF.Contrast.Capabilities.AutoModeSupported
                                },
                                BrightnessInfo = new MediaControlInformation
                                {
                                    FriendlyName = device.Name,
                                    Id = device.Id,
                                    Minimum = controllerF.Brightness.Capabilities.Min,
                                    Maximum = controllerF.Brightness.Capabilities.Max,
                                    Delta = controllerF.Brightness.Capabilities.Step,
                                    Default = controllerF.Brightness.Capabilities.Default,
                                    AutoModeSupported = controllerF.Brightness.Capabilities.AutoModeSupported
                                },
                                ExposureInfo = new MediaControlInformation
                                {
                                    FriendlyName = device.Name,
                                    Id = device.Id,
                                    Minimum = controllerF.Exposure.Capabilities.Min,
                                    Maximum = controllerF.Exposure.Capabilities.Max,
                                    Delta = controllerF.Exposure.Capabilities.Step,
                                    Default = controllerF.Exposure.Capabilities.Default,
                                    AutoModeSupported = controllerF.Exposure.Capabilities.AutoModeSupported
                                }
                            });
                            }
                            finally
                            {
                                // Disposing in finally releases the camera even when
                                // InitializeAsync or a capability read throws. The exception then
                                // reaches the per-device catch.
                                mediaCaptureMgrFront.Dispose();
                            }
                            mediaCaptureMgrFront = null;
                        }

                        // Uses the same probing as the front branch but records
                        // CameraLocation.Rear. A device matches only one of the two panel tests.
                        if (panel == Windows.Devices.Enumeration.Panel.Back)
                        {
                            MediaCapture mediaCaptureMgrRear = new MediaCapture();
                            try
                            {
                            var settingsR = new MediaCaptureInitializationSettings();
                            settingsR.AudioDeviceId = "";
                            settingsR.VideoDeviceId = device.Id;
                            settingsR.StreamingCaptureMode = StreamingCaptureMode.Video;
                            settingsR.PhotoCaptureSource = PhotoCaptureSource.Auto;
                            await mediaCaptureMgrRear.InitializeAsync(settingsR);
                            VideoDeviceController controllerR = mediaCaptureMgrRear.VideoDeviceController;

                            _camContextList.Add(new CameraContext {
                                FriendlyName = device.Name,
                                SymbolicId = device.Id,
                                Location = CameraLocation.Rear,
                                ContrastInfo = new MediaControlInformation
                                {
                                    FriendlyName = device.Name,
                                    Id = device.Id,
                                    Minimum = controllerR.Contrast.Capabilities.Min,
                                    Maximum = controllerR.Contrast.Capabilities.Max,
                                    Delta = controllerR.Contrast.Capabilities.Step,
                                    Default = controllerR.Contrast.Capabilities.Default,
                                    AutoModeSupported = controllerR.Contrast.Capabilities.AutoModeSupported
                                },
                                BrightnessInfo = new MediaControlInformation
                                {
                                    FriendlyName = device.Name,
                                    Id = device.Id,
                                    Minimum = controllerR.Brightness.Capabilities.Min,
                                    Maximum = controllerR.Brightness.Capabilities.Max,
                                    Delta = controllerR.Brightness.Capabilities.Step,
                                    Default = controllerR.Brightness.Capabilities.Default,
                                    AutoModeSupported = controllerR.Brightness.Capabilities.AutoModeSupported
                                },
                                ExposureInfo = new MediaControlInformation
                                {
                                    FriendlyName = device.Name,
                                    Id = device.Id,
                                    Minimum = controllerR.Exposure.Capabilities.Min,
                                    Maximum = controllerR.Exposure.Capabilities.Max,
                                    Delta = controllerR.Exposure.Capabilities.Step,
                                    Default = controllerR.Exposure.Capabilities.Default,
                                    AutoModeSupported = controllerR.Exposure.Capabilities.AutoModeSupported
                                }
                            });
                            }
                            finally
                            {
                                // As in the front branch, the camera is released whether or not
                                // probing succeeded.
                                mediaCaptureMgrRear.Dispose();
                            }

                            mediaCaptureMgrRear = null;
                        }
                    }
                    catch(Exception e)
                    {
                        // Failures are written only to debug output. The device is left out of
                        // _camContextList.
                        System.Diagnostics.Debug.WriteLine(""+ e.ToString());
                    }
                }

                _init = true;
            }
            catch(Exception e)
            {
                // A failed enumeration leaves _init false and the list as it was, so a later
                // access tries again.
                System.Diagnostics.Debug.WriteLine(e.ToString());
            }
        }

        public List<CameraContext> Cameras
        {
            get
            {
                // Blocks the caller until Initialize finishes. Then it returns the live cache
                // list, not a copy, so changes made by callers alter what GetCameraContext
                // searches.
                AsyncHelper.RunSync(() => Initialize());
                return _camContextList;
            }
        }

        public CameraContext GetCameraContext(CameraLocation loc)
        {
            AsyncHelper.RunSync(() => Initialize());
            CameraContext context = null;
            // There is no break, so when several cameras share a location the last one in
            // enumeration order is returned. If none match, it returns null, and CameraDS takes
            // that as the signal to use its core-info fallback.
            foreach (var o in _camContextList)
            {
                if (o.Location == loc)
                    context = o;
            }

            return context;
        }
    }
}
