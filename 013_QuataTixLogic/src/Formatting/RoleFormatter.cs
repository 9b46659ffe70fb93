using QuataTix.Logic.Models.Remote;
using Microsoft.Practices.Prism.StoreApps.Interfaces;

namespace QuataTix.Logic.Formatting
{
  /// <summary>
  /// Provides functionality to format a string which indicates a role.
  /// </summary>
  public static class RoleFormatter
  {
    /// <summary>
    /// Formats a string which indicates a role.
    /// </summary>
    /// <param name="resourceLoader">
    /// The resource loader.
    /// </param>
    /// <param name="role">
    /// The role.
    /// </param>
    /// <returns>
    /// A formatted string.
    /// </returns>
    public static string Format(IResourceLoader resourceLoader, Role role)
    {
      // Any value outside Student and Teacher, such as an undefined cast, gives an empty string
      // rather than throwing.
      switch (role)
      {
        case Role.Student:
          return resourceLoader.GetString("Code_Students");
        case Role.Teacher:
          return resourceLoader.GetString("Code_Teachers");
        default:
          return string.Empty;
      }
    }
  }
}
