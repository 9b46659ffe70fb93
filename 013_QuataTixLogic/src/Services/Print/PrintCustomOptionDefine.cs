using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text.RegularExpressions;
using Microsoft.Practices.Prism.StoreApps.Interfaces;

namespace QuataTix.Logic.Services.Print {
  /// <summary>
  /// Provides definition about the Dravonia Note unique print option items.
  /// </summary>
  public static class PrintCustomOptionDefine {
    /// <summary>
    /// Provides definition about the ContentLayoutAdjusting option item.
    /// </summary>
    public static class ContentLayoutAdjusting {
      /// <summary>
      /// The ID of the ContentLayoutAdjusting option item.
      /// </summary>
      public const string OptionId = "ContentLayoutAdjusting";

      /// <summary>
      /// The ID of the "On" option of the ContentLayoutAdjusting.
      /// </summary>
      public const string ItemIdOn = "On";

      /// <summary>
      /// The ID of the "Off" option of the ContentLayoutAdjusting.
      /// </summary>
      public const string ItemIdOff = "Off";

      /// <summary>
      /// The ID of the default option item of the ContentLayoutAdjusting.
      /// </summary>
      public const string DefaultItemId = "On";

      /// <summary>
      /// Parses the ID of the option item into the value whether the ContentLayoutAdjusting option is turned on or off.
      /// </summary>
      /// <param name="itemId">The option item ID.</param>
      /// <remarks>
      /// This method considers the return value "true" if the <c>itemId</c> is <c>null</c>.
      /// </remarks>
      public static bool Parse(string itemId) {
        // Anything other than "Off", including null or an unknown ID, counts as on, which matches
        // DefaultItemId.
        return itemId != ItemIdOff;
      }
    }

    /// <summary>
    /// Provides definition about the print range option item.
    /// </summary>
    public static class PrintRange {
      /// <summary>
      /// The ID of the print range option item.
      /// </summary>
      public const string OptionId = "PrintRange";

      /// <summary>
      /// The ID of the "All" option of the print range.
      /// </summary>
      public const string ItemIdAll = "All";

      /// <summary>
      /// The ID of the "Current" option of the print range.
      /// </summary>
      public const string ItemIdCurrent = "Current";

      /// <summary>
      /// The ID of the "SelectRange" option of the print range.
      /// </summary>
      public const string ItemIdSelectRange = "SelectRange";

      /// <summary>
      /// The ID of the default option item of the print range.
      /// </summary>
      public const string DefaultItemId = "All";

      /// <summary>
      /// Parses the ID of the option item into the print range.
      /// </summary>
      /// <param name="itemId">The option item ID.</param>
      /// <remarks>
      /// This method returns <c>PrintRange.All</c> if the <c>itemId</c> is <c>null</c>.
      /// </remarks>
      public static QuataTix.Logic.Services.Print.PrintRange Parse(string itemId) {
        // Null and unknown IDs fall through to All, which matches DefaultItemId.
        switch (itemId) {
          case ItemIdCurrent:
            return QuataTix.Logic.Services.Print.PrintRange.Current;
          case ItemIdSelectRange:
            return QuataTix.Logic.Services.Print.PrintRange.SelectRange;
          default:
            return QuataTix.Logic.Services.Print.PrintRange.All;
        }
      }
    }

    /// <summary>
    /// Provides definition about the page selection option item.
    /// </summary>
    public static class PageSelection {
      /// <summary>
      /// Separators are single characters, so input such as "1-3,5" is split first on commas, then
      /// on hyphens.
      /// </summary>
      private static readonly char[] EnumerationSeparator = new[] { ',' };
      private static readonly char[] RangeSeparator = new[] { '-' };

      /// <summary>
      /// The ID of the page selection option item.
      /// </summary>
      public const string OptionId = "PageSelection";

      /// <summary>
      /// Validates the page selection.
      /// </summary>
      /// <param name="selection">The page selection <c>string</c> entered.</param>
      /// <returns>This method returns true if <c>selection</c> is valid.</returns>
      public static bool Validate(string selection) {
        // Accepts comma-separated page numbers or ranges with optional whitespace, e.g. " 1 - 3 ,
        // 5". Empty text and negative numbers do not match. A null selection throws from Regex.
        return Regex.IsMatch(selection, @"^\s*\d+\s*(\-\s*\d+\s*)?(\,\s*\d+\s*(\-\s*\d+\s*)?)*$");
      }

      /// <summary>
      /// Parses the ID of the option item into the list of the selected page index.
      /// </summary>
      /// <param name="selection">The page selection <c>string</c> entered which SHOULD be validated by <c>PageSelection.Validate</c> method. </param>
      /// <param name="totalPages">The total page number of the note document.</param>
      /// <param name="resourceLoader">The resource loader.</param>
      /// <returns>The page indexes selected.</returns>
      /// <exception cref="InvalidPrintPageRangeException">
      /// This method would raise exception if the <c>selection</c> is invalid.
      /// So the caller SHOULD validate the <c>selection</c> by <see cref="PageSelection.Validate"/> or use <c>selection</c> value returned by 
      /// <see cref="QuataTix.Logic.Services.Print.PrintCustomOptionDefine.PageSelection.Validate"/>.
      /// </exception>
      public static List<int> Parse(string selection, int totalPages, IResourceLoader resourceLoader) {
        // Parsing assumes Validate has passed. Otherwise int.Parse throws FormatException instead
        // of InvalidPrintPageRangeException.
        string[] enumerationSelections = selection.Split(EnumerationSeparator);
        var selectedPageIndexes = new List<int>();

        foreach (string enumerationSelection in enumerationSelections) {
          if (enumerationSelection.Contains("-")) {
            string[] rangeString = enumerationSelection.Split(RangeSeparator);
            // int.Parse tolerates surrounding spaces, so "1 - 3" parses as 1 and 3.
            int startPageNumber = int.Parse(rangeString[0]);
            int endPageNumber = int.Parse(rangeString[1]);

            // A range must rise strictly and stay within 1..totalPages. For example, "3-3" is
            // rejected and must be written as "3".
            if (startPageNumber < 1 || endPageNumber > totalPages || startPageNumber >= endPageNumber) {
              throw new InvalidPrintPageRangeException(string.Format(CultureInfo.CurrentUICulture, resourceLoader.GetString("Code_PrintInvalidPageRangeFormat"), startPageNumber, endPageNumber));
            }

            for (int pageNumber = startPageNumber; pageNumber <= endPageNumber; pageNumber++) {
              // Page numbers are 1-based but the result is 0-based, so "2-4" adds 1, 2 and 3.
              selectedPageIndexes.Add(pageNumber - 1);
            }
          } else {
            // A single page must lie in 1..totalPages. The lower and upper bounds are checked
            // separately but report the same message.
            int pageNumber = int.Parse(enumerationSelection);

            if (pageNumber < 1) {
              throw new InvalidPrintPageRangeException(string.Format(CultureInfo.CurrentUICulture, resourceLoader.GetString("Code_PrintInvalidPageFormat"), pageNumber));
            }

            if (pageNumber > totalPages) {
              throw new InvalidPrintPageRangeException(string.Format(CultureInfo.CurrentUICulture, resourceLoader.GetString("Code_PrintInvalidPageFormat"), pageNumber));
            }

            selectedPageIndexes.Add(pageNumber - 1);
          }
        }

        // Indexes keep input order and duplicates are not removed. For example, "3,1-3" gives 2,
        // 0, 1, 2.
        return selectedPageIndexes;
      }
    }
  }
}
