/*
 * Publishes events for session changes and for self-select configuration changes, each carrying
 * its own event data.
 */
using System;
using GarneVel.ConfigService.ConfigService;
using Evritra.VantageService.Utilities.EventHub.EventArgs;

namespace GarneVel.ConfigService
{
    public interface IServiceEventAgent
    {
        event EventHandler<SessionChangeEventArgs> SessionChangeEvent;

        event EventHandler<SelfSelectConfig> SelfSelectChangeEvent;
    }
}
