/*
 * Event data holding TrajectoryPoint sequences keyed by UInt32, settable only inside the assembly.
 */
using System;
using System.Collections.Generic;

namespace DravoNia.UI.Lite {
  public sealed class NotifyTrajectoryPointsEventArgs : EventArgs {
    public IReadOnlyDictionary<UInt32, IEnumerable<TrajectoryPoint>> Trajectories { get; internal set; }
  }
}
