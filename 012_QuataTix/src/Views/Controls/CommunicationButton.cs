using System;
using Windows.Foundation;
using Windows.Foundation.Collections;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Controls.Primitives;
using Windows.UI.Xaml.Data;
using Windows.UI.Xaml.Input;
using Windows.UI.Xaml.Media;
using Windows.UI.Xaml.Navigation;
using Windows.UI.Xaml.Media.Animation;

namespace QuataTix.Views.Controls
{
    /// <summary>
    /// 生徒が教師に伝えること用のボタン。
    /// 状態に応じて表示を変更できる。
    /// </summary>
    [TemplateVisualState(GroupName = "AppealStates", Name = "Quiet")]
    [TemplateVisualState(GroupName = "AppealStates", Name = "Appeal")]
    public sealed partial class CommunicationButton : Button
    {
        public static readonly DependencyProperty AllowSendingProperty =
            DependencyProperty.Register(nameof(AllowSending), typeof(bool), typeof(CommunicationButton), new PropertyMetadata(false, OnAllowSendingPropertyChanged));

        /// <summary>
        /// Returns early when the value did not actually change, so setting the same value again
        /// causes no state update.
        /// </summary>
        private static void OnAllowSendingPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (e.NewValue == null || (e.NewValue is bool && (bool?)e.NewValue == (bool?)e.OldValue))
            {
                return;
            }
            (d as CommunicationButton)?.UpdateAppealState();
        }

        public bool AllowSending
        {
            get { return (bool)this.GetValue(CommunicationButton.AllowSendingProperty); }
            set { this.SetValue(CommunicationButton.AllowSendingProperty, value); }
        }
        
        public static readonly DependencyProperty IsApealProperty =
            DependencyProperty.Register(nameof(IsApeal), typeof(bool), typeof(CommunicationButton), new PropertyMetadata(false, OnIsApealPropertyChanged));

