/*
 * Templated control that wraps a LiteTextBox, which its template must name "InputBox". It exposes
 * text, alignment, size, style and stretch values for the template to bind. OnApplyTemplate finds
 * the inner box and subscribes to its HasFocus, and every change is copied back into this
 * control's HasFocus. A tap or ToggleFocusCommand moves focus into the inner box when it lacks
 * focus. Double taps are always marked handled so they stop here. Until the template has been
 * applied, the inner box is null and tap handling passes events through untouched.
 */
using DravoNia.UI;
using DravoNia.UI.Lite;
using System;
using System.Windows.Input;
using Windows.Foundation;
using Windows.UI.Text;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Data;
using Windows.UI.Xaml.Input;
using Windows.UI.Xaml.Media;

namespace QuataTix.Views.Controls
{
    public sealed class CardTextBox : Control
    {
        public static readonly DependencyProperty ContentSizeProperty =
            DependencyProperty.Register(nameof(ContentSize), typeof(Size), typeof(CardTextBox), new PropertyMetadata(default(Size)));

        public Size ContentSize
        {
            get { return (Size)this.GetValue(CardTextBox.ContentSizeProperty); }
            set { this.SetValue(CardTextBox.ContentSizeProperty, value); }
        }

        public static readonly DependencyProperty TargetSizeProperty =
            DependencyProperty.Register(nameof(TargetSize), typeof(Size), typeof(CardTextBox), new PropertyMetadata(default(Size)));

        public Size TargetSize
        {
            get { return (Size)this.GetValue(CardTextBox.TargetSizeProperty); }
            set { this.SetValue(CardTextBox.TargetSizeProperty, value); }
        }

        public static readonly DependencyProperty IsFocusRequestedProperty =
            DependencyProperty.Register(nameof(IsFocusRequested), typeof(bool), typeof(CardTextBox), new PropertyMetadata(false));

        public bool IsFocusRequested
        {
            get { return (bool)this.GetValue(CardTextBox.IsFocusRequestedProperty); }
            set { this.SetValue(CardTextBox.IsFocusRequestedProperty, value); }
        }

        public static readonly DependencyProperty ContentWidthProperty =
            DependencyProperty.Register(nameof(ContentWidth), typeof(double), typeof(CardTextBox), new PropertyMetadata(0.0));

        public double ContentWidth
        {
            get { return (double)this.GetValue(CardTextBox.ContentWidthProperty); }
            set { this.SetValue(CardTextBox.ContentWidthProperty, value); }
        }

        public static readonly DependencyProperty ContentHeightProperty =
            DependencyProperty.Register(nameof(ContentHeight), typeof(double), typeof(CardTextBox), new PropertyMetadata(0.0));

        public double ContentHeight
        {
            get { return (double)this.GetValue(CardTextBox.ContentHeightProperty); }
            set { this.SetValue(CardTextBox.ContentHeightProperty, value); }
        }

        public static readonly DependencyProperty TextProperty =
            DependencyProperty.Register(nameof(Text), typeof(string), typeof(CardTextBox), new PropertyMetadata(null));

        public string Text
        {
            get { return (string)this.GetValue(CardTextBox.TextProperty); }
            set { this.SetValue(CardTextBox.TextProperty, value); }
        }

        public static readonly DependencyProperty TextAlignmentProperty =
            DependencyProperty.Register(nameof(TextAlignment), typeof(TextAlignment), typeof(CardTextBox), new PropertyMetadata(TextAlignment.Center));

        public TextAlignment TextAlignment
        {
            get { return (TextAlignment)this.GetValue(CardTextBox.TextAlignmentProperty); }
            set { this.SetValue(CardTextBox.TextAlignmentProperty, value); }
        }

        public static readonly DependencyProperty InputBoxStyleProperty =
            DependencyProperty.Register(nameof(InputBoxStyle), typeof(Style), typeof(CardTextBox), new PropertyMetadata(null));

        public Style InputBoxStyle
        {
            get { return (Style)this.GetValue(CardTextBox.InputBoxStyleProperty); }
            set { this.SetValue(CardTextBox.InputBoxStyleProperty, value); }
        }

        public static readonly DependencyProperty StretchProperty =
            DependencyProperty.Register(nameof(Stretch), typeof(Stretch), typeof(CardTextBox), new PropertyMetadata(Stretch.None));

