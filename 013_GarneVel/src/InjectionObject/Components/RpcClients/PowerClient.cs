/*
 * Exposes power, battery, cooling and Smart Standby operations to COM callers by forwarding each
 * public method to one of two RPC client objects and packaging the outcome. Smart Standby methods
 * go through SmartStandbyConnect and _rpcSsClient; all other public methods go through Connect and
 * _rpcClient. Each connect helper initializes its client lazily and caches success in a flag, and
 * a nonzero result from most later calls clears that flag so the next call initializes again.
 * Getters return a JSON string built from an anonymous object holding the RPC result code and the
 * values read back, while most setters return the raw int code. A few Task.Run wrappers run
 * synchronous getters and setters on the thread pool.
 */
#pragma warning disable CS8618
#pragma warning disable CS8601
#pragma warning disable CS8632
#pragma warning disable IDE0060
#pragma warning disable IDE0052
#pragma warning disable IDE0290

namespace GarneVel.InjectionObject.Components.RpcClients
{
    using SmartStandbyClient;
    using System;
    using System.Collections.Generic;
    using System.Diagnostics.CodeAnalysis;
    using System.IO;
    using System.Runtime.InteropServices;
    using System.Text;
    using System.Threading.Tasks;
    using System.Xml;
    using System.Xml.Linq;
    using ThinkPowerClient;
    using LogUtil = Evritra.VantageService.Utilities.LogUtil;
    using Evritra.VantageService.Utilities.SerializeUtil;

    /// <summary>
    /// For Rpc calls to the Power plugin
    /// </summary>
    [ClassInterface(ClassInterfaceType.None)]
    [ComVisible(true)]
    public sealed class PowerClient
    {
        /// <summary>
        /// Client for every non-Smart-Standby call. It is created once in the constructor and
        /// initialized through Connect before each use, never directly by a public method.
        /// </summary>
        private readonly ThinkPowerClient.RpcClient _rpcClient;
        /// <summary>
        /// Client for the Smart Standby calls. SmartStandbyConnect initializes it lazily, and no
        /// public method calls it before that helper has returned true.
        /// </summary>
        private readonly SmartStandbyClient.RpcClient _rpcSsClient;
        /// <summary>
        /// Set to true only when _rpcClient.ClientInitialize returns 0. While it is true, Connect
        /// skips initialization. The power and battery methods set it back to false after a failed
        /// call, so the next Connect retries initialization.
        /// </summary>
        private bool _isHsaSupport = false;
        /// <summary>
        /// Plays the same role as _isHsaSupport for _rpcSsClient. SmartStandbyConnect sets it after
        /// a successful initialization, and any Smart Standby method whose result is nonzero clears
        /// it.
        /// </summary>
        private bool _isSsHsaSupport = false;
        /// <summary>
        /// Initializes a new instance of the <see cref="PowerClient"/> class.
        /// </summary>
        public PowerClient()
        {
            // Both clients are only constructed here, not initialized. Initialization happens on
            // the first method call that needs each client, and it is retried after failures.
            _rpcClient = new ThinkPowerClient.RpcClient();
            _rpcSsClient = new SmartStandbyClient.RpcClient();
        }

        #region Smart Standby

        /// <summary>
        /// Get Smart Standby capability.
        /// </summary>
        /// <returns>True; supported, False; not supported.</returns>
        public bool ClientGetSmartStandbyCapability()
        {
            // Capability here means the Smart Standby client could be initialized. A true result
            // also leaves _isSsHsaSupport set, so the following Smart Standby calls skip
            // initialization.
            return SmartStandbyConnect();
        }

        /// <summary>
        /// Get Smart Standby capability.
        /// </summary>
        /// <returns>Smart Standby enabled state. <para/>
        ///                                     0 : disabled, <para/>
        ///                                     1 : enabled, <para/>
        ///                                     9999: SS not supported, <para/>
        ///                                    -1: fail to read / power not initialized
        ///          </returns>
        public string ClientGetSmartStandbyEnabled()
        {
            // -1 stays as the reported result when SmartStandbyConnect fails, because the RPC is
            // then never called and bEnabled keeps its false default.
            int dwResult = -1;
            bool bEnabled = false;

            if (SmartStandbyConnect())
            {
                // The enabled state comes back through the ref argument, and the status code is
                // the return value.
                dwResult = _rpcSsClient.ClientGetSmartStandbyEnabled(ref bEnabled);
            }

            // Any nonzero code, including the -1 left by a failed connect, clears the cached
            // connection flag. The next Smart Standby call then runs initialization again instead
            // of trusting a stale connection.
            if (dwResult != 0)
            {
                _isSsHsaSupport = false;
            }

            // The trace records both the code and the flag, so a skipped call shows up as, for
            // example, "-1 - False".
            LogUtil.Logger.Trace($"ClientGetSmartStandbyEnabled {dwResult} - {bEnabled}");

            // Callers get result and value together. Value is false both when Smart Standby is
            // disabled and when the call was skipped, so result must be checked before value is
            // trusted.
            return SerializeUtil.ToJson(new { result = dwResult, value = bEnabled });
        }

        /// <summary>
        /// ClientGetActiveStartEnd to support 1.8 Smart Standby API.
        /// </summary>
        /// <returns>start time and end time of Smart Standby, default "09:00-18:00".</returns>
        public string ClientGetActiveStartEnd()
        {
            // -1 marks a skipped call.
            int dwResult = -1;
            // The default window is what value carries when the connection fails, since the RPC
            // that would fill strValue is never reached.
            string strValue = "09:00-18:00";

            if (SmartStandbyConnect())
            {
                // The service fills strValue by reference with the current start–end window.
                dwResult = _rpcSsClient.ClientGetActiveStartEnd(ref strValue);
            }

            // A failed read clears _isSsHsaSupport but leaves strValue as it is, so the JSON may
            // still hold the default window alongside a nonzero result.
            if (dwResult != 0)
            {
                _isSsHsaSupport = false;
            }

            // The time window string is passed on unparsed; splitting it into start and end is
            // left to the caller.
            return SerializeUtil.ToJson(new { result = dwResult, value = strValue });
        }

        /// <summary>
        /// ClientGetDaysOfWeekOff to support 1.8 Smart Standby API.
        /// </summary>
        /// <returns>the days of week that will not enter Smart Standby.</returns>
        public string ClientGetDaysOfWeekOff()
        {
            // result_code stays -1 and weekoffStr stays empty unless the connection and the call
            // both succeed.
            int result_code = -1;
            string weekoffStr = string.Empty;
            int days_of_week_off = 0;

            if (SmartStandbyConnect())
            {
                // The service returns a bit mask rather than names. Bits 1 through 7 stand for
                // Sunday through Saturday in that order, and a set bit marks a day that is not
                // off.
                result_code = _rpcSsClient.ClientGetDaysOfWeekOff(ref days_of_week_off);
            }

            if (result_code == 0)
            {
                string weekOff = string.Empty;
                // Index i in this list pairs with bit i + 1 of the mask. The order must match the
                // shifts used in ClientSetDaysOfWeekOff, or names and days drift apart.
                List<string> weeks = new List<string>() { "sun", "mon", "tue", "wed", "thurs", "fri", "sat" };

                // A mask of exactly 1 is a special case that decodes to the five weekdays. Any
                // other value goes through the bit loop, where bit 0 is never examined.
                if (days_of_week_off == 1)
                {
                    weekOff = "mon,tue,wed,thurs,fri";
                }
                else
                {
                    // Worked example: mask 124 has bits 2 to 6 set (Monday to Friday), leaving
                    // bits 1 and 7 clear, so the loop yields "sun,sat". Mask 0 lists all seven
                    // names, and mask 254 yields an empty string.
                    for (int i = 0; i < 7; i++)
                    {
                        if (((days_of_week_off >> (i + 1)) & 1) != 1)
                        {
                            // A comma is added only before the second and later names, so the
                            // result never starts or ends with one.
                            if (weekOff != string.Empty)
                            {
                                weekOff += ",";
                            }

                            weekOff += weeks[i];
                        }
                    }
                }

                // The joined names are copied out only on success. On any failure path, value
                // stays the empty string.
                weekoffStr = weekOff;
            }
            else
            {
                // A nonzero code, including -1 from a failed connect, clears the cached Smart
                // Standby connection.
                _isSsHsaSupport = false;
            }

            // Value is a comma-separated list of the short names above, in Sunday-to-Saturday
            // order.
            return SerializeUtil.ToJson(new { result = result_code, value = weekoffStr });
        }

        /// <summary>
        /// ClientSetSmartStandby to support 1.8 Smart Standby API.
        /// </summary>
        /// <param name="isEnabled">bool value.</param>
        /// <returns> 0: success, 1: fail, 9999: SS not supported.</returns>
        public int ClientSetSmartStandby(bool isEnabled)
        {
            // -1 is returned unchanged if the connection fails.
            int dwResult = -1;

            if (SmartStandbyConnect())
            {
                // isEnabled is forwarded as it is; this method does no mapping of it.
                dwResult = _rpcSsClient.ClientSetSmartStandby(isEnabled);
            }

            // A failed set clears _isSsHsaSupport, so the next call re-initializes before trying
            // again.
            if (dwResult != 0)
            {
                _isSsHsaSupport = false;
            }

            // The raw service code goes back to the caller, without JSON wrapping.
            return dwResult;
        }

