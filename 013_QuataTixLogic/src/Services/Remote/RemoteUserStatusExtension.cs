/*
 * Maps a status string from the server to RemoteUserStatus; any unrecognised value is treated as
 * logged out.
 */
using QuataTix.Logic.Models.Remote;

namespace QuataTix.Logic.Services.Remote
{
    /// <summary>
    /// ユーザ状態の拡張メソッドを提供します。
    /// </summary>
    public sealed class RemoteUserStatusExtension
    {
        /// <summary>文字列で指定された情報からユーザ状態を取得します。</summary>
        /// <param name="value">ユーザ状態を表す文字列。</param>
        /// <returns>変換されたユーザ状態。</returns>
        public static RemoteUserStatus UserStatusFromString(string value)
        {
            switch (value)
            {
                case "logged_out": return RemoteUserStatus.LoggedOut;
                case "good": return RemoteUserStatus.Good;
                case "invalid_course": return RemoteUserStatus.InvalidCourse;
                case "is_client_background": return RemoteUserStatus.IsClientBackground;
                case "no_course": return RemoteUserStatus.NoCourse;
                // Null, empty and unknown strings all fall through to here and give the same
                // result as "logged_out".
                default: return RemoteUserStatus.LoggedOut;
            }
        }
    }
}
