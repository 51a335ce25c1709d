/*
 * Exposes a WinRT MediaCapture object to script callers through COM. Its asynchronous
 * initialization and stream-property calls run as background tasks that report back through script
 * callback objects, and results and properties are returned as JSON strings. InitializeAsync has
 * to succeed first: until then both device controller properties return null, so the getters
 * return null and the Try methods report failure. Capture failures and camera stream state changes
 * are forwarded as events through the inherited DispatchEvent. Close detaches those handlers,
 * disposes the capture object and clears the initialization flag.
 */
using System.Runtime.InteropServices;
using Evritra.VantageService.Utilities;
using Evritra.VantageService.Utilities.SerializeUtil;
using GarneVel.InjectionObject.Components.Shared;
using GarneVel.Utilities.COM;
using Newtonsoft.Json;
using Windows.Foundation;
using Windows.Media.Capture;
using Windows.Media.Devices;
using Windows.Media.MediaProperties;

namespace GarneVel.InjectionObject.Components;

[ComVisible(true)]
[ClassInterface(ClassInterfaceType.None)]
public sealed class MediaCaptureWrapper : EventListener
{
    /// <summary>
    /// Set only after MediaCapture initialization succeeds and cleared by Close; it decides whether
    /// the device controllers are exposed.
    /// </summary>
    private bool _init;

    /// <summary>
    /// Created together with the wrapper, so the constructor can attach the event handlers before
    /// any initialization happens.
    /// </summary>
    private MediaCapture _mediaCapture = new MediaCapture();

    internal MediaCaptureWrapper()
    {
        _mediaCapture.Failed += MediaCapture_Failed;
        _mediaCapture.CameraStreamStateChanged += MediaCapture_CameraStreamStateChanged;
    }

    /// <summary>
    /// Returns null instead of the controller before initialization, so every caller here uses
    /// null-conditional access rather than touching an uninitialized capture object.
    /// </summary>
    public AudioDeviceController AudioDeviceController => _init == false ? null : _mediaCapture.AudioDeviceController;

    public VideoDeviceController VideoDeviceController => _init == false ? null : _mediaCapture.VideoDeviceController;

    /// <summary>
    /// Returns at once and does the work on a thread-pool task. The settings JSON is deserialized
    /// into initialization settings; success calls callback with no arguments. Any failure,
    /// including malformed JSON, calls exceptionCallback with one JSON string holding Message and
    /// HResult.
    /// </summary>
    public void InitializeAsync(string settingStr, object callback, object exceptionCallback)
    {
        Task.Run(async () =>
        {
            try
            {
                LogUtil.Logger.Trace("InitializeAsync start: " + settingStr);
                var settings = JsonConvert.DeserializeObject<MediaCaptureInitializationSettings>(settingStr);
                await _mediaCapture.InitializeAsync(settings!);
                // Set only after the await completes, so the controller properties stay null while
                // initialization is in flight or when it throws.
                _init = true;
                COMHelper.InvokeJsCallBack(callback, null);
                LogUtil.Logger.Trace("InitializeAsync finish: " + settingStr);
            }
            catch (Exception ex)
            {
                COMHelper.InvokeJsCallBack(exceptionCallback,
                    new object[] { new { Message = ex.Message, HResult = ex.HResult }.ToJson() });
                LogUtil.Logger.Trace("InitializeAsync Error: " + settingStr + ", \n" + ex.Message);
            }
        });
    }

    // NOT support
    public void SetEncodingPropertiesAsync(int mediaStreamType, string mediaEncodingProperties, string propertySet,
        object callback, object exceptionCallback)
    {
        // Passes a single plain string to exceptionCallback from a background task and never calls
        // callback. All other parameters are ignored.
        Task.Run(() =>
        {
            COMHelper.InvokeJsCallBack(exceptionCallback, new object[] { "API not support" });
        });
    }

    public void SetVideoStreamPropertiesAsync(int mediaStreamType, string mediaEncodingProperties, object callback)
    {
        Task.Run(async () =>
        {
            try
            {
                // The mediaEncodingProperties JSON is applied; when it is empty the first available
                // properties for the stream type are used. An empty list makes First throw.
                var requestedProperties = string.IsNullOrEmpty(mediaEncodingProperties)
                    ? null
                    : JsonConvert.DeserializeObject<VideoEncodingProperties>(mediaEncodingProperties);
                // A non-null deserialized object wins through the null-coalescing operator. The
                // device's property list is queried only when the JSON string was null or empty.
                var encodingProperties = (IMediaEncodingProperties)requestedProperties ?? VideoDeviceController?
                    .GetAvailableMediaStreamProperties((MediaStreamType)mediaStreamType).First();
                // Before initialization the controller is null and the awaited expression is null,
                // which throws; that failure is reported through callback.
                await VideoDeviceController?.SetMediaStreamPropertiesAsync((MediaStreamType)mediaStreamType,
                    encodingProperties);
                // Success calls callback with no arguments, and failure calls the same callback
                // with an error string. The caller tells the two outcomes apart by whether an
                // argument is present.
                COMHelper.InvokeJsCallBack(callback, null);
            }
            catch (Exception ex)
            {
                // Failures are logged and passed to callback as a JSON string with Message and
                // HResult.
                LogUtil.Logger.Error(ex.Message);
                COMHelper.InvokeJsCallBack(callback,
                    new object[] { new { Message = ex.Message, HResult = ex.HResult }.ToJson() });
            }
        });
    }

    /// <summary>
    /// The integer is cast straight to MediaStreamType, so it must match that enum's values. Before
    /// initialization the result is null rather than a JSON string.
    /// </summary>
    public string GetAvailableVideoStreamProperties(int mediaStreamType)
    {
        return VideoDeviceController?.GetAvailableMediaStreamProperties((MediaStreamType)mediaStreamType).ToJson();
    }

