/*
 * Exposes the current ServerCapabilities and an event raised when they change.
 */
using System;
using QuataTix.Logic.Models.Remote;

namespace QuataTix.Logic.Services
{
    public interface IServerCapabilitiesService
    {
        event EventHandler ServerCapabilitiesChanged;
        ServerCapabilities ServerCapabilities { get; }
    }
}
