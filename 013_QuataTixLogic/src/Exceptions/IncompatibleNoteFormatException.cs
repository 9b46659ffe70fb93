using DravoNia.UI;
using System;

namespace QuataTix.Logic.Exceptions
{
  /// <summary>
  /// Represents an error which occurs while opens a note file with incompatible format.
  /// </summary>
  public class IncompatibleNoteFormatException : Exception, IMessageResourceIdResolver
  {
    /// <summary>
    /// Initializes a new instance of the IncompatibleNoteFormatException class.
    /// </summary>
    public IncompatibleNoteFormatException()
    {
    }

    /// <summary>
    /// Initializes a new instance of the IncompatibleNoteFormatException class with a specified error message.
    /// </summary>
    /// <param name="message">
    /// The message that describes the error.
    /// </param>
    public IncompatibleNoteFormatException(string message)
      : base(message)
    {
    }

    /// <summary>
    /// Initializes a new instance of the IncompatibleNoteFormatException class with a specified error message and a reference to the inner exception that is the cause of this exception.
    /// </summary>
    /// <param name="message">
    /// The message that describes the error.
    /// </param>
    /// <param name="innerException">
    /// The exception that is the cause of the current exception.
    /// </param>
    public IncompatibleNoteFormatException(string message, Exception innerException)
      : base(message, innerException)
    {
    }

    /// <summary>
    /// Gets the resource id mapping to the message of this exception.
    /// </summary>
    public string MessageId
    {
      // This resource ID is fixed, so every instance resolves to the same user-facing message
      // whatever the Message text.
      get { return "Code_IncompatibleNoteFormat"; }
    }
  }
}
