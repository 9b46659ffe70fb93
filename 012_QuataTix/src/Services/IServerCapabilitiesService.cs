using System;
using QuataTix.Models.Remote;

namespace QuataTix.Services
{
    /// <summary>
    /// Behaviors related to current server property.
    /// </summary>
    public interface IServerCapabilitiesService
    {
        /// <summary>
        /// Notifies capabilities changed.
        /// </summary>
        event EventHandler ServerCapabilitiesChanged;

        /// <summary>
        /// Gets ServerCapabilities for current login session.
        /// </summary>
        ServerCapabilities ServerCapabilities { get; }
    }
}
