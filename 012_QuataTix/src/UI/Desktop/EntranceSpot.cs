/*
 * Holds a pair of strings, EntranceKey and TargetName, as dependency properties so that a spot
 * declared in XAML can set or bind them.
 */
namespace QuataTix.UI.Desktop
{
    using Windows.UI.Xaml;

    public sealed class EntranceSpot : DependencyObject
    {
        /// <summary>
        /// Both properties default to null, and this type neither checks them nor ties them to each
        /// other.
        /// </summary>
        public static readonly DependencyProperty EntranceKeyProperty
            = DependencyProperty.Register(nameof(EntranceKey), typeof(string), typeof(EntranceSpot), new PropertyMetadata(null));

        public static readonly DependencyProperty TargetNameProperty
            = DependencyProperty.Register(nameof(TargetName), typeof(string), typeof(EntranceSpot), new PropertyMetadata(null));


        public string EntranceKey
        {
            get { return (string)GetValue(EntranceKeyProperty); }
            set { SetValue(EntranceKeyProperty, value); }
        }

        public string TargetName
        {
            get { return (string)GetValue(TargetNameProperty); }
            set { SetValue(TargetNameProperty, value); }
        }
    }
}