        /// <summary>
        /// ClientSetDaysOfWeekOff to support 1.8 Smart Standby API.
        /// </summary>
        /// <param name="weekOff">return value.</param>
        /// <returns> 0: success, 1: fail, 9999: SS not supported.</returns>
        public int ClientSetDaysOfWeekOff(string weekOff)
        {
            // -1 is returned when the connection cannot be made, before weekOff is even examined.
            int dwResult = -1;

            if (SmartStandbyConnect())
            {
                // This is the inverse of the decoding in ClientGetDaysOfWeekOff: each day whose
                // name is absent from weekOff gets its bit set. For example, "sun,sat" yields
                // 4+8+16+32+64 = 124, and an empty string sets all seven bits, giving 254.
                int days_of_week_off = 0;
                // Matching is a case-sensitive substring search, in any order and with any
                // separator. Thursday is recognized only through "thurs". weekOff must not be
                // null, because IndexOf is called on it directly. This encoder never produces the
                // special mask 1 that the getter decodes.
                days_of_week_off =
                        (weekOff.IndexOf("sun") < 0 ? 0x1 << 1 : 0x0)
                        | (weekOff.IndexOf("mon") < 0 ? 0x1 << 2 : 0x0)
                        | (weekOff.IndexOf("tue") < 0 ? 0x1 << 3 : 0x0)
                        | (weekOff.IndexOf("wed") < 0 ? 0x1 << 4 : 0x0)
                        | (weekOff.IndexOf("thurs") < 0 ? 0x1 << 5 : 0x0)
                        | (weekOff.IndexOf("fri") < 0 ? 0x1 << 6 : 0x0)
                        | (weekOff.IndexOf("sat") < 0 ? 0x1 << 7 : 0x0);
                // Only the integer mask crosses the RPC boundary; the day names themselves are
                // never sent.
                dwResult = _rpcSsClient.ClientSetDaysOfWeekOff(days_of_week_off);
            }

            // A nonzero result drops the cached connection, so the next Smart Standby call
            // re-initializes.
            if (dwResult != 0)
            {
                _isSsHsaSupport = false;
            }

            return dwResult;
        }

        /// <summary>
        /// Set attribute value of "ActiveStartEnd".
        /// </summary>
        /// <param name="timeStartEnd">Time start - end string ("09:00-18:00").</param>
        /// <returns>0 : SetBIOSSetting succeeded<br/>
        /// 1 : SetBIOSSetting failed<br/>
        /// 3 : File Mapping failed<br/>
        /// 4 : Failed to Serialize XML<br/>
        /// 9999: SS not supported<br/>
        /// 5 : Failed to find encryption key<br/></returns>
        public int ClientSetActiveStartEnd(string timeStartEnd)
        {
            // -1 is the result when no connection could be made.
            int dwResult = -1;

            if (SmartStandbyConnect())
            {
                // The time string is forwarded unchanged. This method does not check it against
                // the format shown in the summary.
                dwResult = _rpcSsClient.ClientSetActiveStartEnd(timeStartEnd);
            }

            // Any code other than 0, including the documented failure codes, clears
            // _isSsHsaSupport.
            if (dwResult != 0)
            {
                _isSsHsaSupport = false;
            }

            return dwResult;
        }

        /// <summary>
        /// ClientIsAutonomic to support 1.8 Smart Standby API.
        /// </summary>
        /// <returns>Autonomic mode state: true - autonomic enabled, false - autonomic disabled. </returns>
        public string ClientIsAutonomic()
        {
            // -1 and false are reported together whenever the Smart Standby client cannot be
            // initialized.
            int result_code = -1;
            bool autonomic_status = false;

            if (SmartStandbyConnect())
            {
                // The autonomic state returns through the ref argument.
                result_code = _rpcSsClient.ClientIsAutonomic(ref autonomic_status);
            }

            // A nonzero code resets the cached connection flag. The JSON still carries whatever
            // autonomic_status holds at this point.
            if (result_code != 0)
            {
                _isSsHsaSupport = false;
            }

            // Like the other Smart Standby getters, this pairs the code with the value so the
            // caller can tell a false state from a failed read.
            return SerializeUtil.ToJson(new { result = result_code, value = autonomic_status });
        }

        /// <summary>
        /// Enable/disable autonomic mode.
        /// </summary>
        /// <param name="isEnabled">0 : autonomic mode enabled,<br/>
        /// !0 (1): autonomic mode disabled.</param>
        /// <returns>0 : autonomic mode setting success<br/>
        /// 1 : autonomic mode setting fail<br/>
        /// 9999: SS not supported<br/></returns>
        public int ClientSetAutonomic(bool isEnabled)
        {
            // -1 stands for a skipped call.
            int dwResult = -1;

            if (SmartStandbyConnect())
            {
                // The bool is passed straight through; this method does not translate it into the
                // numeric values described in the summary.
                dwResult = _rpcSsClient.ClientSetAutonomic(isEnabled);
            }

            // Clearing the flag here means a later call re-runs SmartStandbyConnect
            // initialization.
            if (dwResult != 0)
            {
                _isSsHsaSupport = false;
            }

            return dwResult;
        }
        /// <summary>
        /// Check if presence data is sufficient to make Smart Standby decisions
        /// </summary>
        /// <returns>0 : check success<br/>
        /// 1 : check failed<br/>
        /// -2147352571: the presence data amount is less than the learning head</returns>
        public string ClientIsPresenceDataSufficient()
        {
            // Defaults report -1 and insufficient data when no connection is made.
            int result_code = -1;
            bool pbIsSufficient = false;
            if (SmartStandbyConnect())
            {
                // The sufficiency answer comes back by reference. The documented negative code
                // arrives as result_code and is treated like any other failure below.
                result_code = _rpcSsClient.ClientIsPresenceDataSufficient(ref pbIsSufficient);
            }

            // Every nonzero code, including the documented negative one for too little presence
            // data, clears _isSsHsaSupport, so the next call re-initializes.
            if (result_code != 0)
            {
                _isSsHsaSupport = false;
            }

            // Value is false by default, so a skipped or failed call reads as insufficient data.
            return SerializeUtil.ToJson(new { result = result_code, value = pbIsSufficient });
        }

        /// <summary>
        /// Get user presence intervals learned by Smart Standby
        /// </summary>
        /// <returns>Intervals xml string</returns>
        public string ClientGetUserPresenceIntervals()
        {
            // -1 marks that the connection or the call did not happen.
            int result_code = -1;
            // Raw XML as the service returns it, possibly with leading characters before the first
            // element.
            string intervalsXml = string.Empty;
            // rtn holds the reparsed XML. It stays empty on a failed call, on empty input, or when
            // parsing throws.
            string rtn = string.Empty;

            if (SmartStandbyConnect())
            {
                // The interval XML comes back by reference into intervalsXml.
                result_code = _rpcSsClient.ClientGetUserPresenceIntervals(ref intervalsXml);
            }

            // Parsing is attempted only after a successful call. On failure the flag is cleared
            // and value stays empty.
            if (result_code != 0)
            {
                _isSsHsaSupport = false;
            }
            else
            {
                // Try to parse the retrieved XML and extract the query properties
                try
                {
                    // An empty or null string skips parsing, leaving rtn empty while result is
                    // still 0.
                    if (!string.IsNullOrEmpty(intervalsXml))
                    {
                        // These reader settings make any DTD in the input throw an XmlException
                        // and cap entity expansion at one character. Either way, the exception
                        // lands in the catch below instead of reaching the caller.
                        XmlReaderSettings xmlSettings = new XmlReaderSettings();
                        xmlSettings.DtdProcessing = DtdProcessing.Prohibit;
                        xmlSettings.MaxCharactersFromEntities = 1;

                        // Load the retrieved XML into the reader
                        using (XmlReader xtr = XmlReader.Create(new MemoryStream(Encoding.UTF8.GetBytes(intervalsXml.Remove(0, intervalsXml.IndexOf('<')))), xmlSettings))
                        {
                            // Everything before the first '<' is removed first. If the string has
                            // no '<', IndexOf gives -1, Remove throws ArgumentOutOfRangeException
                            // and rtn stays empty. XDocument.ToString writes the tree back
                            // indented and without the XML declaration.
                            rtn = XDocument.Load(xtr).ToString();
                        }

                    }
                }
                catch (Exception e)
                {
                    // Parse errors are logged and swallowed, so the caller sees result 0 with an
                    // empty value instead of an exception.
                    LogUtil.Logger.Error($"ClientGetUserPresenceIntervals error: {e.Message}");
                }
            }

            // Result reflects only the RPC call; a parse failure shows up only as an empty value.
            return SerializeUtil.ToJson(new { result = result_code, value = rtn });
        }

        /// <summary>
        /// Get active hours learned by Smart Standby.
        /// </summary>
        /// <returns>Active hours xml string</returns>
        public string ClientGetActiveHours()
        {
            // -1 and an empty string are returned when the Smart Standby client cannot be
            // initialized.
            int result_code = -1;
            string activeHoursXml = string.Empty;

            if (SmartStandbyConnect())
            {
                // The active-hours XML comes back by reference.
                result_code = _rpcSsClient.ClientGetActiveHours(ref activeHoursXml);
            }

            // A nonzero result clears the cached Smart Standby connection.
            if (result_code != 0)
            {
                _isSsHsaSupport = false;
            }

            // Unlike ClientGetUserPresenceIntervals, this XML is passed through exactly as
            // received, with no trimming or reparsing.
            return SerializeUtil.ToJson(new { result = result_code, value = activeHoursXml });
        }

        /// <summary>
        /// ClientGetServiceSpecVer to support 1.8 Smart Standby API.
        /// </summary>
        /// <returns>Smart Standby service spec version.</returns>
        public string ClientGetServiceSpecVer()
        {
            // -1 marks a skipped call.
            int result_code = -1;
            // specVersion starts at 1, and that is what value holds whenever the connection fails.
            int specVersion = 1;

            if (SmartStandbyConnect())
            {
                // The spec version comes back by reference.
                result_code = _rpcSsClient.ClientGetServiceSpecVer(ref specVersion);
            }

            // Any nonzero result clears _isSsHsaSupport.
            if (result_code != 0)
            {
                _isSsHsaSupport = false;
            }

            // Value is an integer version, not a string.
            return SerializeUtil.ToJson(new { result = result_code, value = specVersion });
        }

        #endregion Smart Standby

        #region Extreme Battery and Snake

