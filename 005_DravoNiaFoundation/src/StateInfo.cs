/*
 * Describes one of 50 US states by a two-letter code, with English and Japanese names from a fixed
 * static table. Instances are built only from table entries, so each holds a known code and name
 * pair, and equality and hashing use the code alone. GetStates returns a new list of all states
 * sorted by the name shown for the current UI culture, while TryGetState and the public
 * constructor look up single codes.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace DravoNia.Foundation
{
    public sealed class StateInfo : IEquatable<StateInfo>
    {
        /// <summary>
        /// Lookup uses the default string comparer, which is case-sensitive, so "ca" is not found
        /// while "CA" is.
        /// </summary>
        private static readonly Dictionary<string, StateName> LookUpTable = new Dictionary<string, StateName>()
        {
            { "AL", new StateName("Alabama", "アラバマ州") },
            { "AK", new StateName("Alaska", "アラスカ州") },
            { "AZ", new StateName("Arizona", "アリゾナ州") },
            { "AR", new StateName("Arkansas", "アーカンソー州") },
            { "CA", new StateName("California", "カリフォルニア州") },
            { "CO", new StateName("Colorado", "コロラド州") },
            { "CT", new StateName("Connecticut", "コネチカット州") },
            { "DE", new StateName("Delaware", "デラウェア州") },
            { "FL", new StateName("Florida", "フロリダ州") },
            { "GA", new StateName("Georgia", "ジョージア州") },
            { "HI", new StateName("Hawaii", "ハワイ州") },
            { "ID", new StateName("Idaho", "アイダホ州") },
            { "IL", new StateName("Illinois", "イリノイ州") },
            { "IN", new StateName("Indiana", "インディアナ州") },
            { "IA", new StateName("Iowa", "アイオワ州") },
            { "KS", new StateName("Kansas", "カンザス州") },
            { "KY", new StateName("Kentucky", "ケンタッキー州") },
            { "LA", new StateName("Louisiana", "ルイジアナ州") },
            { "ME", new StateName("Maine", "メイン州") },
            { "MD", new StateName("Maryland", "メリーランド州") },
            { "MA", new StateName("Massachusetts", "マサチューセッツ州") },
            { "MI", new StateName("Michigan", "ミシガン州") },
            { "MN", new StateName("Minnesota", "ミネソタ州") },
            { "MS", new StateName("Mississippi", "ミシシッピ州") },
            { "MO", new StateName("Missouri", "ミズーリ州") },
            { "MT", new StateName("Montana", "モンタナ州") },
            { "NE", new StateName("Nebraska", "ネブラスカ州") },
            { "NV", new StateName("Nevada", "ネバダ州") },
            { "NH", new StateName("New Hampshire", "ニューハンプシャー州") },
            { "NJ", new StateName("New Jersey", "ニュージャージー州") },
            { "NM", new StateName("New Mexico", "ニューメキシコ州") },
            { "NY", new StateName("New York", "ニューヨーク州") },
            { "NC", new StateName("North Carolina", "ノースカロライナ州") },
            { "ND", new StateName("North Dakota", "ノースダコタ州") },
            { "OH", new StateName("Ohio", "オハイオ州") },
            { "OK", new StateName("Oklahoma", "オクラホマ州") },
            { "OR", new StateName("Oregon", "オレゴン州") },
            { "PA", new StateName("Pennsylvania", "ペンシルベニア州") },
            { "RI", new StateName("Rhode Island", "ロードアイランド州") },
            { "SC", new StateName("South Carolina", "サウスカロライナ州") },
            { "SD", new StateName("South Dakota", "サウスダコタ州") },
            { "TN", new StateName("Tennessee", "テネシー州") },
            { "TX", new StateName("Texas", "テキサス州") },
            { "UT", new StateName("Utah", "ユタ州") },
            { "VT", new StateName("Vermont", "バーモント州") },
            { "VA", new StateName("Virginia", "バージニア州") },
            { "WA", new StateName("Washington", "ワシントン州") },
            { "WV", new StateName("West Virginia", "ウェストバージニア州") },
            { "WI", new StateName("Wisconsin", "ウィスコンシン州") },
            { "WY", new StateName("Wyoming", "ワイオミング州") },
        };

        private readonly string _code;
        private readonly StateName _name;

        public static IReadOnlyCollection<StateInfo> GetStates()
        {
            // A fresh list of new StateInfo objects is built on each call, so two calls never
            // return the same instances.
            var list = LookUpTable.Select(entry => new StateInfo(entry.Key, entry.Value)).ToList();
            // Sorting follows DisplayName under the current culture, so the order changes with the
            // UI language; with English names, Alabama comes first.
            list.Sort((left, right) => string.Compare(left.DisplayName, right.DisplayName, StringComparison.CurrentCulture));
            return list;
        }

        public static bool TryGetState(string code, out StateInfo state)
        {
            StateName name;
            // An unknown code returns false with a null state instead of throwing, while a null
            // code throws ArgumentNullException from the dictionary.
            if (!LookUpTable.TryGetValue(code, out name))
            {
                state = null;
                return false;
            }

            state = new StateInfo(code, name);

            return true;
        }

        /// <summary>
        /// Unlike TryGetState, an unknown code here throws KeyNotFoundException from the table
        /// indexer.
        /// </summary>
        public StateInfo(string code)
            : this(code, LookUpTable[code])
        {
        }

        private StateInfo(string code, StateName name)
        {
            _code = code;
            _name = name;
        }

        public bool Equals(StateInfo other)
        {
            if (ReferenceEquals(null, other))
            {
                return false;
            }
            if (ReferenceEquals(this, other))
            {
                return true;
            }
            // Codes are compared ordinally, and since every instance takes its code from a table
            // key, equal codes mean the same state.
            return string.Equals(_code, other._code);
        }

        public string Code => _code;

        public string EnglishName => _name.EnglishName;

        /// <summary>
        /// Japanese names are used only when the current UI language is ja. For example, "CA" shows
        /// カリフォルニア州 under ja-JP and California under en-US or any other language.
        /// </summary>
        public string DisplayName => string.Equals(CultureInfo.CurrentUICulture.TwoLetterISOLanguageName, "ja", StringComparison.OrdinalIgnoreCase) ? _name.JapaneseName : _name.EnglishName;

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj))
            {
                return false;
            }
            if (ReferenceEquals(this, obj))
            {
                return true;
            }
            // Because the class is sealed, this check only rejects objects of other types before
            // the typed Equals runs.
            if (obj.GetType() != GetType())
            {
                return false;
            }
            return Equals((StateInfo)obj);
        }

        public override int GetHashCode()
        {
            // The hash depends only on the code, matching equality; the null branch cannot occur,
            // since a null code throws on table lookup.
            return (_code != null ? _code.GetHashCode() : 0);
        }

        public static bool operator ==(StateInfo left, StateInfo right)
        {
            // The static object.Equals handles nulls: two null operands are equal, one null
            // operand is unequal, and otherwise it calls the virtual Equals.
            return Equals(left, right);
        }

        public static bool operator !=(StateInfo left, StateInfo right)
        {
            return !Equals(left, right);
        }
    }

    /// <summary>
    /// Value pair of English and Japanese names stored in the table; a default StateName has both
    /// names null.
    /// </summary>
    public struct StateName
    {
        public StateName(string englishName, string japaneseName)
        {
            EnglishName = englishName;
            JapaneseName = japaneseName;
        }

        public string EnglishName { get; }

        public string JapaneseName { get; }
    }
}
