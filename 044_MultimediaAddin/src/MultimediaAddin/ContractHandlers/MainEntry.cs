/*
 * Turns text commands into runs of an external audio command-line tool. Entry picks a handler by
 * option, and "audio" is the only handler defined. ProcessAudio splits its parameter into a
 * feature code, a verb and an optional value, checks the code against AudioInterface, and rebuilds
 * the tool's arguments. ExecAudioCmdlineAtomic reads the tool's path from the local-machine
 * registry and runs the tool hidden, returning its exit code. Failures along this path are caught
 * and mostly reported as -1.
 */
using Evritra.VantageService.Utilities.LogUtil;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

namespace MultimediaAddin.ContractHandlers
{
    class MainEntry
    {
        /// <summary>
        /// Acts as the list of accepted feature codes. Lookups ignore case, so "BF" and "bf" both
        /// pass; the descriptions are never read here.
        /// </summary>
        public static Dictionary<string, string> AudioInterface = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase) { 
            { "bf", "Beam forming" },
            { "ff", "Far field pickup" },
            { "vr","Voice recognition" },
            { "fm", "Fortemedia addon" },
            { "db", "Dolby addon" },
            { "kn", "Keyboard noise suppression" },
            { "ns", "Noise suppression" },
            { "dm", "Disable microphone effect" },
            { "ve","Voice effect" },
            { "ss", "Speaker swap" },
            { "ess","External speaker swap" },
            { "pwr", "Dolby power state" },
            { "eqhp", "Headphone EQ" },
            { "eqspkr", "Speaker EQ" },
            { "dps","Dynamic Profile Supported" },
            { "ASCAP", "Smart Audio 4.0 check" }
        };

        public static int Entry(string option, string param)
        {
            int ret = -1;
            Dictionary<string, Func<string, int>> delSwitch = new Dictionary<string, Func<string, int>>()
            {
                {"audio", ProcessAudio}
            };
            try
            {
                // An option other than "audio" is matched case-sensitively and throws
                // KeyNotFoundException. The exception is swallowed, so the result stays -1; a null
                // param fails the same way.
                ret = delSwitch[option](param);
            }
            catch (Exception)
            {
            }
            return ret;
        }

        private static int ProcessAudio(string param)
        {
            // Splitting on single spaces turns doubled spaces into empty tokens, so "ns  get" has
            // an empty verb and is rejected.
            List<string> args = param.Split(' ').ToList();
            int nRet = -1;

            try
            {
                // The looked-up value is discarded. The line exists only to throw on an unknown
                // code, which the catch logs, leaving -1.
                _ = AudioInterface[args[0]];

                // A param with a single token throws on args[1] and also ends as -1. For "eqhp set
                // 3" the tool receives "eqhp 3", and any tokens after the value are dropped.
                if (string.Compare(args[1], "set") == 0)
                {
                    if (args.Count < 3)
                        nRet = -1;
                    else
                        nRet = ExecAudioCmdlineAtomic((args[0] + " " + args[2]), true);
                }
                else if (string.Compare(args[1], "get") == 0)
                {
                    // For example, "ns get" passes only "ns" to the tool.
                    nRet = ExecAudioCmdlineAtomic(args[0], true);
                }
                else
                {
                    Logger.Info("Error: Invalid command.");
                    nRet = -1;
                }
            }
            catch (Exception ex)
            {
                Logger.Error("Excepetion: " + ex.Message);
            }

            return nRet;
        }

        public static int ExecAudioCmdlineAtomic(string param, bool wait)
        {
            // On a 64-bit OS the 64-bit view is forced, so a 32-bit process reads the real key
            // rather than the redirected WOW6432Node copy.
            string audcmdline = GetString(RegistryHive.LocalMachine
                                        , Environment.Is64BitOperatingSystem ? RegistryView.Registry64 : RegistryView.Default
                                        , @"SOFTWARE\Evritra\Audio\Integrated", "CmdUtil");
            if (!string.IsNullOrEmpty(audcmdline))
            {
                return HiddenExecuteSync(audcmdline, param, wait);
            }
            return -1;
        }

        public static string GetString(RegistryHive hive, RegistryView view, string keyPath, string name)
        {
            string value = string.Empty;

            try
            {
                RegistryKey regRoot = RegistryKey.OpenBaseKey(hive, view);
                using (RegistryKey regKey = regRoot.OpenSubKey(keyPath))
                {
                    if (regKey != null)
                    {
                        // GetValue gives null when the key exists but the value does not, so the
                        // result can be null, not only empty. A non-string value fails the cast
                        // and keeps the empty default.
                        value = (string)regKey.GetValue(name);
                    }
                }
            }
            catch (Exception)
            {
            }
            return value;
        }

        private static int HiddenExecuteSync(string exe, string param, bool wait)
        {
            int nRet = 0;
            var psi = new ProcessStartInfo();
            psi.Arguments = param;
            // The path goes as it is: FileName is no command line, so spaces need no quotes, and
            // Mono cannot start a quoted name.
            psi.FileName = exe;
            psi.WindowStyle = ProcessWindowStyle.Hidden;

            try
            {
                Process _checkProcess = Process.Start(psi);
                // With wait false, or a null process, the method returns 0 at once and reads no
                // exit code. Only a failure to start gives -1.
                if (_checkProcess != null & wait)
                {
                    _checkProcess.WaitForExit();
                    nRet = _checkProcess.ExitCode;
                    _checkProcess.Close();
                }
            }
            catch (Exception)
            {
                nRet = -1;
            }

            return nRet;
        }
    }
}
