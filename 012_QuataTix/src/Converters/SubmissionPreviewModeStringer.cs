/*
 * Maps each listed SubmissionPreviewMode to a localized label read from app resources, one fixed
 * key per mode. In the designer it returns an empty string at once, so App.ResourceLoader is never
 * touched there. Unlisted modes and values of other types also give an empty string.
 */
using System;
using Windows.ApplicationModel;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Data;
using Windows.UI.Xaml.Interop;
using QuataTix.Models.Submissions;

namespace QuataTix.Converters
{
    public sealed class SubmissionPreviewModeStringer : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, string language)
        {
            if (DesignMode.DesignModeEnabled)
            {
                return string.Empty;
            }

            if (value is SubmissionPreviewMode)
            {
                // Each call reads the resource anew; nothing is cached here.
                switch ((SubmissionPreviewMode)value)
                {
                    case SubmissionPreviewMode.OrderByTimestampAscending: return App.ResourceLoader.GetString("Code_SubmissionOrder");
                    case SubmissionPreviewMode.OrderByTimestampDescending: return App.ResourceLoader.GetString("Code_UpdateOrder");
                    case SubmissionPreviewMode.OrderBySignInId: return App.ResourceLoader.GetString("Code_StudentNoOrder");
                    case SubmissionPreviewMode.SuppressName: return App.ResourceLoader.GetString("Code_NameDisplayOff");
                }
            }

            return string.Empty;
        }

        public object ConvertBack(object value, Type targetType, object parameter, string language)
        {
            throw new NotImplementedException();
        }
    }
}
