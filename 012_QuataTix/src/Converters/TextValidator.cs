/*
 * Decides whether bound text is an acceptable name and shows the result as Visible or Collapsed,
 * or as a boolean for other targets. The static IsValid holds the rule and takes every setting as
 * an argument, so other code can run the same check. The private overload feeds it the three
 * dependency properties InitialText, ShouldChanged and ForRemoteFileName. Blank text always fails;
 * after that come the optional unchanged-name check and the optional remote file-name check
 * through RemoteDataHelper.CanUseFileName.
 */
using System;
using QuataTix.Services.Remote;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Data;
using Windows.UI.Xaml.Interop;

namespace QuataTix.Converters
{
    public sealed class TextValidator : DependencyObject, IValueConverter
    {
        public static readonly DependencyProperty InitialTextProperty =
            DependencyProperty.Register("InitialText", typeof(string), typeof(TextValidator), new PropertyMetadata(default(string)));

        public static readonly DependencyProperty ShouldChangedProperty =
            DependencyProperty.Register("ShouldChanged", typeof(bool), typeof(TextValidator), new PropertyMetadata(default(bool)));

        public static readonly DependencyProperty ForRemoteFileNameProperty =
            DependencyProperty.Register("ForRemoteFileName", typeof(bool), typeof(TextValidator), new PropertyMetadata(default(bool)));

        public string InitialText
        {
            get { return (string)GetValue(InitialTextProperty); }
            set { SetValue(InitialTextProperty, value); }
        }

        public bool ShouldChanged
        {
            get { return (bool)GetValue(ShouldChangedProperty); }
            set { SetValue(ShouldChangedProperty, value); }
        }

        public bool ForRemoteFileName
        {
            get { return (bool)GetValue(ForRemoteFileNameProperty); }
            set { SetValue(ForRemoteFileNameProperty, value); }
        }

        /// <summary>
        /// Returns true when the name passes every enabled check. Worked cases: name "  " fails at
        /// once; InitialText "Report", ShouldChanged true and name "Report" fails; with
        /// ShouldChanged and ForRemoteFileName both false, any non-blank name passes.
        /// </summary>
        public static bool IsValid(string name, string initialText, bool shouldChanged, bool forRemoteFileName)
        {
            if (string.IsNullOrWhiteSpace(name))
            {
                return false;
            }

            // With a non-empty InitialText and ShouldChanged set, the name must differ from it;
            // the remote file-name check still applies afterwards. For example,
            // InitialText "A" and name "B" is valid only if "B" passes CanUseFileName.
            if (string.IsNullOrEmpty(initialText) == false)
            {
                if (shouldChanged)
                {
                    // The comparison is ordinal and case-sensitive, so "report" differs from
                    // "Report" and passes this step.
                    if (name == initialText)
                    {
                        return false;
                    }
                }
            }

            // Reached when no change check rejected the name: the initial text was empty,
            // ShouldChanged was false, or the name differs from the initial text.
            if (forRemoteFileName)
            {
                if (RemoteDataHelper.CanUseFileName(name) == false)
                {
                    return false;
                }
            }

            return true;
        }

        private bool IsValid(string name)
        {
            // Property values are read at call time; changing InitialText does not by itself
            // re-run the binding, so the shown result only updates on the next conversion.
            return IsValid(name, this.InitialText, this.ShouldChanged, this.ForRemoteFileName);
        }

        public object Convert(object value, Type targetType, object parameter, string language)
        {
            // A non-string value becomes null, so it counts as blank and is invalid.
            var text = value as string;
            var isValid = this.IsValid(text);

            if (targetType == typeof(Visibility))
            {
                if (isValid)
                {
                    return Visibility.Visible;
                }

                return Visibility.Collapsed;
            }

            return isValid;
        }

        public object ConvertBack(object value, Type targetType, object parameter, string language)
        {
            throw new NotImplementedException();
        }
    }
}