        /// <summary>
        /// ClientSetChargeThreshold to support 1.8 Extreme Battery API.
        /// </summary>
        /// <param name="slotnum">1-based slot number</param>
        /// <param name="startval">charge start percentage value</param>
        /// <param name="stopval">charge stop percentage value</param>
        /// <returns>return value</returns>
        public int ClientSetChargeThreshold(int slotnum, int startval, int stopval)
        {
            // -1 is returned if Connect cannot initialize _rpcClient.
            int dwResult = -1;

            if (Connect())
            {
                // The arguments are forwarded without validation. Slot range and start/stop
                // ordering are left to the RPC, unlike ClientGetChargeThresholdInfo, which checks
                // the slot itself.
                dwResult = _rpcClient.ClientSetChargeThreshold(slotnum, startval, stopval);
            }

            // A nonzero code clears _isHsaSupport, so the next power call re-runs
            // ClientInitialize.
            if (dwResult != 0)
            {
                _isHsaSupport = false;
            }

            // The raw status code goes back to the caller.
            return dwResult;
        }

        /// <summary>
        /// ClientGetChargeThresholdInfo to support 1.8 Extreme Battery API.
        /// </summary>
        /// <param name="slotnum">1-based slot number</param>
        public string ClientGetChargeThresholdInfo(int slotnum)
        {
            // dwResult keeps -1 for both the early slot rejection and a failed connect, so callers
            // cannot tell the two apart from result alone.
            int dwResult = -1;
            bool supported = false;
            bool support_Inhibit_If_ACR = false;
            int start_val = 0;
            int stop_val = 0;

            // Only slots 1 and 2 are accepted. For example, slotnum 0 or 3 returns result -1 with
            // all defaults, without connecting and without touching _isHsaSupport.
            if (slotnum < 1 || slotnum > 2)
            {
                return SerializeUtil.ToJson(new
                {
                    result = dwResult,
                    supported,
                    support_Inhibit_If_ACR,
                    start_val,
                    stop_val
                });
            }

            // Connect runs only after the slot check, so an invalid slot never triggers
            // initialization.
            if (Connect())
            {
                // Four outputs arrive by reference in a fixed order. Swapping the two bools or the
                // two ints would still compile but would put values in the wrong fields.
                dwResult = _rpcClient.ClientGetChargeThreshold(slotnum, ref supported, ref support_Inhibit_If_ACR,
                              ref start_val, ref stop_val);
            }

            // Failure clears the cached power connection.
            if (dwResult != 0)
            {
                _isHsaSupport = false;
            }

            // The anonymous members take the local variable names, so renaming a local changes the
            // JSON keys callers read.
            return SerializeUtil.ToJson(new
            {
                result = dwResult,
                supported,
                support_Inhibit_If_ACR,
                start_val,
                stop_val
            });
        }

        /// <summary>
        /// ClientSetSmartCharge to support 1.9.0 Snake API.
        /// </summary>
        /// <param name="startval">charge start percentage value</param>
        /// <param name="stopval">charge stop percentage value</param>
        /// <returns>return value</returns>
        public int ClientSetSmartCharge(int startval, int stopval)
        {
            // -1 means the call was skipped.
            int dwResult = -1;

            if (Connect())
            {
                // Start and stop percentages are passed through unchecked.
                dwResult = _rpcClient.ClientSetSmartCharge(startval, stopval);
            }

            // A nonzero code clears _isHsaSupport.
            if (dwResult != 0)
            {
                _isHsaSupport = false;
            }

            // The raw status code is returned directly.
            return dwResult;
        }

        /// <summary>
        /// ClientGetSmartCharge to support 1.9.0 Snake API.
        /// </summary>
        public string ClientGetSmartCharge()
        {
            // All outputs default to false or 0, which is what the JSON carries when the call is
            // skipped.
            int dwResult = -1;
            bool supported = false;
            bool support_Inhibit_If_ACR = false;
            bool enabled = false;
            int start = 0;
            int stop = 0;
            int min_val = 0;
            int max_val = 0;

            if (Connect())
            {
                // Seven outputs arrive by reference in this fixed order. Several share a type, so
                // a reordering would compile and silently swap fields.
                dwResult = _rpcClient.ClientGetSmartCharge(ref supported,
                                                            ref support_Inhibit_If_ACR,
                                                            ref enabled,
                                                            ref start,
                                                            ref stop,
                                                            ref min_val,
                                                            ref max_val);
            }

            // A nonzero result forces re-initialization on the next Connect.
            if (dwResult != 0)
            {
                _isHsaSupport = false;
            }

            // enabled is emitted under value to match the result/value pair used by other getters,
            // while the range fields keep their local names as keys.
            return SerializeUtil.ToJson(new
            {
                result = dwResult,
                supported,
                support_Inhibit_If_ACR,
                value = enabled,
                start,
                stop,
                min_val,
                max_val
            });
        }

        /// <summary>
        /// ClientIsEasyResumeCapable to support 2.1 Asus API.
        /// </summary>
        /// <returns>bool value</returns>
        public string ClientIsEasyResumeCapable()
        {
            // -1 and false report a skipped call.
            int dwResult = -1;
            bool retvalue = false;

            if (Connect())
            {
                // The capability flag comes back by reference.
                dwResult = _rpcClient.ClientIsEasyResumeCapable(ref retvalue);
            }

            // Any nonzero code clears the cached connection flag.
            if (dwResult != 0)
            {
                _isHsaSupport = false;
            }

            // Value is false both for "not capable" and for a failed call; result distinguishes
            // the two.
            return SerializeUtil.ToJson(new { result = dwResult, value = retvalue });
        }

        /// <summary>
        /// ClientSetEasyResumeEnabled to support 2.1 Asus API.
        /// </summary>
        /// <param name="IsEnabled">bool value</param>
        /// <returns>return value</returns>
        public int ClientSetEasyResumeEnabled(bool IsEnabled)
        {
            // -1 is returned if the power client is not initialized.
            int dwResult = -1;

            if (Connect())
            {
                // IsEnabled is forwarded as is.
                dwResult = _rpcClient.ClientSetEasyResumeEnabled(IsEnabled);
            }

            // A failed set drops the cached connection.
            if (dwResult != 0)
            {
                _isHsaSupport = false;
            }

            // The status code is returned without wrapping.
            return dwResult;
        }

        /// <summary>
        /// ClientSetEasyResumeLockTimeout to support 2.1 Asus API.
        /// </summary>
        /// <param name="timeout">return value</param>
        /// <returns>return value</returns>
        public int ClientSetEasyResumeLockTimeout(int timeout)
        {
            // -1 is returned when Connect fails.
            int dwResult = -1;

            if (Connect())
            {
                // timeout is passed through without range checks; its unit is whatever the RPC
                // expects.
                dwResult = _rpcClient.ClientSetEasyResumeLockTimeout(timeout);
            }

            // Nonzero clears _isHsaSupport.
            if (dwResult != 0)
            {
                _isHsaSupport = false;
            }

            return dwResult;
        }

        /// <summary>
        /// ClientGetEasyResumeEnabled to support 2.1 Asus API.
        /// </summary>
        /// <returns>return value</returns>
        public string ClientGetEasyResumeEnabled()
        {
            // Defaults are -1 and false.
            int dwResult = -1;
            bool retvalue = false;

            if (Connect())
            {
                // The enabled state comes back by reference.
                dwResult = _rpcClient.ClientGetEasyResumeEnabled(ref retvalue);
            }

            // A failure clears the cached connection flag.
            if (dwResult != 0)
            {
                _isHsaSupport = false;
            }

            return SerializeUtil.ToJson(new { result = dwResult, value = retvalue });
        }

        /// <summary>
        /// ClientGetEasyResumeLockTimeout to support 2.1 Asus API.
        /// </summary>
        /// <returns>return value</returns>
        public string ClientGetEasyResumeLockTimeout()
        {
            // value defaults to 0 when the call is skipped.
            int dwResult = -1;
            int retvalue = 0;

            if (Connect())
            {
                // The timeout is read back by reference as an int.
                dwResult = _rpcClient.ClientGetEasyResumeLockTimeout(ref retvalue);
            }

            // Nonzero results reset _isHsaSupport.
            if (dwResult != 0)
            {
                _isHsaSupport = false;
            }

            return SerializeUtil.ToJson(new { result = dwResult, value = retvalue });
        }

        /// <summary>
        /// ClientIsAirplanePowerModeCapable to support 2.1 Asus API.
        /// </summary>
        /// <returns>bool value</returns>
        public string ClientIsAirplanePowerModeCapable()
        {
            // -1 and false mark a skipped call.
            int dwResult = -1;
            bool retvalue = false;

            if (Connect())
            {
                // Capability comes back through the ref argument.
                dwResult = _rpcClient.ClientIsAirplanePowerModeCapable(ref retvalue);
            }

            // A failed query clears the cached connection.
            if (dwResult != 0)
            {
                _isHsaSupport = false;
            }

            return SerializeUtil.ToJson(new { result = dwResult, value = retvalue });
        }

        /// <summary>
        /// ClientGetAirplanPowerMode to support 2.1 Asus API.
        /// </summary>
        /// <returns>bool value</returns>
        public string ClientGetAirplanPowerMode()
        {
            // Defaults stand when Connect fails.
            int dwResult = -1;
            bool retvalue = false;

            if (Connect())
            {
                // The current mode comes back by reference.
                dwResult = _rpcClient.ClientGetAirplanPowerMode(ref retvalue);
            }

            // Nonzero clears the flag.
            if (dwResult != 0)
            {
                _isHsaSupport = false;
            }

            return SerializeUtil.ToJson(new { result = dwResult, value = retvalue });
        }

        /// <summary>
        /// ClientGetAirplanPowerModeAutoDetection to support 2.1 Asus API.
        /// </summary>
        /// <returns>bool value</returns>
        public string ClientGetAirplanPowerModeAutoDetection()
        {
            // -1 and false are reported if not connected.
            int dwResult = -1;
            bool retvalue = false;

            if (Connect())
            {
                // The auto-detection state comes back by reference.
                dwResult = _rpcClient.ClientGetAirplanPowerModeAutoDetection(ref retvalue);
            }

            // A failure resets _isHsaSupport.
            if (dwResult != 0)
            {
                _isHsaSupport = false;
            }

            return SerializeUtil.ToJson(new { result = dwResult, value = retvalue });
        }

