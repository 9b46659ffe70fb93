using System;

namespace QuataTix.Logic.Exceptions
{
  /// <summary>
  ///　A web api which is not supported by server version rise this exception.
  /// </summary>
  public sealed class NotSupportedServerVersionApiException : Exception
  {
    /// <summary>
    /// Initializes a new instance of the NotSupportedServerVersionApiException class.
    /// </summary>
    public NotSupportedServerVersionApiException()
    {
    }

    /// <summary>
    /// Initializes a new instance of the NotSupportedServerVersionApiException class with a specified error message.
    /// </summary>
    /// <param name="message">
    /// The message that describes the error.
    /// </param>
    public NotSupportedServerVersionApiException(string message)
      : base(message)
    {
    }

    /// <summary>
    /// Initializes a new instance of the NotSupportedServerVersionApiException class with a specified error message and a reference to the inner exception that is the cause of this exception.
    /// </summary>
    /// <param name="message">
    /// The message that describes the error.
    /// </param>
    /// <param name="inner">
    /// The exception that is the cause of the current exception.
    /// </param>
    public NotSupportedServerVersionApiException(string message, Exception inner)
      : base(message, inner)
    {
    }
  }
}
