using System.Collections.Generic;
using DravoNia.UI.Lite;
using Microsoft.Practices.Prism.PubSubEvents;

namespace QuataTix.Logic.Events.ScreenSharing
{
  /// <summary>
  /// Represents a publish and subscribe event of the trajectory pointer.
  /// </summary>
  public sealed class TrajectoryPointerEvent : 
    PubSubEvent<IReadOnlyDictionary<uint, IEnumerable<TrajectoryPoint>>>
  {
    // marker class
  }
}
