/*
 * An immutable profile of a remote user: sign-in id, numeric id, first and last name, language,
 * role and an optional sort key that defaults to null.
 */
namespace QuataTix.Models.Remote
{
    public sealed class RemoteUser
    {
        private readonly SignInId _signInId;
        private readonly long _id;
        private readonly string _firstName;
        private readonly string _lastName;
        private readonly string _lang;
        private readonly Role _role;
        private readonly string _sortKey;

        public RemoteUser(SignInId signInId, long id, string firstName, string lastName, string lang, Role role, string sortKey = null)
        {
            _signInId = signInId;
            _id = id;
            _firstName = firstName;
            _lastName = lastName;
            _lang = lang;
            _role = role;
            _sortKey = sortKey;
        }

        public SignInId SignInId => _signInId;
        public long Id => _id;
        public Role Role => _role;
        public string LastName => _lastName;
        public string FirstName => _firstName;
        public string Lang => _lang;
        public string SortKey => _sortKey;

        /// <summary>
        /// Returns a new instance carrying the three given values, with the sign-in id, id, role
        /// and sort key copied over. This instance is left unchanged, so callers must keep the
        /// returned object. Passing null for a name stores null.
        /// </summary>
        public RemoteUser Update(string firstName, string lastName, string lang)
        {
            return new RemoteUser(_signInId, _id, firstName, lastName, lang, _role, _sortKey);
        }
    }
}
