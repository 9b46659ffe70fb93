/*
 * A templated control with no drawing logic of its own. It exposes a bindable IsVisibleContent
 * flag and an Owner frame reference.
 */
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;

namespace DravoNia.UI.Desktop
{
    public sealed class CardConnectorRollView : Control
    {
        /// <summary>
        /// Defaults to true, so the content counts as visible until it is set otherwise.
        /// </summary>
        public static readonly DependencyProperty IsVisibleContentProperty = DependencyProperty.Register(
            "IsVisibleContent",
            typeof (bool),
            typeof (CardConnectorRollView),
            new PropertyMetadata(true));

        public bool IsVisibleContent
        {
            get { return (bool) GetValue(IsVisibleContentProperty); }
            set { SetValue(IsVisibleContentProperty, value); }
        }

        public CardFrameView Owner { get; set; }

        public CardConnectorRollView()
        {
            this.DefaultStyleKey = typeof (CardConnectorRollView);
        }
    }
}
