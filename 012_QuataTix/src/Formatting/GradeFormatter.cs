/*
 * Turns a grade string into display text using localized resources.
 */
using Prism.Windows.AppModel;

namespace QuataTix.Formatting
{
    public static class GradeFormatter
    {
        public static string Format(IResourceLoader resourceLoader, string grade, bool isShortString)
        {
            // Null, empty and the literal "0" map to the short or long "other" resource; "00" is
            // not caught here and falls through to numeric formatting.
            if (string.IsNullOrEmpty(grade) || grade == "0")
            {
                if (isShortString)
                {
                    return resourceLoader.GetString("Code_GradeOtherShortString");
                }
                else
                {
                    return resourceLoader.GetString("Code_GradeOther");
                }
            }

            int intValue;
            // Only the long form wraps numeric grades. For example, "3" becomes Code_GradeFormat
            // filled with "3", while a short "3" or any non-numeric grade such as "A" is returned
            // unchanged.
            if (!isShortString && int.TryParse(grade, out intValue))
            {
                return string.Format(resourceLoader.GetString("Code_GradeFormat"), grade);
            }
            else
            {
                return grade;
            }
        }
    }
}
