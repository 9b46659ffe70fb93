using System;

namespace DravoNia.Annotations
{
  /// <summary>
  /// Specify the details of implicitly used symbol when it is marked
  /// with <see cref="ImplicitUse"/> or <see cref="PublicAPI"/>.
  /// </summary>
  [Flags]
  public enum ImplicitUseKindFlags
  {
    /// <summary>
    /// Implicit access, assignment and instantiation with fixed constructor signature.
    /// </summary>
    Default = Access | Assign | InstantiatedWithFixedConstructorSignature,
    /// <summary>
    /// Indicates implicit access to a member.
    /// </summary>
    Access = 1,
    /// <summary>
    /// Indicates implicit assignment to a member.
    /// </summary>
    Assign = 2,
    /// <summary>
    /// Indicates implicit instantiation of a type with fixed constructor signature.
    /// That means any unused constructor parameters won't be reported as such.
    /// </summary>
    InstantiatedWithFixedConstructorSignature = 4,
    /// <summary>
    /// Indicates implicit instantiation of a type without fixed constructor signature.
    /// </summary>
    InstantiatedNoFixedConstructorSignature = 8,
  }
}
