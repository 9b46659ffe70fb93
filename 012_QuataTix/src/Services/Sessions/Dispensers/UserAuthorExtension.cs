/*
 * Turns a remote user into the UserTag used as a card author, pairing the user's Id with a
 * formatted display name.
 */
using QuataTix.Formatting;
using QuataTix.Models.Cards.Metadata;
using QuataTix.Models.Remote;

namespace QuataTix.Services.Sessions.Dispensers
{
    public static class UserAuthorExtension
    {
        public static UserTag ToTag(this RemoteUser user)
        {
            var name = UserNameFormatter.Format(user);
            return new UserTag(user.Id, name);
        }
    }
}
