/*
 * Exposes the add-in to MEF composition as an IAddin and hands every request, with its optional
 * progress callback, to RequestDispatcher.
 */
using GarneVel.Addin;
using Evritra.VantageService.Utilities.Addin;
using Evritra.VantageService.Utilities.Contract;
using System.ComponentModel.Composition;
using System;

namespace ThinkIntelligentSensingPackageAddin.Entry
{
    [Export(typeof(IAddin))]
    public class AddinEntry : AddinBase
    {
        public override string Name => "ThinkIntelligentSensingPackageAddin";

        public override Response HandleRequest(Request req, Action<Response> progressCallback = null)
        {
            // Unknown commands and handler exceptions come back from the dispatcher as error
            // Responses.
            return RequestDispatcher.HandleRequest(req, progressCallback);        
        }
    }
}