        public Stretch Stretch
        {
            get { return (Stretch)this.GetValue(CardTextBox.StretchProperty); }
            set { this.SetValue(CardTextBox.StretchProperty, value); }
        }

        public static readonly DependencyProperty HasFocusProperty =
            DependencyProperty.Register(nameof(HasFocus), typeof(bool), typeof(CardTextBox), new PropertyMetadata(false));

        public bool HasFocus
        {
            get { return (bool)this.GetValue(CardTextBox.HasFocusProperty); }
            set { this.SetValue(CardTextBox.HasFocusProperty, value); }
        }

        public static readonly DependencyProperty IsActiveProperty =
            DependencyProperty.Register(nameof(IsActive), typeof(bool), typeof(CardTextBox), new PropertyMetadata(false));

        public bool IsActive
        {
            get { return (bool)this.GetValue(CardTextBox.IsActiveProperty); }
            set { this.SetValue(CardTextBox.IsActiveProperty, value); }
        }

        /// <summary>
        /// Stays null until OnApplyTemplate finds a LiteTextBox named InputBox. A part of another
        /// type also leaves it null through the "as" cast, so every member checks it before use.
        /// </summary>
        private LiteTextBox _inputBox;
        /// <summary>
        /// Created once in the constructor and reused across template applications; it bridges the
        /// inner box's HasFocus into this control.
        /// </summary>
        private readonly DependencyPropertyReference _hasFocusReference;

        public CardTextBox()
        {
            this._hasFocusReference = new DependencyPropertyReference();
            this._hasFocusReference.PropertyChanged += this._hasFocusReference_PropertyChanged;
            // Exposes the same focus step that a tap triggers, so bindings or template parts can
            // request focus without a tap event.
            this.ToggleFocusCommand = UnsafeCommandFactory.FromSyncHandler(new DravoNia.Foundation.ProcessState(), this.ToggleFocus);
        }

        /// <summary>
        /// Reads HasFocus straight from the inner box instead of using the event arguments, so the
        /// copied value is whatever the box reports at that moment.
        /// </summary>
        private void _hasFocusReference_PropertyChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if(this._inputBox != null)
            {
                this.HasFocus = this._inputBox.HasFocus;
            }
        }
        
        /// <summary>
        /// Leaves the tap alone if the base class or a child already handled it, or if no inner box
        /// exists. It marks the tap handled only when the focus step actually ran.
        /// </summary>
        protected override void OnTapped(TappedRoutedEventArgs e)
        {
            base.OnTapped(e);
            if (e.Handled)
            {
                return;
            }
            if(this._inputBox == null)
            {
                return;
            }
            this.ToggleFocus();
            e.Handled = true;
        }

        /// <summary>
        /// Only ever gives focus. When the box already has focus nothing happens, so a second tap
        /// never takes focus away.
        /// </summary>
        private void ToggleFocus()
        {
            if (this._inputBox == null)
            {
                return;
            }
            if (this._inputBox.HasFocus == false)
            {
                this._inputBox.FocusInputBox();
            }
        }

        /// <summary>
        /// Marked handled unconditionally, even before the template is applied, so no ancestor
        /// receives the double tap.
        /// </summary>
        protected override void OnDoubleTapped(DoubleTappedRoutedEventArgs e)
        {
            base.OnDoubleTapped(e);
            e.Handled = true;
        }

        /// <summary>
        /// May run again if the template is replaced, and each run looks up the new InputBox part.
        /// </summary>
        protected override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            this._inputBox = this.GetTemplateChild("InputBox") as LiteTextBox;
            if(this._inputBox != null)
            {
                // The binding path comes from nameof, so it is "HasFocus" on the LiteTextBox
                // source, and changes there reach _hasFocusReference_PropertyChanged.
                this._hasFocusReference.Subscribe(new Binding() { Source = this._inputBox, Path = new PropertyPath(nameof(this._inputBox.HasFocus)), });
            }
        }

        /// <summary>
        /// Assigned only in the constructor; the private setter keeps it fixed for the control's
        /// lifetime.
        /// </summary>
        public ICommand ToggleFocusCommand
        {
            get;
            private set;
        }
    }
}
