using System;

namespace QuataTix.Services.Remote
{
	/// <summary>
	/// Raised when the server reports that a requested resource does not exist.
	/// </summary>
	public sealed class ServerResourceMissingException : Exception
	{
		/// <summary>
		/// Initializes a new instance of the <c>ServerResourceMissingException</c> class.
		/// </summary>
		public ServerResourceMissingException()
		{
		}

		/// <summary>
		/// Initializes a new instance of the <c>ServerResourceMissingException</c> class with a specified message that describes the exception.
		/// </summary>
		public ServerResourceMissingException(string message) : base(message)
		{
		}

		/// <summary>
		/// Initializes a new instance of the ServerResourceMissingException class with a specified message that describes the exception and an exception that is the cause of this exception.
		/// </summary>
		public ServerResourceMissingException(string message, Exception inner) : base(message, inner)
		{
		}
	}
}
