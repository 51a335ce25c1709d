/*
 * Parses space-separated command strings and dispatches them either to the external audio tool or
 * to the Dolby access class for one driver generation. Entry picks a handler by option.
 * ProcessAudio splits its text into a target, a verb and a value, while DolbyControl splits into a
 * driver token, an interface name, a verb and a value. Every path answers with an int, and parse
 * failures, unknown words and exceptions are caught here and reported as -1 rather than passed to
 * the caller.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MultimediaAddin.ContractHandlers.Dolby.CoreDolby;
using MultimediaAddin.ContractHandlers.Dolby.CoreDolby.DolbyS1;

namespace MultimediaAddin.ContractHandlers.Dolby.CoreDolby
{
    public class DolbyEntry
    {
        /// <summary>
        /// Keys are matched case-sensitively; an unknown option throws KeyNotFoundException, which
        /// is caught, so the call returns -1. For example, Entry("dolby", "dax3 CurrentAudioProfile
        /// get") goes to DolbyControl, then DolbyControlDAX3, and returns
        /// DAX3Access.GetCurrentMode().
        /// </summary>
        public static int Entry(string option, string param)
        {
            int retCode = -1;

            Dictionary<string, Func<string, int>> diControl = new Dictionary<string, Func<string, int>>()
            {
                { "audio", ProcessAudio },
                { "dolby", DolbyControl }
            };

            try
            {
                Func<string, int> func;
                func = diControl[option];
                retCode = func(param);
            }
            catch (Exception ex)
            {
                string excepionMessage = ex.Message + Environment.NewLine + ex.StackTrace;
            }
            return retCode;
        }

        /// <summary>
        /// Needs at least three tokens and drops the verb: "DB set 1" runs the tool with "DB 1" and
        /// returns its exit code. Any tokens after the third are ignored.
        /// </summary>
        static int ProcessAudioSet(List<string> input)
        {
            int ret = -1;
            if (input.Count < 3)
            {
                return ret;
            }

            ret = DolbyCoreHelper.Instance.ExecAudioCmdlineAtomic(input[0] + " " + input[2], true);
            return ret;
        }

        /// <summary>
        /// Runs the tool with only the target token and waits for its exit code. For FM and DB,
        /// matched without regard to case, an exit code of 0 is reported as 255; -1 and other codes
        /// pass through unchanged.
        /// </summary>
        static int ProcessAudioGet(List<string> input)
        {
            int ret = DolbyCoreHelper.Instance.ExecAudioCmdlineAtomic(input[0], true);

            if (string.Compare(input[0], "FM", true) == 0 || string.Compare(input[0], "DB", true) == 0)
            {
                if (ret == 0)
                {
                    ret = 255;
                }
            }

            if (string.Compare(input[0], "EQHP", true) == 0 || string.Compare(input[0], "EQSPKR", true) == 0)
            {
                try
                {
                    string tmp = DolbyRuntimeDefs.EQDescription[ret];
                }
                catch (Exception)
                {
                }
            }

            return ret;
        }

        /// <summary>
        /// Splitting on single spaces means doubled spaces yield empty tokens, so "DB  get" has an
        /// empty verb and returns -1. The verb must be exactly "set" or "get" in lower case; fewer
        /// than two tokens throw inside the try and also give -1.
        /// </summary>
        static int ProcessAudio(string param)
        {
            var input = param.Split(' ').ToList<string>();
            int result = -1;
            try
            {
                if (string.Compare(input[1], "set") == 0)    //set
                {
                    return ProcessAudioSet(input);
                }
                else if (string.Compare(input[1], "get") == 0) //get
                {
                    return ProcessAudioGet(input);
                }
            }
            catch(Exception)
            {
            }

            return result;
        }

        /// <summary>
        /// input[1] names the interface and input[2] the verb, and set passes input[3] through as
        /// text. Intelligence ignores the verb. A missing token throws into DolbyControl's catch,
        /// giving -1.
        /// </summary>
        static int DolbyControlDS1(List<string> input)
        {
            int result = -1;
            switch(input[1])
            {
                case "IsAudioProfileEnabled":
                    if(input[2].Equals("get"))
                    {
                        result = DS1Access.Instance.GetDolbyEnabled();
                    }
                    else if(input[2].Equals("set"))
                    {
                        result = DS1Access.Instance.SetDolbyEnabled(input[3]);
                    }
                    break;
                case "CurrentAudioProfile":
                    if (input[2].Equals("get"))
                    {
                        result = DS1Access.Instance.GetActiveProfile();
                    }
                    else if (input[2].Equals("set"))
                    {
                        result = DS1Access.Instance.SetActiveProfile(input[3]);
                    }
                    break;
                case "Intelligence":
                    result = DS1Access.Instance.GetAvailability();
                    break;
                default:
                    break;
            }
            return result;
        }

        /// <summary>
        /// Same layout as DolbyControlDS1, plus a SetAccess query; unknown interface names or verbs
        /// leave the result at -1.
        /// </summary>
        static int DolbyControlDAX2(List<string> input)
        {
            int result = -1;
            switch (input[1])
            {
                case "IsAudioProfileEnabled":
                    if (input[2].Equals("get"))
                    {
                        result = DolbyAudioX2.Dax2Access.Instance.GetDolbyEnabled();
                    }
                    else if (input[2].Equals("set"))
                    {
                        result = DolbyAudioX2.Dax2Access.Instance.SetDolbyEnabled(input[3]);
                    }
                    break;
                case "CurrentAudioProfile":
                    if (input[2].Equals("get"))
                    {
                        result = DolbyAudioX2.Dax2Access.Instance.GetCurrentMode();
                    }
                    else if (input[2].Equals("set"))
                    {
                        result = DolbyAudioX2.Dax2Access.Instance.SetCurrentMode(input[3]);
                    }
                    break;
                case "Intelligence":
                    result = DolbyAudioX2.Dax2Access.Instance.IsIntelligenceSupport();
                    break;
                case "SetAccess":
                    result = DolbyAudioX2.Dax2Access.Instance.IsSetAccessable();
                    break;
                default:
                    break;
            }
            return result;
        }

        /// <summary>
        /// Mirrors DolbyControlDAX2, calling DAX3Access instead.
        /// </summary>
        static int DolbyControlDAX3(List<string> input)
        {
            int result = -1;
            switch (input[1])
            {
                case "IsAudioProfileEnabled":
                    if (input[2].Equals("get"))
                    {
                        result = DolbyDAX3.DAX3Access.Instance.GetDolbyEnabled();
                    }
                    else if (input[2].Equals("set"))
                    {
                        result = DolbyDAX3.DAX3Access.Instance.SetDolbyEnabled(input[3]);
                    }
                    break;
                case "CurrentAudioProfile":
                    if (input[2].Equals("get"))
                    {
                        result = DolbyDAX3.DAX3Access.Instance.GetCurrentMode();
                    }
                    else if (input[2].Equals("set"))
                    {
                        result = DolbyDAX3.DAX3Access.Instance.SetCurrentMode(input[3]);
                    }
                    break;
                case "Intelligence":
                    result = DolbyDAX3.DAX3Access.Instance.IsIntelligenceSupport();
                    break;
                case "SetAccess":
                    result = DolbyDAX3.DAX3Access.Instance.IsSetAccessable();
                    break;
                default:
                    break;
            }
            return result;
        }

        /// <summary>
        /// The first token selects the driver generation by an exact, case-sensitive match against
        /// ds1, dax2 or dax3. Anything else returns -1, as does any exception from the handlers or
        /// their access classes.
        /// </summary>
        static int DolbyControl(string param)
        {
            var input = param.Split(' ').ToList<string>();
            int result = -1;
            if(input.Count > 0)
            {
                try
                {
                    if (input[0].Equals("ds1"))
                    {
                        return DolbyControlDS1(input);
                    }

                    if (input[0].Equals("dax2"))
                    {
                        return DolbyControlDAX2(input);
                    }

                    if (input[0].Equals("dax3"))
                    {
                        return DolbyControlDAX3(input);
                    }
                }
                catch(Exception)
                {
                }

            }
            return result;
        }
    }

}
