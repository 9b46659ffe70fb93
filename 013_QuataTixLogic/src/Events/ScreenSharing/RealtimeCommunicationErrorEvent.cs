using System;
using Microsoft.Practices.Prism.PubSubEvents;

namespace QuataTix.Logic.Events.ScreenSharing
{
  /// <summary>
  /// Represents a publish and subscribe event of an error of the realtime communication.
  /// </summary>
  public class RealtimeCommunicationErrorEvent : PubSubEvent<Exception>
  {
    // marker class
  }
}
