using Microsoft.Practices.Prism.StoreApps.Interfaces;

namespace QuataTix.Logic.Formatting
{
  /// <summary>
  /// Provides functionality to format a string which indicates a grade.
  /// </summary>
  public static class GradeFormatter
  {
    /// <summary>
    /// Formats a string which indicates a grade.
    /// </summary>
    /// <param name="resourceLoader">
    /// The resource loader.
    /// </param>
    /// <param name="grade">
    /// The grade name which to be formatted.
    /// If not specify, the grade is other.
    /// </param>
    /// <param name="isShortString">
    /// The value indicates whether short string for correspond controls is required.
    /// </param>
    /// <returns>
    /// A formatted string.
    /// </returns>
    public static string Format(
      IResourceLoader resourceLoader,
      string grade,
      bool isShortString)
    {
      // A null or empty grade and the literal "0" are both treated as the "other" grade.
      if (string.IsNullOrEmpty(grade) || grade == "0")
      {
        // The short string goes to compact controls, so it needs its own resource.
        if (isShortString)
        {
          return resourceLoader.GetString("Code_GradeOtherShortString");
        }
        return resourceLoader.GetString("Code_GradeOther");
      }

      int gradeValue;
      // Only the long form wraps a numeric grade, e.g. "3" becomes the Code_GradeFormat text with
      // "3" filled in. Non-numeric grades and all short forms come back unchanged.
      if (!isShortString && int.TryParse(grade, out gradeValue))
      {
        return string.Format(resourceLoader.GetString("Code_GradeFormat"), grade);
      }
      return grade;
    }
  }
}
