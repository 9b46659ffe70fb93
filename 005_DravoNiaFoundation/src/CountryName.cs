/*
 * Immutable pair of a country's English and Japanese names, set once through the constructor.
 */
namespace DravoNia.Foundation
{
    public struct CountryName
    {
        public CountryName(string englishName, string japaneseName)
        {
            EnglishName = englishName;
            JapaneseName = japaneseName;
        }

        public string EnglishName { get; }
        public string JapaneseName { get; }
    }
}