        /// <summary>
        /// ClientSetAirplanePowerMode to support 2.1 Asus API.
        /// </summary>
        /// <param name="retvalue">return value</param>
        /// <returns>bool value</returns>
        public int ClientSetAirplanePowerMode(bool retvalue)
        {
            // -1 is returned when the client is not initialized.
            int dwResult = -1;

            if (Connect())
            {
                // The bool argument is forwarded to the RPC as is.
                dwResult = _rpcClient.ClientSetAirplanePowerMode(retvalue);
            }

            // A nonzero code clears the cached connection.
            if (dwResult != 0)
            {
                _isHsaSupport = false;
            }

            return dwResult;
        }

        /// <summary>
        /// ClientSetAirplanePowerModeAutoDetection to support 2.1 Asus API.
        /// </summary>
        /// <param name="retvalue">return value</param>
        /// <returns>bool value</returns>
        public int ClientSetAirplanePowerModeAutoDetection(bool retvalue)
        {
            // -1 means Connect failed.
            int dwResult = -1;

            if (Connect())
            {
                // Forwarded directly to the auto-detection setter.
                dwResult = _rpcClient.ClientSetAirplanePowerModeAutoDetection(retvalue);
            }

            // Failure clears _isHsaSupport.
            if (dwResult != 0)
            {
                _isHsaSupport = false;
            }

            return dwResult;
        }

        /// <summary>
        /// ClientIsAlwaysOnUsbCapable to support 2.1 Asus API.
        /// </summary>
        /// <returns>bool value</returns>
        public string ClientIsAlwaysOnUsbCapable()
        {
            // -1 and false are the skipped-call defaults.
            int dwResult = -1;
            bool retvalue = false;

            if (Connect())
            {
                // Capability comes back by reference.
                dwResult = _rpcClient.ClientIsAlwaysOnUsbCapable(ref retvalue);
            }

            // Nonzero resets the connection flag.
            if (dwResult != 0)
            {
                _isHsaSupport = false;
            }

            return SerializeUtil.ToJson(new { result = dwResult, value = retvalue });
        }

        /// <summary>
        /// ClientGetAlwaysOnUSBValue to support 2.1 Asus API.
        /// </summary>
        /// <returns>return value</returns>
        public string ClientGetAlwaysOnUSBValue()
        {
            // -1 is reported if the call never runs.
            int dwResult = -1;

            // The value is an int, not a bool, so the JSON carries a number here.
            int retvalue = 0;

            if (Connect())
            {
                // The setting comes back by reference.
                dwResult = _rpcClient.ClientGetAlwaysOnUSBValue(ref retvalue);
            }

            // A nonzero code clears the cached connection.
            if (dwResult != 0)
            {
                _isHsaSupport = false;
            }

            return SerializeUtil.ToJson(new { result = dwResult, value = retvalue });
        }

        /// <summary>
        /// ClientSetAlwaysOnUSB to support 2.1 Asus API.
        /// </summary>
        /// <param name="retvalue">return value</param>
        /// <returns>return value</returns>
        public int ClientSetAlwaysOnUSB(int retvalue)
        {
            // -1 is returned when Connect fails.
            int dwResult = -1;

            if (Connect())
            {
                // The int is forwarded without checking its range.
                dwResult = _rpcClient.ClientSetAlwaysOnUSB(retvalue);
            }

            // Nonzero clears _isHsaSupport.
            if (dwResult != 0)
            {
                _isHsaSupport = false;
            }

            return dwResult;
        }

        /// <summary>
        /// ClientIsApsInformationCapable to support 2.1 Asus API.
        /// </summary>
        /// <returns>bool value</returns>
        public string ClientIsApsInformationCapable()
        {
            // Defaults are -1 and false.
            int dwResult = -1;
            bool retvalue = false;

            if (Connect())
            {
                // Capability comes back by reference.
                dwResult = _rpcClient.ClientIsApsInformationCapable(ref retvalue);
            }

            // Failure resets the cached connection.
            if (dwResult != 0)
            {
                _isHsaSupport = false;
            }

            return SerializeUtil.ToJson(new { result = dwResult, value = retvalue });
        }

        /// <summary>
        /// ClientIsCoolModeCapable to support 2.1 Asus API.
        /// </summary>
        /// <returns>bool value</returns>
        public string ClientIsCoolModeCapable()
        {
            // -1 and false are reported when not connected.
            int dwResult = -1;
            bool retvalue = false;

            if (Connect())
            {
                // Capability comes back by reference.
                dwResult = _rpcClient.ClientIsCoolModeCapable(ref retvalue);
            }

            // Nonzero clears the flag.
            if (dwResult != 0)
            {
                _isHsaSupport = false;
            }

            return SerializeUtil.ToJson(new { result = dwResult, value = retvalue });
        }

        /// <summary>
        /// ClientIsIntelligentCoolingCapable to support 2.1 Asus API.
        /// </summary>
        /// <returns>bool value</returns>
        public string ClientIsIntelligentCoolingCapable()
        {
            // Skipped-call defaults.
            int dwResult = -1;
            bool retvalue = false;

            if (Connect())
            {
                // Capability comes back by reference.
                dwResult = _rpcClient.ClientIsIntelligentCoolingCapable(ref retvalue);
            }

            // A failure clears _isHsaSupport.
            if (dwResult != 0)
            {
                _isHsaSupport = false;
            }

            return SerializeUtil.ToJson(new { result = dwResult, value = retvalue });
        }

        /// <summary>
        /// ClientIsIntelligentCoolingAutoModeSupport to support 2.1 Asus API.
        /// </summary>
        /// <returns>return value</returns>
        public string ClientIsIntelligentCoolingAutoModeSupport()
        {
            // -1 and false are returned if Connect fails.
            int dwResult = -1;
            bool retvalue = false;

            if (Connect())
            {
                // Auto-mode support comes back by reference.
                dwResult = _rpcClient.ClientIsIntelligentCoolingAutoModeSupport(ref retvalue);
            }

            // Nonzero resets the connection flag.
            if (dwResult != 0)
            {
                _isHsaSupport = false;
            }

            return SerializeUtil.ToJson(new { result = dwResult, value = retvalue });
        }

        /// <summary>
        /// ClientIntelligentCoolingType to support 2.1 Asus API.
        /// </summary>
        /// <returns>return value</returns>
        public string ClientIntelligentCoolingType()
        {
            // value defaults to 0, so 0 with result -1 means the call was skipped, not a real
            // type.
            int dwResult = -1;
            int retvalue = 0;

            if (Connect())
            {
                // The cooling type comes back by reference as an int.
                dwResult = _rpcClient.ClientIntelligentCoolingType(ref retvalue);
            }

            // A failed call clears the cached connection.
            if (dwResult != 0)
            {
                _isHsaSupport = false;
            }

            return SerializeUtil.ToJson(new { result = dwResult, value = retvalue });
        }

        /// <summary>
        /// ClientSetCoolMode to support 2.1 Asus API.
        /// </summary>
        /// <param name="retvalue">return value</param>
        /// <returns>bool value</returns>
        public int ClientSetCoolMode(bool retvalue)
        {
            // -1 is returned when not connected.
            int dwResult = -1;

            if (Connect())
            {
                // The bool is forwarded directly.
                dwResult = _rpcClient.ClientSetCoolMode(retvalue);
            }

            // Nonzero clears _isHsaSupport.
            if (dwResult != 0)
            {
                _isHsaSupport = false;
            }

            return dwResult;
        }

        /// <summary>
        /// ClientSetIntelligentCooling to support 2.1 Asus API.
        /// </summary>
        /// <param name="retvalue">return value</param>
        /// <returns>bool value</returns>
        public int ClientSetIntelligentCooling(bool retvalue)
        {
            // -1 means Connect failed.
            int dwResult = -1;

            if (Connect())
            {
                // Forwarded as is.
                dwResult = _rpcClient.ClientSetIntelligentCooling(retvalue);
            }

            // Failure resets the flag.
            if (dwResult != 0)
            {
                _isHsaSupport = false;
            }

            return dwResult;
        }

        /// <summary>
        /// ClientSetIntelligentCoolingAutoMode to support 2.1 Asus API.
        /// </summary>
        /// <param name="retvalue">return value</param>
        /// <returns>bool value</returns>
        public int ClientSetIntelligentCoolingAutoMode(bool retvalue)
        {
            // -1 is returned if initialization fails.
            int dwResult = -1;

            if (Connect())
            {
                // Forwarded as is to the auto-mode setter.
                dwResult = _rpcClient.ClientSetIntelligentCoolingAutoMode(retvalue);
            }

            // Nonzero clears the cached connection.
            if (dwResult != 0)
            {
                _isHsaSupport = false;
            }

            return dwResult;
        }

        /// <summary>
        /// ClientGetCoolMode to support 2.1 Asus API.
        /// </summary>
        /// <returns>return value</returns>
        public string ClientGetCoolMode()
        {
            // Defaults are -1 and false.
            int dwResult = -1;
            bool retvalue = false;

            if (Connect())
            {
                // The mode comes back by reference.
                dwResult = _rpcClient.ClientGetCoolMode(ref retvalue);
            }

            // A failure resets _isHsaSupport.
            if (dwResult != 0)
            {
                _isHsaSupport = false;
            }

            return SerializeUtil.ToJson(new { result = dwResult, value = retvalue });
        }

        /// <summary>
        /// ClientGetIntelligentCooling to support 2.1 Asus API.
        /// </summary>
        /// <returns>return value</returns>
        public string ClientGetIntelligentCooling()
        {
            // -1 and false are the skipped-call defaults.
            int dwResult = -1;
            bool retvalue = false;

            if (Connect())
            {
                // State comes back by reference.
                dwResult = _rpcClient.ClientGetIntelligentCooling(ref retvalue);
            }

            // Nonzero clears the flag.
            if (dwResult != 0)
            {
                _isHsaSupport = false;
            }

            return SerializeUtil.ToJson(new { result = dwResult, value = retvalue });
        }

