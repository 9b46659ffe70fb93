/*
 * A sign-in identifier split into a local part and a domain around an '@'. Equality and hashing
 * ignore case in both parts, so "A@X" and "a@x" are equal and fall into the same hash bucket.
 */
using System;
using System.Globalization;

namespace QuataTix.Models.Remote
{
    public sealed class SignInId : IEquatable<SignInId>
    {
        private readonly string _localPart;
        private readonly string _domain;

        public bool Equals(SignInId other)
        {
            if (other == null)
            {
                return false;
            }
            if (ReferenceEquals(this, other))
            {
                return true;
            }
            // Compares ordinally but ignoring case, and two null parts count as equal.
            return string.Equals(_localPart, other._localPart, StringComparison.OrdinalIgnoreCase) 
                && string.Equals(_domain, other._domain, StringComparison.OrdinalIgnoreCase);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                // Hashes each part with the same case-ignoring comparer that Equals uses, so equal
                // ids always hash alike; a null part counts as 0, and unchecked lets the multiply
                // by 397 wrap instead of throwing.
                return ((_localPart != null ? StringComparer.OrdinalIgnoreCase.GetHashCode(_localPart) : 0) * 397) ^ (_domain != null ? StringComparer.OrdinalIgnoreCase.GetHashCode(_domain) : 0);
            }
        }

        public static bool operator ==(SignInId left, SignInId right)
        {
            // object.Equals returns true for two nulls and false for one null, otherwise calling
            // the overridden Equals(object).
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

        public string LocalPart => _localPart;

        public string Domain => _domain;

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

            // Splits at the last '@', so "a@b@c" gives local part "a@b" and domain "c"; a string
            // that is only "@" parses to two empty parts.
            var index = str.LastIndexOf('@');
            if (index < 0)
            {
                signInId = null;
                return false;
            }

            var localPart = str.Substring(0, index);
            var domain = str.Substring(index + 1);

            signInId = new SignInId(localPart, domain);
            return true;
        }

        public static SignInId Parse(string str)
        {
            SignInId signInId;
            if (TryParse(str, out signInId))
            {
                return signInId;
            }

            throw new FormatException();
        }

        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }
            if (ReferenceEquals(this, obj))
            {
                return true;
            }
            // Requires the exact runtime type, so an object of any other type is never equal.
            if (obj.GetType() != GetType())
            {
                return false;
            }
            return Equals((SignInId)obj);
        }
    }
}
