/*
 * Routes each incoming request to a handler through a two-level lookup, first on the contract name
 * and then on the command name. Unknown pairs and thrown exceptions are turned into error
 * responses instead of escaping to the caller. Every handler in the table shares one signature,
 * taking the request payload and an optional progress callback. Adding a command therefore means
 * adding one entry to the inner dictionary and a matching handler class.
 */
using VeldeVik.ContractHandlers;
using VeldeVik.ContractHandlers.GetCapability;
using VeldeVik.ContractHandlers.GetLastLoginTime;
using VeldeVik.ContractHandlers.GetToken;
using VeldeVik.ContractHandlers.GetTokenSilently;
using VeldeVik.ContractHandlers.EnableSSO;
using Evritra.VantageService.Utilities.Contract;
using System;
using System.Collections.Generic;
using VeldeVik.ContractHandlers.GetUserProfile;
using VeldeVik.ContractHandlers.ClearCredentials;
using VeldeVik.ContractHandlers.CheckTokenExist;
using VeldeVik.ContractHandlers.GenerateUserSecret;
using VeldeVik.ContractHandlers.GetUserSecret;
using VeldeVik.ContractHandlers.SetUserSecret;
using VeldeVik.ContractHandlers.SetUserProfile;
using VeldeVik.ContractHandlers.SetUserAddressProfile;
using VeldeVik.ContractHandlers.SetUserAppdataProfile;
using VeldeVik.ContractHandlers.SetUserEmailProfile;
using VeldeVik.ContractHandlers.SetUserTelProfile;
using VeldeVik.ContractHandlers.SetBrowserLoginUserInfoCommand;
using VeldeVik.ContractHandlers.ClearBrowserLoginUserInfoCommand;
using VeldeVik.ContractHandlers.SetSignOut;

namespace VeldeVik.Entry
{
    public static class RequestDispatcher
    {
        /// <summary>
        /// Matches the signature of the static Handle methods, which lets each one be registered
        /// below as a method group.
        /// </summary>
        public delegate Response CommandHandler(string payload, System.Action<Response> progressCallback = null);

        /// <summary>
        /// Keys use the default string comparer, so contract and command names must match exactly,
        /// including case. For example, the token check is registered as Check-TokenExists, not
        /// under its class name.
        /// </summary>
        public static readonly Dictionary<string, Dictionary<string, CommandHandler>> ContractHandlerMap =
            new Dictionary<string, Dictionary<string, CommandHandler>>
            {
                //SystemManagement.EvritraAccount
                {"SystemManagement.EvritraAccount", new Dictionary<string, CommandHandler>
                    {
                        {"Get-Capability", GetCapabilityCommand.Handle},
                        {"Get-Token", GetTokenCommand.Handle},
                        {"Get-TokenSilently",  GetTokenSilentlyCommand.Handle},
                        {"Get-LastLoginTime", GetLastLoginTimeCommand.Handle},
                        {"Set-EnableSSO", EnableSSOCommand.Handle},
                        {"Get-UserProfile", GetUserProfileCommand.Handle},
                        {"Clear-Credentials", ClearCredentialsCommand.Handle},
                        {"Set-SignOut", SetSignOutCommand.Handle},
                        {"Check-TokenExists", CheckTokenExistCommand.Handle},
                        {"Generate-UserSecret", GenerateUserSecretCommand.Handle},
                        {"Get-UserSecret", GetUserSecretCommand.Handle},
                        {"Set-UserSecret", SetUserSecretCommand.Handle},
                        {"Set-UserProfile", SetUserProfileCommand.Handle},
                        {"Set-UserAddressProfile", SetUserAddressProfileCommand.Handle},
                        {"Set-UserAppdataProfile", SetUserAppdataProfileCommand.Handle},
                        {"Set-UserEmailProfile", SetUserEmailProfileCommand.Handle},
                        {"Set-UserTelProfile", SetUserTelProfileCommand.Handle},
                        {"Set-BrowserLoginUserInfo", SetBrowserLoginUserInfoCommand.Handle},
                        {"Clear-BrowserLoginUserInfo", ClearBrowserLoginUserInfoCommand.Handle},
                    }
                }
            };

        /// <summary>
        /// An unsupported pair, such as contract SystemManagement.EvritraAccount with command
        /// Get-Foo, yields ErrorDesc "SystemManagement.EvritraAccount-Get-Foo is not supported",
        /// ErrorCode 404 and Type Failure.
        /// </summary>
        public static Response HandleRequest(Request req, Action<Response> progressCallback = null)
        {
            try
            {
                if (ContractHandlerMap.ContainsKey(req.Contract) && ContractHandlerMap[req.Contract].ContainsKey(req.Command))
                {
                    // The progress callback is handed to the selected handler unchanged.
                    return ContractHandlerMap[req.Contract][req.Command](req.Payload, progressCallback);
                }
                else
                {
                    return new Response { ErrorDesc = req.Contract + "-" + req.Command + " is not supported", ErrorCode = 404, Type = ResponseType.Failure };
                }
            }
            catch (Exception e)
            {
                // Catches exceptions from the lookup and from the handler itself. These include a
                // null request, or a null Contract or Command key, which makes ContainsKey throw.
                // Each one is reported with the exception's message as ErrorDesc and its HResult
                // as ErrorCode.
                return new Response { ErrorDesc = e.Message, ErrorCode = e.HResult };
            }
        }
    }
}
