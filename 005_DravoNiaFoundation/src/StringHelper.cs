namespace DravoNia.Foundation
{
    public static class StringHelper
    {
        /// <summary>
        /// Cuts the text to at most maxLength characters, without splitting a surrogate pair; null stays null.
        /// </summary>
        public static string Clip(string text, int maxLength)
        {
            if (text == null || text.Length <= maxLength)
            {
                return text;
            }
            var length = maxLength > 0 && char.IsHighSurrogate(text[maxLength - 1]) ? maxLength - 1 : maxLength;
            return text.Substring(0, length);
        }
    }
}