    /// <summary>
    /// Serializes the properties currently applied to the stream, or returns null when the wrapper
    /// is not initialized.
    /// </summary>
    public string GetVideoStreamProperties(int mediaStreamType)
    {
        return VideoDeviceController?.GetMediaStreamProperties((MediaStreamType)mediaStreamType).ToJson();
    }

    /// <summary>
    /// Unlike the video setter, there is no fallback for empty input. Whatever error results from
    /// deserializing or applying the audio properties is reported through callback.
    /// </summary>
    public void SetAudioStreamPropertiesAsync(int mediaStreamType, string encodingProperties, object callback)
    {
        Task.Run(async () =>
        {
            try
            {
                var audioEncodingProperties = JsonConvert.DeserializeObject<AudioEncodingProperties>(encodingProperties);
                await AudioDeviceController?.SetMediaStreamPropertiesAsync((MediaStreamType)mediaStreamType,
                    audioEncodingProperties!);
                COMHelper.InvokeJsCallBack(callback, null);
            }
            catch (Exception ex)
            {
                // As with video, an error is logged and passed to callback as a JSON string.
                LogUtil.Logger.Error(ex.Message);
                COMHelper.InvokeJsCallBack(callback,
                    new object[] { new { Message = ex.Message, HResult = ex.HResult }.ToJson() });
            }
        });
    }

    /// <summary>
    /// Same null-before-initialization behaviour as the video getters, read from the audio
    /// controller.
    /// </summary>
    public string GetAvailableAudioStreamProperties(int mediaStreamType)
    {
        return AudioDeviceController?.GetAvailableMediaStreamProperties((MediaStreamType)mediaStreamType).ToJson();
    }

    public string GetAudioStreamProperties(int mediaStreamType)
    {
        return AudioDeviceController?.GetMediaStreamProperties((MediaStreamType)mediaStreamType).ToJson();
    }

    /// <summary>
    /// Returns JSON with Succeeded and Value. The property name must be one of four lowercase
    /// names, matched exactly. Succeeded stays false and Value stays 0 when the wrapper is not
    /// initialized, the name does not match, the control is null, or TryGetValue fails. For
    /// example, "Brightness" with a capital letter yields Succeeded false and Value 0.
    /// </summary>
    public string TryGetVideoValue(string propertyType)
    {
        var suc = false;
        var value = 0.0;
        if (VideoDeviceController != null)
        {
            switch (propertyType)
            {
                case "brightness":
                    if (VideoDeviceController.Brightness != null)
                    {
                        suc = VideoDeviceController.Brightness.TryGetValue(out value);
                    }

                    break;
                case "contrast":
                    if (VideoDeviceController.Contrast != null)
                    {
                        suc = VideoDeviceController.Contrast.TryGetValue(out value);
                    }

                    break;
                case "focus":
                    if (VideoDeviceController.Focus != null)
                    {
                        suc = VideoDeviceController.Focus.TryGetValue(out value);
                    }

                    break;
                case "exposure":
                    if (VideoDeviceController.Exposure != null)
                    {
                        suc = VideoDeviceController.Exposure.TryGetValue(out value);
                    }

                    break;
            }
        }

        return new { Succeeded = suc, Value = value }.ToJson();
    }

    /// <summary>
    /// Uses the same name matching as TryGetVideoValue but reads whether the control is in
    /// automatic mode. Value defaults to false, so a false Value means something only when
    /// Succeeded is true.
    /// </summary>
    public string TryGetVideoAuto(string propertyType)
    {
        var suc = false;
        var value = false;
        if (VideoDeviceController != null)
        {
            switch (propertyType)
            {
                case "brightness":
                    if (VideoDeviceController.Brightness != null)
                    {
                        suc = VideoDeviceController.Brightness.TryGetAuto(out value);
                    }

                    break;
                case "contrast":
                    if (VideoDeviceController.Contrast != null)
                    {
                        suc = VideoDeviceController.Contrast.TryGetAuto(out value);
                    }

                    break;
                case "focus":
                    if (VideoDeviceController.Focus != null)
                    {
                        suc = VideoDeviceController.Focus.TryGetAuto(out value);
                    }

                    break;
                case "exposure":
                    if (VideoDeviceController.Exposure != null)
                    {
                        suc = VideoDeviceController.Exposure.TryGetAuto(out value);
                    }

                    break;
            }
        }


        return new { Succeeded = suc, Value = value }.ToJson();
    }

    /// <summary>
    /// The handlers are detached before disposal. Afterwards the flag is false, so both controller
    /// properties return null.
    /// </summary>
    public void Close()
    {
        _mediaCapture.Failed -= MediaCapture_Failed;
        _mediaCapture.CameraStreamStateChanged -= MediaCapture_CameraStreamStateChanged;
        _mediaCapture.Dispose();
        _init = false;
        _mediaCapture = null;
    }


    /// <summary>
    /// Turns the failure arguments into JSON with ErrorMessage and ErrorCode and dispatches it
    /// under the event name Failed.
    /// </summary>
    private void MediaCapture_Failed(MediaCapture sender, MediaCaptureFailedEventArgs arg)
    {
        DispatchEvent(nameof(MediaCapture.Failed), new { ErrorMessage = arg.Message, ErrorCode = arg.Code }.ToJson());
    }

    /// <summary>
    /// Passes the event argument object through unchanged, unlike the Failed handler, which
    /// serializes its payload.
    /// </summary>
    private void MediaCapture_CameraStreamStateChanged(MediaCapture sender, object args)
    {
        DispatchEvent(nameof(MediaCapture.CameraStreamStateChanged), args);
    }
}
