using DravoNia.Foundation;
using System;

namespace QuataTix.Logic.Exceptions
{
  /// <summary>
  ///　An exception of HttpRequestException.
  /// </summary>
  public sealed class HttpAccessException : Exception
  {
    /// <summary>
    /// Initializes a new instance of the HttpAccessException class with a specified error message.
    /// </summary>
    /// <param name="message">
    /// The message that describes the error.
    /// </param>
    public HttpAccessException(string message)
      : base(message)
    {
      // With no HRESULT supplied, E_FAIL is used so that HResult is never left at the base
      // default.
      base.HResult = HResults.E_FAIL;
    }

    /// <summary>
    /// Initializes a new instance of the HttpAccessException class with a specified HRESULT and error message.
    /// </summary>
    /// <param name="hr">
    /// The HRESULT value that specifies the error.
    /// </param>
    /// <param name="message">
    /// The message that describes the error.
    /// </param>
    public HttpAccessException(
      int hr,
      string message)
      : base(message)
    {
      base.HResult = hr;
    }

    /// <summary>
    /// Introduces an instance cast to HttpRequestException.
    /// </summary>
    /// <param name="exception">
    /// The occurring inner exception.
    /// </param>
    /// <returns>
    /// A new instance of HttpAccessException.
    /// </returns>
    /// <remarks>
    /// The parameter is accepted all exceptions, but practically we expect accepting HttpRequestException object.
    /// </remarks>
    public static HttpAccessException Introduce(Exception exception)
    {
      // Only the HResult and message are carried over. The original exception is not kept as
      // InnerException. The exception argument must not be null.
      return new HttpAccessException(exception.HResult, exception.Message);
    }
  }
}
