/*
 * Routes each request to a handler by looking up its Contract and then its Command in two static
 * two-level maps. Handlers in ContractHandlerMap receive only the payload string. Handlers in
 * CompleteContractHandlerMap receive the whole Request, for example so they can read the client
 * id. Unmatched pairs yield a 404 response, and any thrown exception becomes an error response
 * carrying its HResult.
 */
namespace GenericMessagingAddin.Entry
{
    using Evritra.VantageService.Utilities.Contract;
    using System;
    using System.Collections.Generic;
    using GenericMessagingAddin.ContractHandlers.Messaging;
    using GenericMessagingAddin.ContractHandlers.NotificationCenter;

    public static class RequestDispatcher
    {
        /// <summary>
        /// This is the signature for handlers that need only the payload string; both maps fill
        /// their entries by method-group conversion to these delegates.
        /// </summary>
        public delegate Response CommandHandler(string payload, Action<Response> progressCallback = null);

        public delegate Response CompleteCommandHandler(Request res, Action<Response> progressCallback = null);

        /// <summary>
        /// Handlers listed here take the full Request. No contract and command pair currently
        /// appears in both maps.
        /// </summary>
        public static readonly Dictionary<string, Dictionary<string, CompleteCommandHandler>> CompleteContractHandlerMap = new Dictionary<string, Dictionary<string, CompleteCommandHandler>>
        {
          {
                "NotificationCenter", new Dictionary<string, CompleteCommandHandler> {
                { "Get-SystemState",  GetSystemStateCommand.Handle },
                { "Enable-SystemState",  EnableSystemStateCommand.Handle },
                { "Get-SystemStateEx",  GetSystemStateCommand.HandleEx },
                { "Enable-SystemStateEx",  EnableSystemStateCommand.HandleEx }
              }
          },
          {
                "SystemManagement.Messaging", new Dictionary<string, CompleteCommandHandler> {
                { "Popup-Message",  PopupMessageComand.Handle }
              }
          }
        };

        /// <summary>
        /// Keys use the default ordinal string comparer, so names must match case exactly; for
        /// example, "get-state" is not found.
        /// </summary>
        public static readonly Dictionary<string, Dictionary<string, CommandHandler>> ContractHandlerMap = new Dictionary<string, Dictionary<string, CommandHandler>>
    {
      {
        "SystemManagement.Messaging", new Dictionary<string, CommandHandler> {
            { "Queue-Message",  QueueMessageCommand.Handle },
            { "Trigger-Message",  TriggerMessageCommand.Handle },
            { "Dismiss-Message",  DismissMessageCommand.Handle },
            { "Forward-MessageInvocation",  ForwardMessageInvocationCommand.Handle },
            { "Get-MessagingPreference",  GetMessagingPreferenceCommand.Handle },
            { "Set-MessagingPreference",  SetMessagingPreferenceCommand.Handle }
          }
      },
      {
        "NotificationCenter", new Dictionary<string, CommandHandler> { //Notifiction center commands
          { "Get-Notifications",  GetNotificationCommand.Handle },
          { "Read-Notifications", ReadNotificationCommand.Handle },
          { "Delete-Notifications", DeleteNotificationCommand.Handle },
          { "Get-State",  GetStateCommand.Handle },
          { "Set-State",  SetStateCommand.Handle },
          { "Add-Notification",  AddNotificationCommand.Handle },
          { "Add-CMSNotification",  AddCMSNotificationCommand.Handle },
          { "Get-SingleNotification",  GetSingleNotificationCommand.Handle },
          { "Get-NotificationsEx",  GetNotificationCommand.HandleEx },
          { "Read-NotificationsEx", ReadNotificationCommand.HandleEx },
          { "Delete-NotificationsEx", DeleteNotificationCommand.HandleEx },
          { "Get-StateEx",  GetStateCommand.HandleEx },
          { "Set-StateEx",  SetStateCommand.HandleEx }
        }
      }
    };

        /// <summary>
        /// Lookup order matters only if a pair is ever added to both maps: the payload-only map is
        /// checked first and would win.
        /// </summary>
        public static Response HandleRequest(Request req, Action<Response> progressCallback = null)
        {
            try
            {
                // For example, Contract "NotificationCenter" with Command "Get-State" matches
                // here, and GetStateCommand.Handle receives req.Payload.
                if (ContractHandlerMap.ContainsKey(req.Contract) && ContractHandlerMap[req.Contract].ContainsKey(req.Command))
                {
                    return ContractHandlerMap[req.Contract][req.Command].Invoke(req.Payload, progressCallback);
                }

                if (CompleteContractHandlerMap.ContainsKey(req.Contract) && CompleteContractHandlerMap[req.Contract].ContainsKey(req.Command))
                {
                    return CompleteContractHandlerMap[req.Contract][req.Command].Invoke(req, progressCallback);
                }
                else
                {
                    // For example, Contract "NotificationCenter" with Command "Foo" yields
                    // ErrorDesc "NotificationCenter-Foo is not supported" and code 404.
                    return new Response
                    {
                        ErrorDesc = req.Contract + "-" + req.Command + " is not supported",
                        ErrorCode = 404,
                        Type = ResponseType.Sync
                    };
                }
            }
            catch (Exception ex)
            {
                // A null Contract or Command makes ContainsKey throw ArgumentNullException, which
                // lands here, as do handler exceptions. Type is left unset here, unlike on the 404
                // path.
                return new Response
                {
                    ErrorCode = ex.HResult,
                    ErrorDesc = ex.Message
                };
            }
        }
    }
}
