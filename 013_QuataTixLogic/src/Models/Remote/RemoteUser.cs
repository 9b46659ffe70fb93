/*
 * Immutable profile of a remote user: sign-in id, numeric id, names, language and role. Changes go
 * through Update, which returns a new object.
 */
namespace QuataTix.Logic.Models.Remote;

public sealed class RemoteUser
{
    private readonly SignInId _signInId;
    private readonly long _id;
    private readonly string _firstName;
    private readonly string _lastName;
    private readonly string _lang;
    private readonly Role _role;

    public RemoteUser(SignInId signInId, long id, string firstName, string lastName, string lang, Role role)
    {
        _signInId = signInId;

        _id = id;

        _firstName = firstName;

        _lastName = lastName;

        _lang = lang;

        _role = role;
    }

    public SignInId SignInId
    {
        get { return _signInId; }
    }

    public long Id
    {
        get { return _id; }
    }

    public Role Role
    {
        get { return _role; }
    }

    public string LastName
    {
        get { return _lastName; }
    }

    public string FirstName
    {
        get { return _firstName; }
    }

    public string Lang
    {
        get { return _lang; }
    }

    public RemoteUser Update(string firstName, string lastName, string lang)
    {
        // Only the names and language change. The sign-in id, id and role are carried over, and
        // the original instance is left untouched.
        return new RemoteUser(_signInId, _id, firstName, lastName, lang, _role);
    }
}
