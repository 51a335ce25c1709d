// Telemetry stand-in: the product uploads these events to its telemetry cloud, which is not
// here. Events are written to the log and sending goes nowhere; LogEvent answers true.
using System.Threading.Tasks;
using Evritra.VantageService.Utilities.LogUtil;
using Newtonsoft.Json;

namespace Evritra.VantageService.Utilities.TelemetryClient
{
    public class TelemetryLogger
    {
        private readonly string _product;
        private readonly string _version;

        public TelemetryLogger(string product, string version, string appKey)
        {
            _product = product;
            _version = version;
        }

        public Task<bool> LogEvent(string eventName, object data, string eventType = null)
        {
            Logger.Trace($"Telemetry {_product} {_version} {eventName}: {JsonConvert.SerializeObject(data)}");
            return Task.FromResult(true);
        }

        public void ActivateUploading()
        {
        }
    }
}
