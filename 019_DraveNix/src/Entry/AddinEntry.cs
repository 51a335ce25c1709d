using System;
using System.ComponentModel.Composition;
using GarneVel.Addin;
using Evritra.VantageService.Utilities.Addin;
using Evritra.VantageService.Utilities.Contract;

namespace DraveNix.Entry
{
    /// <summary>
    /// The smart-lock addin's entry: requests go to RequestDispatcher.
    /// </summary>
    [Export(typeof(IAddin))]
    public class AddinEntry : AddinBase
    {
        public override string Name => "DraveNix";

        public override Response HandleRequest(Request req, Action<Response> progressCallback)
        {
            return RequestDispatcher.HandleRequest(req, progressCallback);
        }
    }
}
