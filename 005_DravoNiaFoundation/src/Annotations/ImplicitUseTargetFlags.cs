using System;

namespace DravoNia.Annotations
{
  /// <summary>
  /// Specify what exactly is marked with <see cref="ImplicitUseKindFlags"/> when it is marked
  /// with <see cref="ImplicitUse"/> or <see cref="PublicAPI"/>.
  /// </summary>
  [Flags]
  public enum ImplicitUseTargetFlags
  {
    /// <summary>
    /// Default and Itself share the value 1, so they cannot be told apart at run time.
    /// </summary>
    Default = 1,
    Itself = 1,
    Members = 2,
    WithMembers = Itself | Members
  }
}
