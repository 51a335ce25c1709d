/*
 * Contract that raises an event carrying a string when the network changes and exposes the last
 * known availability.
 */
using GarneVel.Views.Dialog;
using System;

namespace GarneVel.Features.Network
{
    public interface INetworkMonitorService
    {
        event EventHandler<string> NetworkChanged;

        bool LastNetworkAvailable { get; }
    }
}
