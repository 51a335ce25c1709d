using System;
using System.ComponentModel.Composition;
using GarneVel.Addin;
using Evritra.VantageService.Utilities.Addin;
using Evritra.VantageService.Utilities.Contract;

namespace VeldeVik.Entry
{
    /// <summary>
    /// The addin's entry: requests go to RequestDispatcher.
    /// </summary>
    [Export(typeof(IAddin))]
    public class AddinEntry : AddinBase
    {
        public override string Name => "VeldeVik";

        public override Response HandleRequest(Request req, Action<Response> progressCallback)
        {
            return RequestDispatcher.HandleRequest(req, progressCallback);
        }
    }
}
