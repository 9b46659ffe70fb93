namespace QuataTix.Logic.Events
{
  /// <summary>
  /// Represents a payload for publish and subscribe event as it has no special data to be published. 
  /// </summary>
  public sealed class Payload
  {
    /// <summary>
    /// The private constructor makes Empty the only instance, so subscribers may compare by
    /// reference.
    /// </summary>
    private Payload()
    {
    }

    /// <summary>
    /// Represents an empty instance of Payload.
    /// </summary>
    public static readonly Payload Empty = new Payload();
  }
}
