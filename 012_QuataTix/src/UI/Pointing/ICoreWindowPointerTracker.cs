/*
 * Publishes pointer trajectory points through an event; it can be enabled or disabled, reports
 * whether it is active, and signals state changes.
 */
using System;

namespace QuataTix.UI.Pointing
{
    public interface ICoreWindowPointerTracker
    {
        event EventHandler<NotifyTrajectoryPointsEventArgs> NotifyTrajectoryPoints;
        bool IsEnabled { get; set; }
        bool IsActive { get; }
        event EventHandler StateChanged;
    }
}
