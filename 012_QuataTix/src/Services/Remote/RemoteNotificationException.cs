/*
 * Exception for remote notification failures, with the standard empty, message, and
 * message-plus-inner-exception constructors.
 */
namespace QuataTix.Services.Remote
{
	using System;

	public class RemoteNotificationException : Exception
	{
		public RemoteNotificationException()
		{
		}

		public RemoteNotificationException(string message)
			: base (message)
		{
		}

		public RemoteNotificationException(string message, Exception inner)
			: base (message, inner)
		{
		}
	}
}
