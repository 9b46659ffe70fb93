/*
 * Turns a RemoteUser into the UserTag used as a card author, pairing the user's Id with the
 * display name that UserNameFormatter produces.
 */
namespace QuataTix.Logic.Services.Sessions.Dispensers
{
    using QuataTix.Logic.Formatting;
    using QuataTix.Logic.Models.Cards.Metadata;
    using QuataTix.Logic.Models.Remote;

    /// <summary>
    /// RemoteUser 型の拡張機能を提供します
    /// </summary>
    public static class UserAuthorExtension
    {
        /// <summary>
        /// リモート ユーザーから投稿者のタグを作ります
        /// </summary>
        /// <param name="user">リモート ユーザー</param>
        public static UserTag ToTag(this RemoteUser user)
        {
            var name = UserNameFormatter.Format(user);
            return new UserTag(user.Id, name);
        }
    }
}
