/*
 * Gives each two-letter country the system knows a name in the user's language. The list comes
 * from the system's specific cultures: each culture that yields a region with a two-letter,
 * all-letter code adds it. Results are grouped by upper-case code into a lazily built,
 * process-wide table. GetCountries and TryGetCountry wrap table entries in new CountryInfo
 * objects, so two objects for one code compare and hash equal but are distinct references.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace DravoNia.Foundation
{
    /// <summary>
    /// Two-letter ISO 3166 country code with the name the system gives it in the user's language;
    /// equality and hashing use the code only.
    /// </summary>
    public sealed class CountryInfo : IEquatable<CountryInfo>
    {
        /// <summary>
        /// The countries of the system's specific cultures, keyed by upper-case two-letter code;
        /// the lookup is case-sensitive, as StateInfo's is.
        /// </summary>
        private static readonly Lazy<Dictionary<string, RegionInfo>> LookUpTable = new Lazy<Dictionary<string, RegionInfo>>(() =>
            CultureInfo.GetCultures(CultureTypes.SpecificCultures)
                .Select(TryGetRegion)
                .Where(region => region != null && region.TwoLetterISORegionName.Length == 2 && region.TwoLetterISORegionName.All(char.IsLetter))
                .GroupBy(region => region.TwoLetterISORegionName.ToUpperInvariant())
                .ToDictionary(group => group.Key, group => group.First()));

        private readonly string _code;
        private readonly RegionInfo _region;

        public static IReadOnlyCollection<CountryInfo> GetCountries()
        {
            // A new list is built on each call and sorted by DisplayName in the current culture,
            // so the order follows the user's language rather than the codes.
            var list = LookUpTable.Value.Select(entry => new CountryInfo(entry.Key, entry.Value)).ToList();
            list.Sort((left, right) => string.Compare(left.DisplayName, right.DisplayName, StringComparison.CurrentCulture));
            return list;
        }

        public static bool TryGetCountry(string code, out CountryInfo country)
        {
            RegionInfo region;
            // A null code returns false without a lookup. Any code not matching a key exactly
            // returns false, lower-case ones included.
            if (code == null || !LookUpTable.Value.TryGetValue(code, out region))
            {
                country = null;
                return false;
            }

            // The code stored is the caller's string, which equals the table key because the
            // lookup matched it exactly.
            country = new CountryInfo(code, region);

            return true;
        }

        private static RegionInfo TryGetRegion(CultureInfo culture)
        {
            try
            {
                // The RegionInfo constructor throws ArgumentException for names it cannot map to a
                // region, so this turns that case into a null the table filter drops.
                return new RegionInfo(culture.Name);
            }
            catch (ArgumentException)
            {
                return null;
            }
        }

        private CountryInfo(string code, RegionInfo region)
        {
            _code = code;
            _region = region;
        }

        public bool Equals(CountryInfo other)
        {
            if (ReferenceEquals(null, other))
            {
                return false;
            }
            if (ReferenceEquals(this, other))
            {
                return true;
            }
            // Uses an ordinal, case-sensitive comparison, matching the hash, which uses the code
            // alone.
            return string.Equals(_code, other._code);
        }

        public string Code => _code;

        public string EnglishName => _region.EnglishName;

        public string DisplayName => _region.DisplayName;

        public override bool Equals(object obj)
        {
            return Equals(obj as CountryInfo);
        }

        public override int GetHashCode()
        {
            return (_code != null ? _code.GetHashCode() : 0);
        }

        public static bool operator ==(CountryInfo left, CountryInfo right)
        {
            return Equals(left, right);
        }

        public static bool operator !=(CountryInfo left, CountryInfo right)
        {
            return !Equals(left, right);
        }
    }
}
