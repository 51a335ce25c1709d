/*
 * Gives script callers a COM-visible front for a metrics delivery service. The session id, retry
 * count and enabled flag read and write straight through to that service, Init sets its endpoint,
 * and both send methods pass data directly to it, the plain one with an empty options string. It
 * also produces random GUID strings and a salted SHA-256 hex hash of a device serial number.
 */
using System.Runtime.InteropServices;
using Evritra.VantageService.Utilities;
using GarneVel.Features.Metrics.Services;

namespace GarneVel.InjectionObject.Components;

[ComVisible(true)]
[ClassInterface(ClassInterfaceType.None)]
public sealed class MetricsClient
{
    private readonly MetricsDeliveryService _metricsDeliveryService;

    internal MetricsClient(MetricsDeliveryService metricsDeliveryService)
    {
        _metricsDeliveryService = metricsDeliveryService;
    }

    public string AppSessionId => _metricsDeliveryService.AppSessionId;

    /// <summary>
    /// A constant true that does not depend on the service's state.
    /// </summary>
    public bool NeedReportError => true;

    public int MaxRetryCount
    {
        get => _metricsDeliveryService.MaxRetryCount;
        set => _metricsDeliveryService.MaxRetryCount = value;
    }

    public bool Enabled
    {
        get => _metricsDeliveryService.MetricsEnabled;
        set => _metricsDeliveryService.MetricsEnabled = value;
    }


    public void Init(string ludpUrl)
    {
        _metricsDeliveryService.SetEndPoint(ludpUrl);
    }

    public void SendAsync(string metricData)
    {
        _metricsDeliveryService.SendAsync(metricData, string.Empty);
    }

    public void SendAsyncEx(string metricData, string options)
    {
        _metricsDeliveryService.SendAsync(metricData, options);
    }


    /// <summary>
    /// An empty format string gives the default hyphenated form of 32 hex digits, with a new value
    /// on every call.
    /// </summary>
    public string GetGuid()
    {
        return Guid.NewGuid().ToString("");
    }

    /// <summary>
    /// A fixed prefix string is prepended to the serial number before UTF-8 encoding and SHA-256
    /// hashing. The same serial therefore always maps to the same 64-character hex string. A null
    /// serial concatenates as empty, so it hashes the same as an empty serial.
    /// </summary>
    public string GetHashForDeviceID(string serialNumber)
    {
        var serialNumberBuffer = Windows.Security.Cryptography.CryptographicBuffer.ConvertStringToBinary(
            "<HASH_SALT_PLACEHOLDER>" + serialNumber, Windows.Security.Cryptography.BinaryStringEncoding.Utf8);

        var hashAlg =
            Windows.Security.Cryptography.Core.HashAlgorithmProvider.OpenAlgorithm(
                Windows.Security.Cryptography.Core.HashAlgorithmNames.Sha256);
        if (hashAlg == null)
        {
            LogUtil.Logger.Error("GetHashForDeviceID: OpenAlgorithm returned null.");
            return string.Empty;
        }

        var hash = hashAlg.HashData(serialNumberBuffer);
        // A length mismatch is only logged, and the hash is still encoded and returned.
        if (hash.Length != hashAlg.HashLength)
        {
            LogUtil.Logger.Info("MetricsManager: There was an error creating the hash for DeviceID");
        }

        return Windows.Security.Cryptography.CryptographicBuffer.EncodeToHexString(hash);
    }

    public void FlushQueue(bool enable)
    {
    }

    public void SendFinishMetric(bool allow)
    {
    }
}
