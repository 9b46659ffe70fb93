/*
 * Represents a sign-in id as a local part and a domain split at '@'. Equality ignores case in both
 * parts using ordinal comparison, and the hash follows the same rule so ids can key dictionaries.
 * The operators route through object.Equals, which handles nulls on either side.
 */
using System;
using System.Globalization;

namespace QuataTix.Logic.Models.Remote;

public sealed class SignInId : IEquatable<SignInId>
{
    private readonly string _localPart;
    private readonly string _domain;

    public bool Equals(SignInId other)
    {
        if ((object)other == null) return false;

        if (object.ReferenceEquals(this, other)) return true;

        // Both parts compare ordinally and ignore case, so "ABC@Host" equals "abc@host".
        return string.Equals(_localPart, other._localPart, StringComparison.OrdinalIgnoreCase) && string.Equals(_domain, other._domain, StringComparison.OrdinalIgnoreCase);
    }

    /// <summary>
    /// Uses ordinal case-insensitive string hashes, so IDs that Equals treats as equal
    /// get the same hash.
    /// </summary>
    public override int GetHashCode()
    {
        // Unchecked lets the multiplication by 397 wrap on overflow instead of throwing in a
        // checked build. Null parts hash as 0.
        unchecked
        {
            return ((_localPart != null ? StringComparer.OrdinalIgnoreCase.GetHashCode(_localPart) : 0) * 397) ^ (_domain != null ? StringComparer.OrdinalIgnoreCase.GetHashCode(_domain) : 0);
        }
    }

    public static bool operator ==(SignInId left, SignInId right)
    {
        return object.Equals(left, right);
    }

    public static bool operator !=(SignInId left, SignInId right)
    {
        return !object.Equals(left, right);
    }

    public SignInId(string localPart, string domain)
    {
        _localPart = localPart;

        _domain = domain;
    }

    public string LocalPart
    {
        get { return _localPart; }
    }

    public string Domain
    {
        get { return _domain; }
    }

    public override string ToString()
    {
        return string.Format(CultureInfo.InvariantCulture, "{0}@{1}", LocalPart, Domain);
    }

    public static bool TryParse(string str, out SignInId signInId)
    {
        if (string.IsNullOrEmpty(str))
        {
            signInId = null;
            return false;
        }

        var tokens = str.Split(new[] { '@' });

        // A string with no '@' gives one token, and one with two '@' gives three, so both fail. A
        // leading or trailing '@' still yields two tokens, one of them empty, and is accepted.
        if (tokens.Length != 2)
        {
            signInId = null;
            return false;
        }

        signInId = new SignInId(tokens[0], tokens[1]);
        return true;
    }

    public static SignInId Parse(string str)
    {
        SignInId signInId;

        if (TryParse(str, out signInId)) return signInId;
        // Parse is TryParse with failure turned into a FormatException.
        throw new FormatException();
    }

    public override bool Equals(object obj)
    {
        if (obj == null) return false;

        if (object.ReferenceEquals(this, obj)) return true;

        if (obj.GetType() != GetType()) return false;

        return Equals((SignInId)obj);
    }
}
