// Stand-in for the parts-sale server that 044's newer battery toast asks whether a battery can be bought for the
// machine, on 127.0.0.1 (the listener of stubs/DownloadServer): GET /api/v4/upsell/parts/availabilitycheck?
// commodityId=BATTERY&sn=..&mtm=..&countryCode=..&... answers {"code":0,"data":{"partIframe":..}} when
// <folder>/parts.json ([{"sn","mtm","countryCode","partIframe"}]) holds an entry of that serial, MTM and country code
// (ignoring case), else {"code":1,"data":null}. Each request is printed on a line. Start:
//   mono PartsSaleStandIn.exe <port> <folder>
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using DownloadServerStandIn;
using Newtonsoft.Json.Linq;

namespace PartsSaleStandIn
{
    public sealed class PartsSaleServer : DownloadServer
    {
        public PartsSaleServer(int port, string folder)
            : base(port, folder)
        {
        }

        public static new int Main(string[] args) => Run(args, (port, folder) => new PartsSaleServer(port, folder));

        protected override void Answer(HttpListenerRequest request, HttpListenerResponse response, string root)
        {
            Console.WriteLine(request.Url);
            if (request.Url.AbsolutePath != "/api/v4/upsell/parts/availabilitycheck")
            {
                response.StatusCode = 404;
                return;
            }
            var part = JArray.Parse(File.ReadAllText(Path.Combine(root, "parts.json"))).FirstOrDefault(p => new[] { "sn", "mtm", "countryCode" }.All(
                name => string.Equals((string)p[name], request.QueryString[name] ?? "", StringComparison.OrdinalIgnoreCase)));
            var body = Encoding.UTF8.GetBytes(part == null
                ? "{\"code\":1,\"data\":null}"
                : new JObject { ["code"] = 0, ["data"] = new JObject { ["partIframe"] = part["partIframe"] } }.ToString());
            response.ContentType = "application/json";
            response.OutputStream.Write(body, 0, body.Length);
        }
    }
}
