/*
 * Turns a SubmissionPreviewMode into its localized display text through App.ResourceLoader, for
 * one-way bindings.
 */
using QuataTix.Models.Submissions;
using System;
using Windows.ApplicationModel;
using Windows.UI.Xaml.Data;

namespace QuataTix.UI.Converters
{
    public sealed class SubmissionPreviewModeStringer : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, string language)
        {
            // In the designer it returns an empty string without touching App.ResourceLoader.
            if (DesignMode.DesignModeEnabled)
            {
                return string.Empty;
            }
            if (value is SubmissionPreviewMode)
            {
                // Each of the four modes maps to its own resource key. A value that is not listed,
                // or that is not a SubmissionPreviewMode, falls through to the empty string.
                switch ((SubmissionPreviewMode)value)
                {
                    case SubmissionPreviewMode.OrderByTimestampAscending:
                        return App.ResourceLoader.GetString("Code_SubmissionOrder");
                    case SubmissionPreviewMode.OrderByTimestampDescending:
                        return App.ResourceLoader.GetString("Code_UpdateOrder");
                    case SubmissionPreviewMode.OrderBySignInId:
                        return App.ResourceLoader.GetString("Code_StudentNoOrder");
                    case SubmissionPreviewMode.SuppressName:
                        return App.ResourceLoader.GetString("Code_NameDisplayOff");
                }
            }
            return string.Empty;
        }
        public object ConvertBack(object value, Type targetType, object parameter, string language)
        {
            // Only one-way binding is supported, so ConvertBack throws.
            throw new NotImplementedException();
        }
    }
}
