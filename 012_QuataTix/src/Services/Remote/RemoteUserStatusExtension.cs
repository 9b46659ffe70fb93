/*
 * Maps a status string from the server to RemoteUserStatus, matching exactly and case-sensitively.
 */
using QuataTix.Models.Remote;

namespace QuataTix.Services.Remote
{
	public sealed class RemoteUserStatusExtension
	{
		public static RemoteUserStatus UserStatusFromString(string value)
		{
			switch(value)
			{
			case "logged_out":			return RemoteUserStatus.LoggedOut;
			case "good":				return RemoteUserStatus.Good;
			case "invalid_course":		return RemoteUserStatus.InvalidCourse;
			case "is_client_background":return RemoteUserStatus.IsClientBackground;
			case "no_course":			return RemoteUserStatus.NoCourse;
			}
			// Any unmatched string, including null, falls back to LoggedOut.
			return RemoteUserStatus.LoggedOut;
		}
	}
}