        /// <summary>
        /// Same guard as for AllowSending: the state is only recomputed on a real change of value.
        /// </summary>
        private static void OnIsApealPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (e.NewValue == null || (e.NewValue is bool && (bool?)e.NewValue == (bool?)e.OldValue))
            {
                return;
            }
            (d as CommunicationButton)?.UpdateAppealState();
        }

        public bool IsApeal
        {
            get { return (bool)this.GetValue(CommunicationButton.IsApealProperty); }
            set { this.SetValue(CommunicationButton.IsApealProperty, value); }
        }

        /// <summary>
        /// When sending is not allowed, an appealing button is disabled and a quiet one is enabled,
        /// and no visual state is changed. When sending is allowed, IsEnabled is left as it is and
        /// only the Appeal or Quiet visual state is switched, without animation. For example, if
        /// AllowSending goes from false to true while IsApeal is true, a button that was disabled
        /// earlier stays disabled.
        /// </summary>
        private void UpdateAppealState()
        {
            if (this.AllowSending == false)
            {
                this.IsEnabled = !this.IsApeal;
            }
            else
            {
                // The state names must match the TemplateVisualState attributes on this class and
                // the ones in the control's template.
                VisualStateManager.GoToState(this, this.IsApeal ? "Appeal" : "Quiet", false);
            }
        }
        public static readonly DependencyProperty LabelProperty =
            DependencyProperty.Register(nameof(Label), typeof(string), typeof(CommunicationButton), new PropertyMetadata(null));

        public string Label
        {
            get { return (string)this.GetValue(CommunicationButton.LabelProperty); }
            set { this.SetValue(CommunicationButton.LabelProperty, value); }
        }

        
        public static readonly DependencyProperty MaybeWillComingProperty =
            DependencyProperty.Register(nameof(MaybeWillComing), typeof(bool), typeof(CommunicationButton), new PropertyMetadata(false));

        /// <summary>
        /// The setter is private and only OnMaybeWillComingAtChanged sets it, so from outside this value can only be
        /// read.
        /// </summary>
        public bool MaybeWillComing
        {
            get { return (bool)this.GetValue(CommunicationButton.MaybeWillComingProperty); }
            private set { this.SetValue(CommunicationButton.MaybeWillComingProperty, value); }
        }

        #region MaybeWillComingAt (DateTimeOffset 依存関係プロパティ)

        /// <summary>
        /// 遅刻を連絡するときの時刻を指定・取得します。
        /// </summary>
        public static readonly DependencyProperty MaybeWillComingAtProperty
            = DependencyProperty.Register(nameof(MaybeWillComingAt), typeof(DateTimeOffset), typeof(CommunicationButton), new PropertyMetadata(default(DateTimeOffset), OnMaybeWillComingAtPropertyChanged));

        /// <summary>
        /// Forwards to the instance method on every change of the time, with no check for an equal
        /// value.
        /// </summary>
        private static void OnMaybeWillComingAtPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as CommunicationButton)?.OnMaybeWillComingAtChanged();
        }

        /// <summary>
        /// 遅刻を連絡するときの時刻を指定・取得します。
        /// </summary>
        public DateTimeOffset MaybeWillComingAt
        {
            get { return (DateTimeOffset)this.GetValue(CommunicationButton.MaybeWillComingAtProperty); }
            set { this.SetValue(CommunicationButton.MaybeWillComingAtProperty, value); }
        }

        #endregion MaybeWillComingAt (DateTimeOffset 依存関係プロパティ)
        
        public static readonly DependencyProperty WillComingSoonProperty =
            DependencyProperty.Register(nameof(WillComingSoon), typeof(bool), typeof(CommunicationButton), new PropertyMetadata(false));

        public bool WillComingSoon
        {
            get { return (bool)this.GetValue(CommunicationButton.WillComingSoonProperty); }
            set { this.SetValue(CommunicationButton.WillComingSoonProperty, value); }
        }

        public static readonly DependencyProperty IsVisibleProgressProperty =
            DependencyProperty.Register(nameof(IsVisibleProgress), typeof(bool), typeof(CommunicationButton), new PropertyMetadata(false));

        public bool IsVisibleProgress
        {
            get { return (bool)this.GetValue(CommunicationButton.IsVisibleProgressProperty); }
            set { this.SetValue(CommunicationButton.IsVisibleProgressProperty, value); }
        }

        /// <summary>
        /// Stored as given, with no clamping to a range.
        /// </summary>
        public static readonly DependencyProperty ProgressPercentageProperty =
            DependencyProperty.Register(nameof(ProgressPercentage), typeof(double), typeof(CommunicationButton), new PropertyMetadata(0.0));

        public double ProgressPercentage
        {
            get { return (double)this.GetValue(CommunicationButton.ProgressPercentageProperty); }
            set { this.SetValue(CommunicationButton.ProgressPercentageProperty, value); }
        }
        
        public static readonly DependencyProperty HasQueuedItemProperty =
            DependencyProperty.Register(nameof(HasQueuedItem), typeof(bool), typeof(CommunicationButton), new PropertyMetadata(false));

        public bool HasQueuedItem
        {
            get { return (bool)this.GetValue(CommunicationButton.HasQueuedItemProperty); }
            set { this.SetValue(CommunicationButton.HasQueuedItemProperty, value); }
        }

        public static readonly DependencyProperty QueuedCountProperty =
            DependencyProperty.Register(nameof(QueuedCount), typeof(int), typeof(CommunicationButton), new PropertyMetadata(0));

        public int QueuedCount
        {
            get { return (int)this.GetValue(CommunicationButton.QueuedCountProperty); }
            set { this.SetValue(CommunicationButton.QueuedCountProperty, value); }
        }


        public static readonly DependencyProperty UnreadCountProperty =
            DependencyProperty.Register(nameof(UnreadCount), typeof(int), typeof(CommunicationButton), new PropertyMetadata(0));

        public int UnreadCount
        {
            get { return (int)this.GetValue(CommunicationButton.UnreadCountProperty); }
            set { this.SetValue(CommunicationButton.UnreadCountProperty, value); }
        }

        public static readonly DependencyProperty UnreadCountBackgroundProperty =
            DependencyProperty.Register(nameof(UnreadCountBackground), typeof(Brush), typeof(CommunicationButton), new PropertyMetadata(null));

        public Brush UnreadCountBackground
        {
            get { return (Brush)this.GetValue(CommunicationButton.UnreadCountBackgroundProperty); }
            set { this.SetValue(CommunicationButton.UnreadCountBackgroundProperty, value); }
        }

        public static readonly DependencyProperty ShowCheckmarkOnAllSubmittedProperty =
            DependencyProperty.Register(nameof(ShowCheckmarkOnAllSubmitted), typeof(bool), typeof(CommunicationButton), new PropertyMetadata(false));

        public bool ShowCheckmarkOnAllSubmitted
        {
            get { return (bool)this.GetValue(CommunicationButton.ShowCheckmarkOnAllSubmittedProperty); }
            set { this.SetValue(CommunicationButton.ShowCheckmarkOnAllSubmittedProperty, value); }
        }


        /// <summary>
        /// Visible by default, so the badge shows unless this is set to something else.
        /// </summary>
        public static readonly DependencyProperty UnreadCountBadgeVisibilityProperty =
            DependencyProperty.Register(nameof(UnreadCountBadgeVisibility), typeof(Visibility), typeof(CommunicationButton), new PropertyMetadata(Visibility.Visible));

        public Visibility UnreadCountBadgeVisibility
        {
            get { return (Visibility)this.GetValue(CommunicationButton.UnreadCountBadgeVisibilityProperty); }
            set { this.SetValue(CommunicationButton.UnreadCountBadgeVisibilityProperty, value); }
        }

        /// <summary>
        /// Links this control to its default style, which is looked up by this type, so the
        /// template parts and visual states come from that style.
        /// </summary>
        public CommunicationButton()
        {
            this.DefaultStyleKey = typeof(CommunicationButton);
        }

        /// <summary>
        /// The template's "ContentPresenter" element, or null if the template has no
        /// FrameworkElement with that name. It is refreshed every time a template is applied.
        /// </summary>
        public FrameworkElement HitTestElement
        {
            get;
            private set;
        }

        protected override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            this.HitTestElement = this.GetTemplateChild("ContentPresenter") as FrameworkElement;
        }
        private DispatcherTimer _dispatcherTimer;

        /// <summary>
        /// MaybeWillComing is true from now until MaybeWillComingAt; the timer clears it when that
        /// time passes.
        /// </summary>
        private void OnMaybeWillComingAtChanged()
        {
            _dispatcherTimer?.Stop();
            var remaining = this.MaybeWillComingAt - DateTimeOffset.Now;
            this.MaybeWillComing = remaining > TimeSpan.Zero;
            if (!this.MaybeWillComing)
            {
                return;
            }
            if (_dispatcherTimer == null)
            {
                _dispatcherTimer = new DispatcherTimer();
                _dispatcherTimer.Tick += (sender, e) =>
                {
                    _dispatcherTimer.Stop();
                    this.MaybeWillComing = false;
                };
            }
            _dispatcherTimer.Interval = remaining;
            _dispatcherTimer.Start();
        }
    }
}
