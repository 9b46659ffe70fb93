namespace QuataTix.Logic.Models.Cards
{
  /// <summary>
  /// Provides definitions of Card and similar objects.
  /// </summary>
  public static class CardSpecifications
  {
    /// <summary>
    /// A default duration (unit: sec.) which has been given to a Card by a user.
    /// </summary>
    public const double DefaultDurationSeconds = 5.0;
  }
}
