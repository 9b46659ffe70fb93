using System;

namespace QuataTix.Logic.Exceptions
{
  /// <summary>
  /// An exception which indicates to be required after the server signed out.
  /// </summary>
  public sealed class SignedOutException : Exception
  {
    /// <summary>
    /// Initializes a new instance of the SignedOutException class with a value indicates the occurred from impersonation processing.
    /// </summary>
    /// <param name="fromImpersonation">
    /// The value indicates the occurred from impersonation processing.
    /// </param>
    public SignedOutException(bool fromImpersonation)
    {
      // Every constructor must set this flag. It is get-only and can be assigned only in a
      // constructor.
      FromImpersonation = fromImpersonation;
    }

    /// <summary>
    /// Initializes a new instance of the SignedOutException class 
    /// with a value indicates the occurred from impersonation processing and a specified error message.
    /// </summary>
    /// <param name="fromImpersonation">
    /// The value indicates the occurred from impersonation processing.
    /// </param>
    /// <param name="message">
    /// The message that describes the error.
    /// </param>
    public SignedOutException(bool fromImpersonation, string message)
      : base(message)
    {
      // Same flag as the other overloads. Only the message differs.
      FromImpersonation = fromImpersonation;
    }

    /// <summary>
    /// Initializes a new instance of the SignedOutException class
    /// with a value indicates the occurred from impersonation processing, 
    /// a specified error message and a reference to the inner exception that is the cause of this exception.
    /// </summary>
    /// <param name="fromImpersonation">
    /// The value indicates the occurred from impersonation processing.
    /// </param>
    /// <param name="message">
    /// The message that describes the error.
    /// </param>
    /// <param name="inner">
    /// The exception that is the cause of the current exception.
    /// </param>
    public SignedOutException(bool fromImpersonation, string message, Exception inner)
      : base(message, inner)
    {
      // The inner exception is kept here, but FromImpersonation still has to be set explicitly.
      FromImpersonation = fromImpersonation;
    }

    /// <summary>
    /// Gets a value indicates that the occurred from impersonation processing.
    /// </summary>
    public bool FromImpersonation { get; }
  }
}