        /// <summary>
        /// ClientGetIntelligentCoolingAutoMode to support 2.1 Asus API.
        /// </summary>
        /// <returns>return value</returns>
        public string ClientGetIntelligentCoolingAutoMode()
        {
            // Defaults stand when Connect fails.
            int dwResult = -1;
            bool retvalue = false;

            if (Connect())
            {
                // Auto-mode state comes back by reference.
                dwResult = _rpcClient.ClientGetIntelligentCoolingAutoMode(ref retvalue);
            }

            // Failure clears the cached connection.
            if (dwResult != 0)
            {
                _isHsaSupport = false;
            }

            return SerializeUtil.ToJson(new { result = dwResult, value = retvalue });
        }

        /// <summary>
        /// ClientGetFirmwareVersion to support 2.1 Asus API.
        /// </summary>
        /// <param name="slotnum">1-based slot number</param>
        public string ClientGetFirmwareVersion(int slotnum)
        {
            // -1 and an empty string are returned when not connected.
            int dwResult = -1;
            string retvalue = string.Empty;

            if (Connect())
            {
                // slotnum is forwarded without the 1–2 check that ClientGetChargeThresholdInfo
                // performs.
                dwResult = _rpcClient.ClientGetFirmwareVersion(slotnum, ref retvalue);
            }

            // A nonzero code clears _isHsaSupport.
            if (dwResult != 0)
            {
                _isHsaSupport = false;
            }

            return SerializeUtil.ToJson(new { result = dwResult, value = retvalue });
        }

        /// <summary>
        /// ClientGetFullChargeCapacity to support 2.1 Asus API.
        /// </summary>
        /// <param name="battnum">1-based slot number</param>
        public string ClientGetFullChargeCapacity(int battnum)
        {
            // Battery getters of this shape return a value plus a supported flag from the RPC.
            // supported defaults to false, so a skipped call reads as unsupported with value 0.
            int dwResult = -1;
            int out_value = 0;
            bool supported = false;

            if (Connect())
            {
                // Outputs come back by reference: the value first, then the supported flag.
                dwResult = _rpcClient.ClientGetFullChargeCapacity(battnum, ref out_value, ref supported);
            }

            // Nonzero resets the connection flag.
            if (dwResult != 0)
            {
                _isHsaSupport = false;
            }

            // supported lets callers tell an unsupported field from a real 0 reading.
            return SerializeUtil.ToJson(new { result = dwResult, value = out_value, supported = supported });
        }

        /// <summary>
        /// ClientGetDesignCapacity to support 2.1 Asus API.
        /// </summary>
        /// <param name="battnum">1-based slot number</param>
        public string ClientGetDesignCapacity(int battnum)
        {
            // Same defaults as the other value/supported getters.
            int dwResult = -1;
            int out_value = 0;
            bool supported = false;

            if (Connect())
            {
                // The value and the supported flag come back by reference, in that order.
                dwResult = _rpcClient.ClientGetDesignCapacity(battnum, ref out_value, ref supported);
            }

            // Failure clears _isHsaSupport.
            if (dwResult != 0)
            {
                _isHsaSupport = false;
            }

            return SerializeUtil.ToJson(new { result = dwResult, value = out_value, supported = supported });
        }

        /// <summary>
        /// ClientGetDesignVoltage to support 2.1 Asus API.
        /// </summary>
        /// <param name="battnum">1-based slot number</param>
        /// <returns>return value;</returns>
        public string ClientGetDesignVoltage(int battnum)
        {
            // -1, 0 and false are reported when not connected.
            int dwResult = -1;
            int out_value = 0;
            bool supported = false;

            if (Connect())
            {
                // battnum is passed through unchecked.
                dwResult = _rpcClient.ClientGetDesignVoltage(battnum, ref out_value, ref supported);
            }

            // A nonzero code clears the cached connection.
            if (dwResult != 0)
            {
                _isHsaSupport = false;
            }

            return SerializeUtil.ToJson(new { result = dwResult, value = out_value, supported = supported });
        }

        /// <summary>
        /// ClientGetSerialNumber to support 2.1 Asus API.
        /// </summary>
        /// <param name="battnum">1-based slot number</param>
        /// <returns>return value;</returns>
        public string ClientGetSerialNumber(int battnum)
        {
            // The serial number is read as an int here, not a string, so value is numeric in the
            // JSON.
            int dwResult = -1;
            int out_value = 0;
            bool supported = false;

            if (Connect())
            {
                // The value and the supported flag come back by reference.
                dwResult = _rpcClient.ClientGetSerialNumber(battnum, ref out_value, ref supported);
            }

            // Nonzero resets the flag.
            if (dwResult != 0)
            {
                _isHsaSupport = false;
            }

            return SerializeUtil.ToJson(new { result = dwResult, value = out_value, supported = supported });
        }

        /// <summary>
        /// ClientGetAcAdapterWattage to support 2.1 Asus API.
        /// </summary>
        /// <param name="battnum">1-based slot number</param>
        public string ClientGetAcAdapterWattage(int battnum)
        {
            // Skipped-call defaults.
            int dwResult = -1;
            int out_value = 0;
            bool supported = false;

            if (Connect())
            {
                // The slot argument is forwarded as is, even though the reading is about the
                // adapter.
                dwResult = _rpcClient.ClientGetAcAdapterWattage(battnum, ref out_value, ref supported);
            }

            // Failure clears _isHsaSupport.
            if (dwResult != 0)
            {
                _isHsaSupport = false;
            }

            return SerializeUtil.ToJson(new { result = dwResult, value = out_value, supported = supported });
        }

        /// <summary>
        /// ClientGetVoltage to support 2.1 Asus API.
        /// </summary>
        /// <param name="battnum">1-based slot number</param>
        /// <returns>return value;</returns>
        public string ClientGetVoltage(int battnum)
        {
            // Defaults stand if Connect fails.
            int dwResult = -1;
            int out_value = 0;
            bool supported = false;

            if (Connect())
            {
                // The value and the supported flag come back by reference.
                dwResult = _rpcClient.ClientGetVoltage(battnum, ref out_value, ref supported);
            }

            // Nonzero clears the cached connection.
            if (dwResult != 0)
            {
                _isHsaSupport = false;
            }

            return SerializeUtil.ToJson(new { result = dwResult, value = out_value, supported = supported });
        }

        /// <summary>
        /// ClientGetCurrent to support 2.1 Asus API.
        /// </summary>
        /// <param name="battnum">1-based slot number</param>
        /// <returns>return value;</returns>
        public string ClientGetCurrent(int battnum)
        {
            // -1, 0 and false are returned when not connected.
            int dwResult = -1;
            int out_value = 0;
            bool supported = false;

            if (Connect())
            {
                // The value and the supported flag come back by reference.
                dwResult = _rpcClient.ClientGetCurrent(battnum, ref out_value, ref supported);
            }

            // A failure resets the flag.
            if (dwResult != 0)
            {
                _isHsaSupport = false;
            }

            return SerializeUtil.ToJson(new { result = dwResult, value = out_value, supported = supported });
        }

        /// <summary>
        /// ClientGetTemperature to support 2.1 Asus API.
        /// </summary>
        /// <param name="battnum">1-based slot number</param>
        /// <returns>return value;</returns>
        public string ClientGetTemperature(int battnum)
        {
            // Skipped-call defaults.
            int dwResult = -1;
            int out_value = 0;
            bool supported = false;

            if (Connect())
            {
                // The temperature is passed on as the raw int from the RPC, with no unit
                // conversion here.
                dwResult = _rpcClient.ClientGetTemperature(battnum, ref out_value, ref supported);
            }

            // Nonzero clears _isHsaSupport.
            if (dwResult != 0)
            {
                _isHsaSupport = false;
            }

            return SerializeUtil.ToJson(new { result = dwResult, value = out_value, supported = supported });
        }

        /// <summary>
        /// ClientGetCycleCount to support 2.1 Asus API.
        /// </summary>
        /// <param name="battnum">1-based slot number</param>
        /// <returns>return value;</returns>
        public string ClientGetCycleCount(int battnum)
        {
            // Defaults are -1, 0 and false.
            int dwResult = -1;
            int out_value = 0;
            bool supported = false;

            if (Connect())
            {
                // The value and the supported flag come back by reference.
                dwResult = _rpcClient.ClientGetCycleCount(battnum, ref out_value, ref supported);
            }

            // A failed call clears the cached connection.
            if (dwResult != 0)
            {
                _isHsaSupport = false;
            }

            return SerializeUtil.ToJson(new { result = dwResult, value = out_value, supported = supported });
        }

        /// <summary>
        /// ClientGetRemainingPercentage to support 2.1 Asus API.
        /// </summary>
        /// <param name="battnum">1-based slot number</param>
        /// <returns>return value;</returns>
        public string ClientGetRemainingPercentage(int battnum)
        {
            // Skipped-call defaults.
            int dwResult = -1;
            int out_value = 0;
            bool supported = false;

            if (Connect())
            {
                // The raw percentage comes back by reference.
                dwResult = _rpcClient.ClientGetRemainingPercentage(battnum, ref out_value, ref supported);
            }

            // Nonzero resets the flag.
            if (dwResult != 0)
            {
                _isHsaSupport = false;
            }

            return SerializeUtil.ToJson(new { result = dwResult, value = out_value, supported = supported });
        }

        /// <summary>
        /// ClientGetRemainingCapacity to support 2.1 Asus API.
        /// </summary>
        /// <param name="battnum">1-based slot number</param>
        /// <returns>return value;</returns>
        public string ClientGetRemainingCapacity(int battnum)
        {
            // Defaults stand when Connect fails.
            int dwResult = -1;
            int out_value = 0;
            bool supported = false;

            if (Connect())
            {
                // The value and the supported flag come back by reference.
                dwResult = _rpcClient.ClientGetRemainingCapacity(battnum, ref out_value, ref supported);
            }

            // Failure clears _isHsaSupport.
            if (dwResult != 0)
            {
                _isHsaSupport = false;
            }

            return SerializeUtil.ToJson(new { result = dwResult, value = out_value, supported = supported });
        }

