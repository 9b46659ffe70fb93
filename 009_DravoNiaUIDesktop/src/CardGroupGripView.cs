/*
 * Switches a templated control between the Folded and Unfolded visual states to match its IsFolded
 * dependency property. Both a property change and template application call UpdateFoldStates, so
 * the shown state follows the flag whether it is set before or after the template loads. Owner
 * only stores a CardFrameView reference.
 */
using System.Runtime.InteropServices.WindowsRuntime;
using Windows.Foundation;
using Windows.Foundation.Collections;
using Windows.UI.Text;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Controls.Primitives;
using Windows.UI.Xaml.Data;
using Windows.UI.Xaml.Documents;
using Windows.UI.Xaml.Input;
using Windows.UI.Xaml.Media;
using Windows.UI.Xaml.Navigation;

namespace DravoNia.UI.Desktop
{
    [TemplateVisualState(GroupName = "FoldStates", Name = "Unfolded")]
    [TemplateVisualState(GroupName = "FoldStates", Name = "Folded")]
    public sealed class CardGroupGripView : Control
    {
        public CardFrameView Owner { get; set; }

        private static void OnFoldedChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            CardGroupGripView o = d as CardGroupGripView;
            if (o == null)
            {
                return;
            }

            o.UpdateFoldStates();
        }

        /// <summary>
        /// Defaults to false, so a new grip starts in the Unfolded state.
        /// </summary>
        public static readonly DependencyProperty IsFoldedProperty =
            DependencyProperty.Register(
                "IsFolded",
                typeof(bool),
                typeof(CardGroupGripView),
                new PropertyMetadata(false, OnFoldedChanged));

        public bool IsFolded
        {
            get
            {
                return (bool)this.GetValue(IsFoldedProperty);
            }

            set
            {
                this.SetValue(IsFoldedProperty, value);
            }
        }

        public CardGroupGripView()
        {
            this.DefaultStyleKey = typeof(CardGroupGripView);
        }

        protected override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            // A state requested before the template exists has no template parts to act on, so the
            // current value is applied again here.
            this.UpdateFoldStates();
        }

        private void UpdateFoldStates()
        {
            if (IsFolded)
            {
                // Passing false skips visual transitions, so the state changes at once.
                VisualStateManager.GoToState(this, "Folded", false);
            }
            else
            {
                VisualStateManager.GoToState(this, "Unfolded", false);
            }
        }
    }
}
