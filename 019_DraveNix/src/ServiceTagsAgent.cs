/*
 * Gathers device identity over RPC to the service host: a userName through a token contract, and
 * the serial number and machine type model through a device-info contract with a WMI fallback.
 * Each request is a hand-built JSON envelope of contract, command and payload, sent through
 * RpcClient. The Payload of each reply is itself a JSON string and is parsed a second time.
 * Failures are logged as warnings and leave empty strings rather than throwing.
 */
using GarneVel;
using Evritra.VantageService.Utilities;
using Evritra.VantageService.Utilities.Contract;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Management;

namespace DraveNix
{
    public class ServiceTagsAgent
    {
        public static string GetEvritraId()
        {
            string strLeonovoId = string.Empty;
            try
            {
                string contract = "SystemManagement.EvritraAccount";
                string command = "Get-TokenSilently";
                string appId = "YOUR_APP_ID";
                // The inner payload is embedded as a JSON string value written with single quotes,
                // so it travels as text rather than as a nested object.
                string payload = "{\"contract\":\"" + contract + "\"," +
                                "\"command\":\"" + command + "\"," +
                                "\"payload\":\"{'appId':'" + appId + "'}\"}";

                RpcClient rpcClient = new RpcClient("8EEFA2E8-D033-4A08-A484-139C0B09371D");//ADDIN_ID
                string responseContent = rpcClient.MakeRequest(payload);
                // The reply is double-encoded: the outer Response's Payload is a JSON string that
                // is parsed again to reach userName.
                string rpcResponse = SerializeUtil.Serialization<Response>.FromJson(responseContent).Payload;
                JObject json = SerializeUtil.Serialization<JObject>.FromJson(rpcResponse);
                // If userName is missing, the indexer returns null and ToString throws; the catch
                // turns that into an empty result.
                strLeonovoId = json["userName"].ToString();

            }
            catch (Exception e)
            {
                LogUtil.Logger.Warn("Exception while getting serial number, " + e.Message);
            }

            return strLeonovoId;
        }

        /// <summary>
        /// Tries the device-info contract first and falls back to WMI (Win32_Bios for the serial
        /// number, Win32_ComputerSystemProduct.Name for the MTM) only if either value comes back empty.
        /// </summary>
        public static void GetServiceTag(out string serialnumber,out string mtm)
        {
            serialnumber = string.Empty;
            mtm = string.Empty;
            try
            {
                GetServiceTagByContract(out serialnumber,out mtm);
                // The fallback runs when either value is empty, and then overwrites both from WMI,
                // replacing a partial contract result.
                if (String.IsNullOrEmpty(serialnumber) || String.IsNullOrEmpty(mtm))
                {
                    using (ManagementClass win32Bios = new ManagementClass("Win32_Bios"))
                    using (ManagementObjectCollection instances = win32Bios.GetInstances())
                    {
                        // Both loops break after one item, so only the first instance of each
                        // class is used. If Win32_Bios has no instances, neither value is
                        // replaced.
                        foreach(ManagementObject mo in instances)
                        {
                            // A null property Value throws here, and the outer catch keeps
                            // whatever values were already assigned.
                            serialnumber = mo.Properties["Serialnumber"].Value.ToString();
                            using (ManagementClass win32Product = new ManagementClass("Win32_ComputerSystemProduct"))
                            using (ManagementObjectCollection products = win32Product.GetInstances())
                            {
                                foreach (ManagementObject product in products)
                                {
                                    mtm = product.Properties["Name"].Value.ToString();
                                    break;
                                }
                            }
                            break;
                        }
                    }
                }

            }
            catch (Exception e)
            {
                LogUtil.Logger.Warn("Exception while getting serial number, " + e.Message);
            }
        }

        private static void GetServiceTagByContract(out string sn, out string mtm)
        {
            sn = string.Empty;
            mtm = string.Empty;

            try
            {
                string contract = "VantageService.DeviceInfo";
                string command = "Get-DeviceInfo";

                string payload = "{\"contract\":\"" + contract + "\"," +
                                    "\"command\":\"" + command + "\"," +
                                    "\"payload\":\"\"}";

                RpcClient rpcClient = new RpcClient("8EEFA2E8-D033-4A08-A484-139C0B09371D"/*ADDIN_ID*/);
                string rpcResponse = rpcClient.MakeRequest(payload);
                LogUtil.Logger.Info(rpcResponse);
                // The raw reply and its inner payload are both logged at info level before
                // parsing.
                Response response = SerializeUtil.Serialization<Response>.FromJson(rpcResponse);
                LogUtil.Logger.Info(response.Payload);
                JObject jsonPayload = SerializeUtil.Serialization<JObject>.FromJson(response.Payload);

                // Expects a bios object holding serialNumber and mtm. If mtm is missing, sn keeps
                // its value and mtm stays empty, which still triggers the WMI fallback in the
                // caller.
                sn = jsonPayload["bios"]["serialNumber"].ToString();
                mtm = jsonPayload["bios"]["mtm"].ToString();
            }
            catch (Exception e)
            {
                LogUtil.Logger.Warn("Exception while getting serial number, " + e.Message);
            }
        }
    }
}
