/*
 * Drives one wizard page through six states, Hidden, Visible and four enter or leave motions, each
 * mapped to a named visual state and a hit-test setting. The owning view calls the public methods,
 * each of which records the state and applies it through EnsureState. Until a template is applied,
 * EnsureState leaves the state only recorded, and OnApplyTemplate applies it when the first
 * template arrives. Header or content variants of the motion states are picked from the owning
 * view's IsWizardHeader flag, found through the visual parent.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using Windows.Foundation;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Media;

namespace DravoNia.UI.Lite
{
    [SuppressMessage("Microsoft.Performance", "CA1812:AvoidUninstantiatedInternalClasses", Justification = "XAML で利用するため、インスタンスは後から動的に作られます")]
    public sealed class WizardViewItem : ContentControl
    {
        #region ArrangeWidth Property (attached property)

        /// <summary>
        /// Last width given to this item in arrange, updated before the base arrange runs; starts
        /// at 0.
        /// </summary>
        public static readonly DependencyProperty ArrangeWidthProperty = DependencyProperty.Register(
            "ArrangeWidth", typeof(Double), typeof(WizardViewItem), new PropertyMetadata(0.0));

        public Double ArrangeWidth
        {
            get { return (Double)GetValue(ArrangeWidthProperty); }
            private set { SetValue(ArrangeWidthProperty, value); }
        }
        #endregion

        #region Inner Definition

        private enum WizardViewItemState
        {
            Hidden,
            Visible,
            LeaveOver,
            EnterUnder,
            LeaveUnder,
            EnterOver,
        }
        #endregion

        #region Method

        /// <summary>
        /// The state last requested; it may not be applied yet if no template exists.
        /// </summary>
        private WizardViewItemState _state;

        public WizardViewItem()
        {
            DefaultStyleKey = typeof(WizardViewItem);
            _state = WizardViewItemState.Hidden;
            // Starts matching the Hidden state, so a page cannot take input before the template
            // applies any state.
            IsHitTestVisible = false;
        }

        /// <summary>
        /// Set once EnsureState has applied a state with a template present; after that, a later
        /// template application does not replay the state.
        /// </summary>
        private Boolean _isInitialized;
        private Boolean _isTemplateAvailable;

        protected override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            // The flag is set before EnsureState so that a state requested earlier, such as Show
            // from WizardView before the template existed, gets applied now.
            _isTemplateAvailable = true;
            if (_isInitialized == false)
            {
                EnsureState();
            }
        }

        private void GoToState(WizardViewItemState state)
        {
            _state = state;
            EnsureState();
        }

        private WizardView GetOwner()
        {
            // The parent of an item is normally the items panel, and GetItemsOwner on that panel
            // returns the hosting ItemsControl; with no parent yet the result is null.
            DependencyObject parent = VisualTreeHelper.GetParent(this);
            if (parent == null) { return null; }
            return ItemsControl.GetItemsOwner(parent) as WizardView;
        }

        private Boolean IsWizardHeader
        {
            get
            {
                WizardView view = GetOwner();
                // Without an owner the content variants are used.
                if (view == null) { return false;  }
                return view.IsWizardHeader;
            }
        }

        private void EnsureState()
        {
            if (_isTemplateAvailable == false) { return; }

            switch (_state)
            {
                case WizardViewItemState.Visible:
                    // Visible and Hidden jump without transitions, while the four motion states
                    // below pass true so their transitions play.
                    VisualStateManager.GoToState(this, "PageVisible", false);
                    this.IsHitTestVisible = true;
                    break;

                case WizardViewItemState.Hidden:
                    VisualStateManager.GoToState(this, "PageHidden", false);
                    this.IsHitTestVisible = false;
                    break;

                // Leaving states stop hit testing and entering states allow it, so during a switch
                // only the incoming page takes input.
                case WizardViewItemState.LeaveOver:
                    if (this.IsWizardHeader)
                    {
                        VisualStateManager.GoToState(this, "PageHeaderLeaveOver", true);
                    }
                    else
                    {
                        VisualStateManager.GoToState(this, "PageContentLeaveOver", true);
                    }
                    this.IsHitTestVisible = false;
                    break;

                case WizardViewItemState.EnterUnder:
                    if (this.IsWizardHeader)
                    {
                        VisualStateManager.GoToState(this, "PageHeaderEnterUnder", true);
                    }
                    else
                    {
                        VisualStateManager.GoToState(this, "PageContentEnterUnder", true);
                    }
                    this.IsHitTestVisible = true;
                    break;

                case WizardViewItemState.LeaveUnder:
                    if (this.IsWizardHeader)
                    {
                        VisualStateManager.GoToState(this, "PageHeaderLeaveUnder", true);
                    }
                    else
                    {
                        VisualStateManager.GoToState(this, "PageContentLeaveUnder", true);
                    }
                    this.IsHitTestVisible = false;
                    break;

                case WizardViewItemState.EnterOver:
                    if (this.IsWizardHeader)
                    {
                        VisualStateManager.GoToState(this, "PageHeaderEnterOver", true);
                    }
                    else
                    {
                        VisualStateManager.GoToState(this, "PageContentEnterOver", true);
                    }
                    this.IsHitTestVisible = true;
                    break;
            }
            // Only reached when a template exists, since the early return above skips it
            // otherwise.
            _isInitialized = true;
        }

        public void Show()
        {
            GoToState(WizardViewItemState.Visible);
        }

        public void Hide()
        {
            GoToState(WizardViewItemState.Hidden);
        }

        public void LeaveOver()
        {
            GoToState(WizardViewItemState.LeaveOver);
        }

        public void EnterUnder()
        {
            GoToState(WizardViewItemState.EnterUnder);
        }

        public void LeaveUnder()
        {
            GoToState(WizardViewItemState.LeaveUnder);
        }

        public void EnterOver()
        {
            GoToState(WizardViewItemState.EnterOver);
        }
        #endregion

        protected override Size ArrangeOverride(Size finalSize)
        {
            this.ArrangeWidth = finalSize.Width;
            return base.ArrangeOverride(finalSize);
        }
    }
}