        /// <summary>
        /// ClientGetRemainingTime to support 2.1 Asus API.
        /// </summary>
        /// <param name="battnum">1-based slot number</param>
        /// <returns>return value;</returns>
        public string ClientGetRemainingTime(int battnum)
        {
            // -1, 0 and false are reported when not connected.
            int dwResult = -1;
            int out_value = 0;
            bool supported = false;

            if (Connect())
            {
                // The time value is returned in whatever unit the RPC uses; nothing converts it
                // here.
                dwResult = _rpcClient.ClientGetRemainingTime(battnum, ref out_value, ref supported);
            }

            // Nonzero clears the cached connection.
            if (dwResult != 0)
            {
                _isHsaSupport = false;
            }

            return SerializeUtil.ToJson(new { result = dwResult, value = out_value, supported = supported });
        }

        /// <summary>
        /// ClientGetChargeCompletionTime to support 2.1 Asus API.
        /// </summary>
        /// <param name="battnum">1-based slot number</param>
        /// <returns>return value;</returns>
        public string ClientGetChargeCompletionTime(int battnum)
        {
            // Skipped-call defaults.
            int dwResult = -1;
            int out_value = 0;
            bool supported = false;

            if (Connect())
            {
                // The value and the supported flag come back by reference.
                dwResult = _rpcClient.ClientGetChargeCompletionTime(battnum, ref out_value, ref supported);
            }

            // A failure resets _isHsaSupport.
            if (dwResult != 0)
            {
                _isHsaSupport = false;
            }

            return SerializeUtil.ToJson(new { result = dwResult, value = out_value, supported = supported });
        }

        /// <summary>
        /// ClientGetIsAcAttached to support 2.1 Asus API.
        /// </summary>
        /// <param name="battnum">1-based slot number</param>
        /// <returns>return value;</returns>
        public string ClientGetIsAcAttached(int battnum)
        {
            // This getter has no supported flag, only result and value.
            int dwResult = -1;
            bool retvalue = false;

            if (Connect())
            {
                // The slot is forwarded even though the answer concerns the AC adapter.
                dwResult = _rpcClient.ClientGetIsAcAttached(battnum, ref retvalue);
            }

            // Nonzero clears the flag.
            if (dwResult != 0)
            {
                _isHsaSupport = false;
            }

            return SerializeUtil.ToJson(new { result = dwResult, value = retvalue });
        }

        /// <summary>
        /// ClientGetIsOnLowerThreshold to support 2.1 Asus API.
        /// </summary>
        /// <param name="battnum">1-based slot number</param>
        /// <returns>return value;</returns>
        public string ClientGetIsOnLowerThreshold(int battnum)
        {
            // Defaults are -1 and false.
            int dwResult = -1;
            bool retvalue = false;

            if (Connect())
            {
                // The threshold state comes back by reference.
                dwResult = _rpcClient.ClientGetIsOnLowerThreshold(battnum, ref retvalue);
            }

            // A failure clears the cached connection.
            if (dwResult != 0)
            {
                _isHsaSupport = false;
            }

            return SerializeUtil.ToJson(new { result = dwResult, value = retvalue });
        }

        /// <summary>
        /// ClientGetDeviceName to support 2.1 Asus API.
        /// </summary>
        /// <param name="battnum">1-based slot number</param>
        public string ClientGetDeviceName(int battnum)
        {
            // String getters start from an empty string, so value is "" whenever the call is
            // skipped.
            int dwResult = -1;
            string out_value = string.Empty;
            bool supported = false;

            if (Connect())
            {
                // The name and the supported flag come back by reference.
                dwResult = _rpcClient.ClientGetDeviceName(battnum, ref out_value, ref supported);
            }

            // Nonzero resets _isHsaSupport.
            if (dwResult != 0)
            {
                _isHsaSupport = false;
            }

            return SerializeUtil.ToJson(new { result = dwResult, value = out_value, supported = supported });
        }

        /// <summary>
        /// ClientGetBarCodeNumber to support 2.1 Asus API.
        /// </summary>
        /// <param name="battnum">1-based slot number</param>
        public string ClientGetBarCodeNumber(int battnum)
        {
            // Skipped-call defaults are -1, "" and false.
            int dwResult = -1;
            string out_value = string.Empty;
            bool supported = false;

            if (Connect())
            {
                // The barcode string comes back by reference. It is the same kind of value that
                // the reset methods below take as a parameter.
                dwResult = _rpcClient.ClientGetBarCodeNumber(battnum, ref out_value, ref supported);
            }

            // Failure clears the flag.
            if (dwResult != 0)
            {
                _isHsaSupport = false;
            }

            return SerializeUtil.ToJson(new { result = dwResult, value = out_value, supported = supported });
        }

        /// <summary>
        /// ClientGetManufacturerName to support 2.1 Asus API.
        /// </summary>
        /// <param name="battnum">1-based slot number</param>
        public string ClientGetManufacturerName(int battnum)
        {
            // Unlike most string getters, this one carries no supported flag.
            int dwResult = -1;
            string out_value = string.Empty;

            if (Connect())
            {
                // Only the name comes back by reference.
                dwResult = _rpcClient.ClientGetManufacturerName(battnum, ref out_value);
            }

            // Nonzero clears the cached connection.
            if (dwResult != 0)
            {
                _isHsaSupport = false;
            }

            return SerializeUtil.ToJson(new { result = dwResult, value = out_value });
        }

        /// <summary>
        /// ClientGetFirstUsedDate to support 2.1 Asus API.
        /// </summary>
        /// <param name="battnum">1-based slot number</param>
        public string ClientGetFirstUsedDate(int battnum)
        {
            // Defaults are -1, "" and false.
            int dwResult = -1;
            string out_value = string.Empty;
            bool supported = false;

            if (Connect())
            {
                // The date comes back as a string and is passed on unparsed.
                dwResult = _rpcClient.ClientGetFirstUsedDate(battnum, ref out_value, ref supported);
            }

            // A failure resets _isHsaSupport.
            if (dwResult != 0)
            {
                _isHsaSupport = false;
            }

            return SerializeUtil.ToJson(new { result = dwResult, value = out_value, supported = supported });
        }

        /// <summary>
        /// ClientGetLastConditionDate to support 2.1 Asus API.
        /// </summary>
        /// <param name="battnum">1-based slot number</param>
        public string ClientGetLastConditionDate(int battnum)
        {
            // No supported flag here; value is "" when the call is skipped.
            int dwResult = -1;
            string out_value = string.Empty;

            if (Connect())
            {
                // The date string comes back by reference, unparsed.
                dwResult = _rpcClient.ClientGetLastConditionDate(battnum, ref out_value);
            }

            // Nonzero clears the flag.
            if (dwResult != 0)
            {
                _isHsaSupport = false;
            }

            return SerializeUtil.ToJson(new { result = dwResult, value = out_value });
        }

        /// <summary>
        /// ClientGetManufactureDate to support 2.1 Asus API.
        /// </summary>
        /// <param name="battnum">1-based slot number</param>
        public string ClientGetManufactureDate(int battnum)
        {
            // -1 and "" are the skipped-call defaults.
            int dwResult = -1;
            string out_value = string.Empty;

            if (Connect())
            {
                // The date string is forwarded as received.
                dwResult = _rpcClient.ClientGetManufactureDate(battnum, ref out_value);
            }

            // Failure clears the cached connection.
            if (dwResult != 0)
            {
                _isHsaSupport = false;
            }

            return SerializeUtil.ToJson(new { result = dwResult, value = out_value });
        }

        /// <summary>
        /// ClientGetChargeStatus to support 2.1 Asus API.
        /// </summary>
        /// <param name="battnum">1-based slot number</param>
        /// <returns>return value;</returns>
        public string ClientGetChargeStatus(int battnum)
        {
            // Defaults are -1, 0 and false.
            int dwResult = -1;
            int out_value = 0;
            bool supported = false;

            if (Connect())
            {
                // The status comes back as a raw int code, which this method does not interpret.
                dwResult = _rpcClient.ClientGetChargeStatus(battnum, ref out_value, ref supported);
            }

            // Nonzero resets _isHsaSupport.
            if (dwResult != 0)
            {
                _isHsaSupport = false;
            }

            return SerializeUtil.ToJson(new { result = dwResult, value = out_value, supported = supported });
        }

        /// <summary>
        /// ClientGetDeviceChemistry to support 2.1 Asus API.
        /// </summary>
        /// <param name="battnum">1-based slot number</param>
        public string ClientGetDeviceChemistry(int battnum)
        {
            // Skipped-call defaults.
            int dwResult = -1;
            int out_value = 0;
            bool supported = false;

            if (Connect())
            {
                // The chemistry comes back as an int code and is passed on uninterpreted.
                dwResult = _rpcClient.ClientGetDeviceChemistry(battnum, ref out_value, ref supported);
            }

            // A failure clears the flag.
            if (dwResult != 0)
            {
                _isHsaSupport = false;
            }

            return SerializeUtil.ToJson(new { result = dwResult, value = out_value, supported = supported });
        }

        /// <summary>
        /// ClientGetCondition to support 2.1 Asus API.
        /// </summary>
        /// <param name="battnum">1-based slot number</param>
        /// <returns>return value;</returns>
        public string ClientGetCondition(int battnum)
        {
            // No supported flag; value is 0 when the call is skipped.
            int dwResult = -1;
            int out_value = 0;

            if (Connect())
            {
                // The condition comes back by reference.
                dwResult = _rpcClient.ClientGetCondition(battnum, ref out_value);
            }

            // Nonzero clears the cached connection.
            if (dwResult != 0)
            {
                _isHsaSupport = false;
            }

            return SerializeUtil.ToJson(new { result = dwResult, value = out_value });
        }

