using System;
using System.Diagnostics.CodeAnalysis;

namespace QuataTix.Logic.Models.Remote
{
  /// <summary>
  /// Represents a featrue of sing-in'ed user.
  /// </summary>
  [SuppressMessage("Microsoft.Naming", "CA1716:IdentifiersShouldNotMatchKeywords"), SuppressMessage("Microsoft.Design", "CA1040:AvoidEmptyInterfaces")]
  public interface ISignedInUser
  {
    /// <summary>
    /// Gets the instance of ServerInformation.
    /// </summary>
    ServerInformation ServerInformation { get; }

    /// <summary>
    /// Retrieves the caapbilities of the server.
    /// </summary>
    /// <returns>The capabilities of the server.</returns>
    ServerCapabilities GetCapabilities();

    /// <summary>
    /// Raised when the server capabilities has been changed.
    /// </summary>
    event EventHandler CapabilitiesChanged;

    /// <summary>
    /// Gets the school name.
    /// </summary>
    string SchoolName { get; }

    /// <summary>
    /// Gets the document group id by the school.
    /// </summary>
    long SchoolDocumentGroupId { get; }

    /// <summary>
    /// Gets the document group id by the teacher.
    /// </summary>
    long TeacherDocumentGroupId { get; }

    /// <summary>
    /// Returns true if the authentication is for an indefinite user in the school.
    /// </summary>
    bool IsGenericUser { get; }

    /// <summary>
    /// Gets a value of the generic user.
    /// </summary>
    RemoteUser GenericUser { get; }

    /// <summary>
    /// Returns true if the authentication is for a specified user.
    /// </summary>
    bool IsPersonalized { get; }

    /// <summary>
    /// Gets a value of the personalized user.
    /// </summary>
    RemoteUser PersonalUser { get; }
  }
}
