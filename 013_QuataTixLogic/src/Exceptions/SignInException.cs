using System;

namespace QuataTix.Logic.Exceptions
{
  /// <summary>
  /// An exception which indicates to fail sign in processing.
  /// </summary>
  public sealed class SignInException : Exception
  {
    /// <summary>
    /// Initializes a new instance of the SignInException class.
    /// </summary>
    public SignInException()
    {
    }

    /// <summary>
    /// Initializes a new instance of the SignInException class with a specified error message.
    /// </summary>
    /// <param name="message">
    /// The message that describes the error.
    /// </param>
    public SignInException(string message)
      : base(message)
    {
    }

    /// <summary>
    /// Initializes a new instance of the SignInException class with a specified error message and a reference to the inner exception that is the cause of this exception.
    /// </summary>
    /// <param name="message">
    /// The message that describes the error.
    /// </param>
    /// <param name="inner">
    /// The exception that is the cause of the current exception.
    /// </param>
    public SignInException(string message, Exception inner)
      : base(message, inner)
    {   
    }
  }
}