        /// <summary>
        /// ClientGetControllerType to support 2.1 Asus API.
        /// </summary>
        /// <param name="battnum">1-based slot number</param>
        /// <returns>return value;</returns>
        public string ClientGetControllerType(int battnum)
        {
            // Defaults are -1 and 0.
            int dwResult = -1;
            int out_value = 0;

            if (Connect())
            {
                // The controller type comes back as an int.
                dwResult = _rpcClient.ClientGetControllerType(battnum, ref out_value);
            }

            // A failure resets _isHsaSupport.
            if (dwResult != 0)
            {
                _isHsaSupport = false;
            }

            return SerializeUtil.ToJson(new { result = dwResult, value = out_value });
        }

        /// <summary>
        /// ClientGetHealthStatus to support 2.1 Asus API.
        /// </summary>
        /// <param name="battnum">1-based slot number</param>
        /// <returns>return value;</returns>
        public string ClientGetHealthStatus(int battnum)
        {
            // Skipped-call defaults.
            int dwResult = -1;
            int out_value = 0;
            bool supported = false;

            if (Connect())
            {
                // The value and the supported flag come back by reference.
                dwResult = _rpcClient.ClientGetHealthStatus(battnum, ref out_value, ref supported);
            }

            // Nonzero clears the flag.
            if (dwResult != 0)
            {
                _isHsaSupport = false;
            }

            return SerializeUtil.ToJson(new { result = dwResult, value = out_value, supported = supported });
        }

        /// <summary>
        /// ClientGetSpecificationInfo to support 2.1 Asus API.
        /// </summary>
        /// <param name="battnum">1-based slot number</param>
        public string ClientGetSpecificationInfo(int battnum)
        {
            // Two separate support indicators exist: info_supported is an int from the RPC and
            // supported is a bool. Both default to "not supported".
            int dwResult = -1;
            int out_value = 0;
            int info_supported = 0;
            bool supported = false;

            if (Connect())
            {
                // Outputs arrive in the order value, info_supported, supported. The two ints could
                // be swapped by mistake without a compile error.
                dwResult = _rpcClient.ClientGetSpecificationInfo(battnum, ref out_value, ref info_supported, ref supported);
            }

            // Failure clears the cached connection.
            if (dwResult != 0)
            {
                _isHsaSupport = false;
            }

            // info_supported keeps its own key next to value, so callers can read it separately
            // from the bool flag.
            return SerializeUtil.ToJson(new
            {
                result = dwResult,
                value = out_value,
                info_supported = info_supported,
                supported
            });
        }

        /// <summary>
        /// ClientGetWarrantyInfo to support 2.1 Asus API.
        /// </summary>
        /// <param name="battnum">1-based slot number</param>
        public string ClientGetWarrantyInfo(int battnum)
        {
            // Defaults are -1 and 0, with no supported flag.
            int dwResult = -1;
            int out_value = 0;

            if (Connect())
            {
                // Warranty information comes back as an int.
                dwResult = _rpcClient.ClientGetWarrantyInfo(battnum, ref out_value);
            }

            // Nonzero resets _isHsaSupport.
            if (dwResult != 0)
            {
                _isHsaSupport = false;
            }

            return SerializeUtil.ToJson(new { result = dwResult, value = out_value });
        }

        /// <summary>
        /// ClientGetSBSExData to support 2.1 Asus API.
        /// </summary>
        /// <param name="battnum">1-based slot number</param>
        /// <returns>return value;</returns>
        public string ClientGetSBSExData(int battnum)
        {
            // Two bool outputs default to false, so a skipped call reports neither support.
            int dwResult = -1;
            int out_value = 0;
            bool supported = false;
            bool supportBatteryExpress = false;

            if (Connect())
            {
                // The RPC method name's casing (ClientGetSbsExData) differs from this wrapper's.
                // Outputs come back in the order value, supported, supportBatteryExpress.
                dwResult = _rpcClient.ClientGetSbsExData(battnum, ref out_value, ref supported, ref supportBatteryExpress);
            }

            // A failure clears the flag.
            if (dwResult != 0)
            {
                _isHsaSupport = false;
            }

            // supportBatteryExpress is emitted under the key supportBatterySmartAccess, so the
            // JSON key and the local name do not match.
            return SerializeUtil.ToJson(new { result = dwResult, value = out_value, supported = supported, supportBatterySmartAccess = supportBatteryExpress });
        }

        /// <summary>
        /// ClientSmartBatteryInfoChange to support 2.1 Asus API.
        /// </summary>
        /// <param name="BatNum1Based">1-based slot number</param>
        /// <returns>return value;</returns>
        public int UpdateSmartBatteryStatus(int BatNum1Based)
        {
            // Unlike the getters, this returns the raw int code.
            int dwResult = -1;
            if (Connect())
            {
                // The 1-based battery number is forwarded unchecked.
                dwResult = _rpcClient.UpdateSmartBatteryStatus(BatNum1Based);
            }

            // Nonzero clears the cached connection.
            if (dwResult != 0)
            {
                _isHsaSupport = false;
            }

            return dwResult;
        }

        /// <summary>
        /// ClientQueryGaugeResetCapability to support 2.2 Snake API.
        /// </summary>
        /// <param name="slotnum">1-based slot number</param>
        public string ClientQueryGaugeResetCapability(int slotnum)
        {
            // -1 and false are the skipped-call defaults.
            int dwResult = -1;
            bool retvalue = false;

            if (Connect())
            {
                // This RPC takes the ref output first and the slot second, the reverse of the
                // other slot-based getters.
                dwResult = _rpcClient.ClientQueryGaugeResetCapability(ref retvalue, slotnum);
            }

            // Failure resets _isHsaSupport.
            if (dwResult != 0)
            {
                _isHsaSupport = false;
            }

            return SerializeUtil.ToJson(new { result = dwResult, value = retvalue });
        }

        /// <summary>
        /// ClientStartBatteryGaugeReset to support 2.1 Snake API.
        /// </summary>
        /// <param name="battnum">1-based slot number</param>
        /// <returns>return value;</returns>
        public int ClientStartBatteryGaugeReset(int battnum)
        {
            // -1 is returned when Connect fails.
            int dwResult = -1;

            if (Connect())
            {
                // Starts the reset for the given slot; the status code is the only feedback.
                dwResult = _rpcClient.ClientStartBatteryGaugeReset(battnum);
            }

            // Nonzero clears the flag.
            if (dwResult != 0)
            {
                _isHsaSupport = false;
            }

            return dwResult;
        }

        /// <summary>
        /// ClientStopBatteryGaugeReset to support 2.1 Snake API.
        /// </summary>
        /// <param name="battnum">1-based slot number</param>
        /// <returns>return value;</returns>
        public int ClientStopBatteryGaugeReset(int battnum)
        {
            // -1 means the call was skipped.
            int dwResult = -1;

            if (Connect())
            {
                // Stops the reset for the given slot.
                dwResult = _rpcClient.ClientStopBatteryGaugeReset(battnum);
            }

            // A failure clears the cached connection.
            if (dwResult != 0)
            {
                _isHsaSupport = false;
            }

            return dwResult;
        }

        /// <summary>
        /// ClientGetReconditionState to support 2.1 Snake API.
        /// </summary>
        /// <param name="dummy">skip</param>
        /// <returns>return value;</returns>
        public string ClientGetReconditionState(int dummy)
        {
            // The dummy parameter is never read; the RPC takes no slot.
            int dwResult = -1;
            int recondition_enabled = 0;
            int recondition_status = 0;
            int recondition_percent = 0;

            if (Connect())
            {
                // Three ints come back by reference in the order enabled, status, percent.
                dwResult = _rpcClient.ClientGetReconditionState(ref recondition_enabled, ref recondition_status, ref recondition_percent);
            }

            // Nonzero resets _isHsaSupport.
            if (dwResult != 0)
            {
                _isHsaSupport = false;
            }

            // recondition_enabled is emitted under value, while status and percent keep their
            // local names as keys.
            return SerializeUtil.ToJson(new
            {
                result = dwResult,
                value = recondition_enabled,
                recondition_status,
                recondition_percent
            });
        }

        /// <summary>
        /// ClientGetResetResult to support 2.1 Snake API.
        /// </summary>
        /// <param name="barcode">barcode</param>
        /// <returns>return value;</returns>
        public string ClientGetResetResult(string barcode)
        {
            // The reset outputs default to 0, and the two SOH values are unsigned.
            int dwResult = -1;
            int ResetResult = 0;
            uint StartSoh = 0;
            uint EndSoh = 0;

            if (Connect())
            {
                // barcode is passed through unchanged to select which battery's reset record is
                // read.
                dwResult = _rpcClient.ClientGetResetResult(barcode, ref ResetResult,
                                                              ref StartSoh, ref EndSoh);
            }

            // Failure clears the flag.
            if (dwResult != 0)
            {
                _isHsaSupport = false;
            }

            // ResetResult is emitted as value, and StartSoh and EndSoh appear under their own
            // names.
            return SerializeUtil.ToJson(new { result = dwResult, value = ResetResult, StartSoh, EndSoh });
        }

        /// <summary>
        /// ClientGetResetStartTime to support 2.1 Snake API.
        /// </summary>
        /// <param name="barcode">barcode</param>
        /// <returns>return value;</returns>
        public string ClientGetResetStartTime(string barcode)
        {
            // Both time outputs are unsigned and default to 0.
            int dwResult = -1;
            uint ResetStartTime = 0;
            uint ElapsedTime = 0;

            if (Connect())
            {
                // The barcode selects the record; the start time and the elapsed time come back by
                // reference.
                dwResult = _rpcClient.ClientGetResetStartTime(barcode, ref ResetStartTime,
                                                              ref ElapsedTime);
            }

            // Nonzero clears the cached connection.
            if (dwResult != 0)
            {
                _isHsaSupport = false;
            }

            // ResetStartTime becomes value, and ElapsedTime keeps its own key.
            return SerializeUtil.ToJson(new { result = dwResult, value = ResetStartTime, ElapsedTime });
        }

