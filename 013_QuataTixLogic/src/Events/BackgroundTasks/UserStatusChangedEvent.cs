using QuataTix.Logic.Models;
using Microsoft.Practices.Prism.PubSubEvents;

namespace QuataTix.Logic.Events.BackgroundTasks
{
  /// <summary>
  /// Represents a publish and subscribe event of the changed user status by background task.
  /// </summary>
  public sealed class UserStatusChangedEvent : PubSubEvent<UserStatusInfo>
  {
    // marker class
  }
}
