/*
 * Pairs a sign-in id with a password held as SecretText. The factories choose whether that secret
 * is empty, built from clear text or built from already encrypted text.
 */
namespace QuataTix.Logic.Models.Remote;

public sealed class Credential
{
    private readonly SignInId _id;

    private readonly SecretText _password;

    public static Credential FromEmptyPassword(SignInId id)
    {
        return new Credential(id, SecretText.Empty);
    }

    public static Credential FromClearPassword(SignInId id, string password)
    {
        return new Credential(id, SecretText.FromClearText(password));
    }

    public static Credential FromEncryptedPassword(SignInId id, string encryptedPassword)
    {
        return new Credential(id, SecretText.FromEncryptedText(encryptedPassword));
    }

    public Credential(SignInId id, SecretText password)
    {
        _id = id;

        _password = password;
    }

    public SignInId Id
    {
        get { return _id; }
    }

    public bool HasPassword
    {
        // Reads the secret's own IsEmpty flag, so no decryption or text comparison happens here.
        get { return !(_password.IsEmpty); }
    }

    public SecretText Password
    {
        get { return _password; }
    }
}
