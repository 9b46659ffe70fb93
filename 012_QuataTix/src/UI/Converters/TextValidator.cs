/*
 * Decides whether a piece of text is acceptable as a name and reports the verdict to bindings as a
 * bool or a Visibility. The static IsValid holds the rules and can be called directly with
 * explicit settings. The instance overload and Convert pass it the current InitialText,
 * ShouldChanged and ForRemoteFileName values.
 */
using QuataTix.Services.Remote;
using System;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Data;

namespace QuataTix.UI.Converters
{
    public sealed class TextValidator : DependencyObject, IValueConverter
    {
        public static readonly DependencyProperty InitialTextProperty = DependencyProperty.Register("InitialText", typeof(string), typeof(TextValidator), new PropertyMetadata(null));

        /// <summary>
        /// When true and InitialText is non-empty, text equal to InitialText is rejected.
        /// </summary>
        public static readonly DependencyProperty ShouldChangedProperty = DependencyProperty.Register("ShouldChanged", typeof(bool), typeof(TextValidator), new PropertyMetadata(false));

        /// <summary>
        /// When true, the name must also pass RemoteDataHelper.CanUseFileName.
        /// </summary>
        public static readonly DependencyProperty ForRemoteFileNameProperty = DependencyProperty.Register("ForRemoteFileName", typeof(bool), typeof(TextValidator), new PropertyMetadata(false));

        public string InitialText
        {
            get
            {
                return (string)GetValue(InitialTextProperty);
            }
            set
            {
                SetValue(InitialTextProperty, value);
            }
        }

        public bool ShouldChanged
        {
            get
            {
                return (bool)GetValue(ShouldChangedProperty);
            }
            set
            {
                SetValue(ShouldChangedProperty, value);
            }
        }

        public bool ForRemoteFileName
        {
            get
            {
                return (bool)GetValue(ForRemoteFileNameProperty);
            }
            set
            {
                SetValue(ForRemoteFileNameProperty, value);
            }
        }

        public static bool IsValid(string name, string initialText, bool shouldChanged, bool forRemoteFileName)
        {
            // Null, empty and whitespace-only names are rejected before any other rule, so the
            // remote check never sees them.
            if (string.IsNullOrWhiteSpace(name))
            {
                return false;
            }
            // When a change is required and there is an initial text, the name must differ from
            // it; the remote file name check still applies afterwards.
            if (!string.IsNullOrEmpty(initialText) && shouldChanged && name == initialText)
            {
                // For example, name "a" with InitialText "a" and ShouldChanged true is rejected
                // here. With ShouldChanged false, or an empty InitialText, it goes on to the
                // remote check.
                return false;
            }
            // The remote file name rule applies when no change check rejected the name.
            if (forRemoteFileName && !RemoteDataHelper.CanUseFileName(name))
            {
                return false;
            }
            return true;
        }

        private bool IsValid(string name)
        {
            return IsValid(name, InitialText, ShouldChanged, ForRemoteFileName);
        }

        public object Convert(object value, Type targetType, object parameter, string language)
        {
            // A value that is not a string becomes null and is therefore invalid, giving false or
            // Collapsed.
            var text = value as string;
            var result = IsValid(text);
            if (targetType == typeof(Visibility))
            {
                return result ? Visibility.Visible : Visibility.Collapsed;
            }
            return result;
        }
        public object ConvertBack(object value, Type targetType, object parameter, string language)
        {
            throw new NotImplementedException();
        }
    }
}
