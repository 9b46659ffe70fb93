/*
 * Holds a single Point, Translation, as a dependency property so that it can be a binding or
 * animation source. StaticLayoutViewItem writes its caption content offset here.
 */
#region Using Directives

using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Media;
using Windows.UI.Xaml.Media.Animation;
using Windows.Foundation;
using QuataTix.UI.Transitions;

#endregion

namespace QuataTix.UI.ItemsControls
{
    public sealed class TranslationLayoutTemplateSettings : DependencyObject
    {

        #region Dependency Properties

        public static readonly DependencyProperty TranslationProperty=DependencyProperty.Register("Translation", typeof(Point), typeof(TranslationLayoutTemplateSettings), new PropertyMetadata(default(Point)));

        public Point Translation
        {

            get { return (Point)GetValue(TranslationProperty); }
            set { SetValue(TranslationProperty, value); } 
        }

        #endregion
    }
}
