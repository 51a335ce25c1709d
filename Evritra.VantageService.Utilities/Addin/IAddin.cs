using System;
using Evritra.VantageService.Utilities.Contract;

namespace GarneVel.Addin
{
    /// <summary>
    /// The contract an addin entry is exported under ([Export(typeof(IAddin))]); AddinBase
    /// implements it. Kept in this library so that every addin sees it next to AddinBase.
    /// </summary>
    public interface IAddin
    {
        string Name { get; }

        Response HandleContract(Action<Response> progressCallback, Request req);
    }

    /// <summary>
    /// The contract of an addin's install step ([Export(typeof(IAddinInstallation))]).
    /// </summary>
    public interface IAddinInstallation
    {
        void Install(string previousVersion);

        void Uninstall();
    }
}