        /// <summary>
        /// ClientGetFCCValue to support 2.1 Snake API.
        /// </summary>
        /// <param name="barcode">barcode</param>
        /// <returns>return value;</returns>
        public string ClientGetFCCValue(string barcode)
        {
            // Three unsigned outputs default to 0.
            int dwResult = -1;
            uint BeforeReset = 0;
            uint ResetResult = 0;
            uint AfterReset = 0;

            if (Connect())
            {
                // The RPC method name's casing (ClientGetFccValue) differs from this wrapper's.
                // Outputs come back in the order before, result, after.
                dwResult = _rpcClient.ClientGetFccValue(barcode, ref BeforeReset, ref ResetResult, ref AfterReset);
            }

            // A failure resets _isHsaSupport.
            if (dwResult != 0)
            {
                _isHsaSupport = false;
            }

            // BeforeReset is emitted as value, and ResetResult and AfterReset follow under their
            // own names.
            return SerializeUtil.ToJson(new { result = dwResult, value = BeforeReset, ResetResult, AfterReset });
        }

        /// <summary>
        /// ClientGetTemporaryChargeMode to support 2.2 temporary_charge_mode.
        /// </summary>
        /// <param name="battnum">1-based slot number</param>
        public string ClientGetTemporaryChargeMode(int battnum)
        {
            // -1 and false are the skipped-call defaults.
            int dwResult = -1;
            bool retvalue = false;

            if (Connect())
            {
                // The mode flag comes back by reference.
                dwResult = _rpcClient.ClientGetTemporaryChargeMode(battnum, ref retvalue);
            }

            // A result of 1745 is tolerated like 0 here. It is still returned to the caller, but
            // the cached connection is kept rather than cleared.
            if (dwResult != 1745 &&
                dwResult != 0)
            {
                _isHsaSupport = false;
            }

            // Callers see 1745 in result unchanged and must handle it themselves.
            return SerializeUtil.ToJson(new { result = dwResult, value = retvalue });
        }

        /// <summary>
        /// ClientGetDlsPiCapability to support dls_pi_api.
        /// </summary>
        /// <param name="battnum">1-based slot number</param>
        public string ClientGetDlsPiCapability(int battnum)
        {
            // Defaults are -1 and false.
            int dwResult = -1;
            bool retvalue = false;

            if (Connect())
            {
                // The capability comes back by reference.
                dwResult = _rpcClient.ClientGetDlsPiCapability(battnum, ref retvalue);
            }

            // As in ClientGetTemporaryChargeMode, 1745 leaves _isHsaSupport set; every other
            // nonzero code clears it.
            if (dwResult != 1745 &&
                dwResult != 0)
            {
                _isHsaSupport = false;
            }

            // The code is returned unchanged, including 1745.
            return SerializeUtil.ToJson(new { result = dwResult, value = retvalue });
        }

        /// <summary>
        /// ClientSetFlipToBoot to support 2.1 Asus API.
        /// </summary>
        /// <param name="retvalue">return value</param>
        /// <returns>return value</returns>
        public int ClientSetFlipToBoot(bool retvalue)
        {
            // -1 is returned when the client cannot be initialized.
            int dwResult = -1;

            if (Connect())
            {
                // The bool is forwarded to the RPC as is.
                dwResult = _rpcClient.ClientSetFlipToBoot(retvalue);
            }

            // Nonzero clears the cached connection.
            if (dwResult != 0)
            {
                _isHsaSupport = false;
            }

            return dwResult;
        }

        /// <summary>
        /// ClientGetFlipToBoot to support 2.0 Asus API.
        /// </summary>
        /// <returns>return value</returns>
        public string ClientGetFlipToBoot()
        {
            // -1 and two false flags are reported when not connected.
            int dwResult = -1;
            bool supported = false;
            bool retvalue = false;

            if (Connect())
            {
                // supported comes back first and the current setting second; both are bools, so
                // the order matters.
                dwResult = _rpcClient.ClientGetFlipToBoot(ref supported, ref retvalue);
            }

            // A failure resets _isHsaSupport.
            if (dwResult != 0)
            {
                _isHsaSupport = false;
            }

            // The setting is emitted as value and the capability as supported.
            return SerializeUtil.ToJson(new { result = dwResult, supported = supported, value = retvalue });
        }

        /// <summary>
        /// ClientGetBatteryEolPredictionTime to support 2.1 Asus API.
        /// </summary>
        /// <param name="battnum">1-based slot number</param>
        /// <returns>return value;</returns>
        public string ClientGetBatteryEolPredictionTime(int battnum)
        {
            // Skipped-call defaults.
            int dwResult = -1;
            int out_value = 0;
            bool supported = false;

            if (Connect())
            {
                // The prediction value and the supported flag come back by reference.
                dwResult = _rpcClient.ClientGetBatteryEolPredictionTime(battnum, ref out_value, ref supported);
            }

            // Nonzero clears the flag.
            if (dwResult != 0)
            {
                _isHsaSupport = false;
            }

            return SerializeUtil.ToJson(new { result = dwResult, value = out_value, supported = supported });
        }

        /// <summary>
        /// ClientGetBatteryEolPredictionTimeAsync to support 2.1 Asus API.
        /// </summary>
        /// <param name="battnum">1-based slot number</param>
        /// <returns>return value;</returns>
        public async Task<string> ClientGetBatteryEolPredictionTimeAsync(int battnum)
        {
            // Task.Run runs the synchronous getter on a thread-pool thread. Awaiting it only
            // unwraps the string, and an exception from the getter surfaces through the returned
            // task.
            return await Task.Run(() => ClientGetBatteryEolPredictionTime(battnum));
        }

        /// <summary>
        /// ClientGetAcDischarge to support ac_discharge.
        /// </summary>
        public string ClientGetAcDischarge()
        {
            // -1 marks a skipped call.
            int dwResult = -1;
            bool enabled = false;
            // var infers bool here, the same as the explicitly typed enabled above.
            var support_Inhibit_If_ACR = false;
            if (Connect())
            {
                // The support flag comes back first and the enabled state second, the reverse of
                // the JSON order below.
                dwResult = _rpcClient.ClientGetAcDischarge(ref support_Inhibit_If_ACR, ref enabled);
            }

            // Failure clears the cached connection.
            if (dwResult != 0)
            {
                _isHsaSupport = false;
            }

            // support_Inhibit_If_ACR is emitted under the key supported, and the enabled state
            // under value.
            return SerializeUtil.ToJson(new { result = dwResult, value = enabled, supported = support_Inhibit_If_ACR });
        }

        /// <summary>
        /// ClientGetAcDischargeAsync to support ac_discharge.
        /// </summary>
        /// <returns>return value;</returns>

        public Task<string> ClientGetAcDischargeAsync()
        {
            // The task is returned directly rather than awaited, so the result and any exception
            // from ClientGetAcDischarge flow straight through it.
            return Task.Run(() => ClientGetAcDischarge());
        }

        /// <summary>
        /// ClientSetAcDischarge to support ac_discharge.
        /// </summary>
        public string ClientSetAcDischarge(bool isEnabled)
        {
            // -1 is reported if Connect fails.
            int dwResult = -1;

            if (Connect())
            {
                // The bool is forwarded as is.
                dwResult = _rpcClient.ClientSetAcDischarge(isEnabled);
            }

            // Nonzero clears _isHsaSupport.
            if (dwResult != 0)
            {
                _isHsaSupport = false;
            }

            // Unlike the other setters, this one wraps its code in JSON with only a result member.
            return SerializeUtil.ToJson(new { result = dwResult });
        }

        /// <summary>
        /// ClientSetAcDischargeAsync to support ac_discharge.
        /// </summary>
        /// <returns>return value;</returns>

        public Task<string> ClientSetAcDischargeAsync(bool isEnabled)
        {
            // Same pass-through pattern as ClientGetAcDischargeAsync: the synchronous setter runs
            // on the thread pool.
            return Task.Run(() => ClientSetAcDischarge(isEnabled));
        }
        #endregion Extreme Battery and Snake

        #region Internal Functions

        /// <summary>
        /// Connect to SmartStanbyplugin
        /// </summary>
        /// <returns>true: success, false: fail</returns>
        private bool SmartStandbyConnect()
        {
            // Initialization runs only while the flag is clear. Once it succeeds, later calls
            // return true without contacting the client until a Smart Standby method clears the
            // flag after a failed call.
            if (!_isSsHsaSupport)
            {
                // The start trace is logged only when initialization is actually attempted.
                LogUtil.Logger.Trace("SmartStandbyConnect start");
                // 0 is the only code accepted as success. Any other code leaves the flag false,
                // and this call returns false.
                if (_rpcSsClient.SmartStandbyClientInitialize() == 0)
                {
                    _isSsHsaSupport = true;
                }

                // Logs whether this attempt left the client initialized.
                LogUtil.Logger.Trace($"SmartStandbyConnect result: {_isSsHsaSupport}");
            }

            // Callers use this to decide whether to call the RPC at all, or to report -1.
            return _isSsHsaSupport;
        }

        /// <summary>
        /// Connect to hsapower plugin
        /// </summary>
        /// <returns>true: success, false: fail</returns>
        private bool Connect()
        {
            // Unlike SmartStandbyConnect, this start trace is logged on every call, even when the
            // client is already initialized.
            LogUtil.Logger.Trace("PowerRpcClient Connect start");
            if (!_isHsaSupport)
            {
                // Only 0 from ClientInitialize counts as success and sets the flag. Any other code
                // leaves it false, so the calling method reports -1.
                if (_rpcClient.ClientInitialize() == 0)
                {
                    _isHsaSupport = true;
                }

                // Records the outcome of this attempt.
                LogUtil.Logger.Trace($"PowerRpcClient Connect result: {_isHsaSupport}");
            }

            // Returns the cached flag, so once initialization has succeeded this is true without
            // another ClientInitialize call.
            return _isHsaSupport;
        }
        #endregion Internal Functions
    }
}
