/*
 * Immutable value pairing a user id with a flag saying whether that user is readied.
 */
using DravoNia.Foundation;
using Windows.Data.Json;

namespace QuataTix.Services.Remote.ScreenSharing
{
	public struct ReadyCommand
	{
		private readonly long _user;
		private readonly bool _isReadied;

		public ReadyCommand(long user, bool isReadied)
		{
			_user = user;
			_isReadied = isReadied;
		}

		public long User { get { return _user; } }
		public bool IsReadied { get { return _isReadied; } }
	}
}
