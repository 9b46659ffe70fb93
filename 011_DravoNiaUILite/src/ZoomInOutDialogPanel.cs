/*
 * Shows and hides a dialog's content through a ZoomInOutPanel template part, driven by the object
 * assigned to ContentSource. When that object implements both IDialogSource and
 * IZoomInOutDialogSource, the panel assigns its show, hide and abort handlers to the source's
 * DialogEvent. Show builds a ContentControl, stored in ContentRoot, whose data context, template
 * and layout values are bound to this panel, then sets IsVisibleContent on the transition panel.
 * Hide and abort clear IsVisibleContent and await _hiddenEvent, which follows the transition
 * panel's VisibleState, before taking ContentRoot apart. Show requests have no effect until the
 * template has been applied, and input events reaching the panel are marked handled.
 */
using System;
using System.Threading.Tasks;
using Windows.Foundation;
using Windows.Foundation.Collections;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Data;
using Windows.UI.Xaml.Markup;
using Windows.UI.Xaml.Media;
using DravoNia.Foundation;

namespace DravoNia.UI.Lite
{
    /// <summary>
    /// ダイアログをズームしながら表示するパネルです。
    /// </summary>
    [ContentProperty(Name = "ContentTemplate")]
    public sealed class ZoomInOutDialogPanel : Control
    {
        #region フィールド

        /// <summary>
        /// The bound data source. It is non-null only when the object also implements
        /// IZoomInOutDialogSource, which is why the handlers can cast it without checking.
        /// </summary>
        IDialogSource _source;
        /// <summary>
        /// Template part found in OnApplyTemplate; it stays null until then, and every handler
        /// checks for that first.
        /// </summary>
        ZoomInOutPanel _transitionPanel;
        /// <summary>
        /// Set while the transition panel reports Hidden and reset in every other state; the hide
        /// and abort paths await it.
        /// </summary>
        readonly AsyncManualResetEvent _hiddenEvent;

        #region DependencyProperty

        /// <summary>
        /// ContentSource に対するバック エンド ストレージとして使用する
        /// 依存関係プロパティ。
        /// </summary>
        public static readonly DependencyProperty ContentSourceProperty =
            DependencyProperty.Register("ContentSource", typeof(object), typeof(ZoomInOutDialogPanel), new PropertyMetadata(null, OnContentSourcePropertyChanged));

        /// <summary>
        /// ContentRoot に対するバック エンド ストレージとして使用する
        /// 依存関係プロパティ。
        /// </summary>
        public static readonly DependencyProperty ContentRootProperty =
            DependencyProperty.Register("ContentRoot", typeof(FrameworkElement), typeof(ZoomInOutDialogPanel), new PropertyMetadata(null));

        /// <summary>
        /// ContentTemplate に対するバック エンド ストレージとして使用する
        /// 依存関係プロパティ。
        /// </summary>
        public static readonly DependencyProperty ContentTemplateProperty =
            DependencyProperty.Register("ContentTemplate", typeof(DataTemplate), typeof(ZoomInOutDialogPanel), new PropertyMetadata(null));

        /// <summary>
        /// ContentTemplateSelector に対するバック エンド ストレージとして使用する
        /// 依存関係プロパティ。
        /// </summary>
        public static readonly DependencyProperty ContentTemplateSelectorProperty =
            DependencyProperty.Register("ContentTemplateSelector", typeof(DataTemplateSelector), typeof(ZoomInOutDialogPanel), new PropertyMetadata(null));

        #endregion

        #endregion

        #region プロパティ

        /// <summary>
        /// ダイアログ内容のデータ ソースを取得、設定します。
        /// </summary>
        public object ContentSource
        {
            // Setting a new value runs OnContentSourcePropertyChanged, which unbinds the old
            // source and binds the new one.
            get { return this.GetValue(ContentSourceProperty); }
            set { this.SetValue(ContentSourceProperty, value); }
        }

        /// <summary>
        /// ダイアログ内容のルート要素を取得、設定します。
        /// </summary>
        public FrameworkElement ContentRoot
        {
            // Filled by PrepareContentRoot on show and reset to null by RemoveContentRoot, so it
            // is null whenever no dialog content is prepared.
            get { return (FrameworkElement)this.GetValue(ContentRootProperty); }
            set { this.SetValue(ContentRootProperty, value); }
        }

        /// <summary>
        /// ダイアログ内容のテンプレートを取得、設定します。
        /// </summary>
        public DataTemplate ContentTemplate
        {
            // This is the ContentProperty, so child content written in XAML becomes the template
            // that the generated ContentControl binds to.
            get { return (DataTemplate)this.GetValue(ContentTemplateProperty); }
            set { this.SetValue(ContentTemplateProperty, value); }
        }

        /// <summary>
        /// ダイアログ内容のテンプレートのセレクターを取得、設定します。
        /// </summary>
        public DataTemplateSelector ContentTemplateSelector
        {
            get { return (DataTemplateSelector)this.GetValue(ContentTemplateSelectorProperty); }
            set { this.SetValue(ContentTemplateSelectorProperty, value); }
        }

        #endregion

        #region コンストラクター

        /// <summary>
        /// <see cref="ZoomInOutDialogPanel"/> クラスの新しいインスタンスを初期化します。
        /// </summary>
        public ZoomInOutDialogPanel()
        {
            // The default style, which has to supply the TransitionPanel part, is looked up by
            // this type key.
            this.DefaultStyleKey = typeof(ZoomInOutDialogPanel);
            _hiddenEvent = new AsyncManualResetEvent();
        }

        #endregion

        #region メソッド

        /// <summary>
        /// ContentSource プロパティの値が変更された際に呼び出されるコールバック メソッドです。
        /// </summary>
        /// <param name="d">依存関係プロパティが変更された依存関係オブジェクト。</param>
        /// <param name="e">プロパティが変更されたというイベントデータ。</param>
        static void OnContentSourcePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // The static callback only forwards to the instance method; a sender of another type
            // is ignored.
            ZoomInOutDialogPanel panel = d as ZoomInOutDialogPanel;
            if (panel == null)
            {
                return;
            }
            panel.OnContentSourceChanged(e);
        }

        /// <summary>
        /// <see cref="ContentSourceProperty"/> の値が変更された際に呼び出されるコールバック メソッドです。
        /// </summary>
        /// <param name="e">プロパティ変更イベントのイベント データ。</param>
        void OnContentSourceChanged(DependencyPropertyChangedEventArgs e)
        {
            // When the new value is already the bound source, the handlers stay in place and a
            // dialog that is showing is not aborted by a rebind.
            if (object.ReferenceEquals(e.NewValue, _source))
            {
                return;
            }
            this.UnbindViewModel();
            this.BindViewModel(e.NewValue);
        }

        /// <summary>
        /// データ バインドを関連付けます。
        /// </summary>
        /// <param name="o">関連付けるデータ ソース。</param>
        void BindViewModel(object o)
        {
            IDialogSource source = o as IDialogSource;
            // Both interfaces are required. Otherwise the method returns with _source still null,
            // because UnbindViewModel has just cleared it, and the panel ignores the object.
            if (source == null || !(o is IZoomInOutDialogSource))
            {
                return;
            }
            _source = source;

            // The handlers are assigned rather than added, so they replace whatever the
            // DialogEvent held before.
            if (_source.DialogEvent != null)
            {
                _source.DialogEvent.ShowDialogRequest = new ShowDialogRequestHandler(this.OnShowDialog);
                _source.DialogEvent.HideDialogRequestAsync = new HideDialogRequestAsyncHandler(this.OnHideDialogAsync);
                _source.DialogEvent.AbortDialogRequest = new AbortDialogRequestHandler(this.OnAbortDialog);

                // A source that is already showing when it is bound gets shown at once. If the
                // template is not applied yet, OnShowDialog returns without effect.
                if (_source.DialogEvent.IsShowing)
                {
                    this.OnShowDialog();
                }
            }
        }

        /// <summary>
        /// データ バインドを解除します。
        /// </summary>
        void UnbindViewModel()
        {
            if (_source == null)
            {
                return;
            }
            if (_source.DialogEvent != null)
            {
                _source.DialogEvent.ShowDialogRequest = null;
                _source.DialogEvent.HideDialogRequestAsync = null;
                _source.DialogEvent.AbortDialogRequest = null;
                // The old source's dialog is aborted after its handlers are detached.
                // OnAbortDialog is async void, so this method returns before the content is
                // removed.
                this.OnAbortDialog();
            }
            _source = null;
        }

        /// <summary>
        /// アプリケーション コードまたは内部プロセス (再テンプレート化を含むレイアウト パスなど) が ApplyTemplate を呼び出すときに呼び出されます。このメソッドをオーバーライドして、アプリケーション コードから
        /// OnApplyTemplate を呼び出すことが可能になるアプリケーションの再テンプレート化シナリオに対応したアプリケーション ロジックを追加します。
        /// </summary>
        protected override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // The template needs a ZoomInOutPanel named TransitionPanel. If the part is missing,
            // the null result fails at the next line; if it has another type, the cast throws.
            _transitionPanel = (ZoomInOutPanel)base.GetTemplateChild("TransitionPanel");
            _transitionPanel.VisibleStateChanged += _transitionPanel_VisibleStateChanged;
            // The reset event is brought in line with the panel's current state, because no
            // VisibleStateChanged may follow for a state that already holds.
            var state = _transitionPanel.VisibleState;
            switch (state)
            {
            case VisibleState.Hidden:
                _hiddenEvent.Set();
                break;
            default:
                _hiddenEvent.Reset();
                break;
            }
        }

        void _transitionPanel_VisibleStateChanged(object sender, EventArgs e)
        {
            if (_transitionPanel == null)
            {
                return;
            }
            VisibleState state = _transitionPanel.VisibleState;
            // The source is told true only for Shown; Hidden and any intermediate state are
            // reported as false.
            IZoomInOutDialogSource source = _source as IZoomInOutDialogSource;
            if (source != null && _transitionPanel != null)
            {
                source.NotifyVisibleState(state == VisibleState.Shown);
            }
            switch (state)
            {
            case VisibleState.Hidden:
                _hiddenEvent.Set();
                break;
            default:
                _hiddenEvent.Reset();
                break;
            }
        }

        /// <summary>
        /// ShowDialogRequest 通知対するハンドラーです。
        /// </summary>
        void OnShowDialog()
        {
            // A repeated show request while the content is already visible does nothing, so the
            // content root is not rebuilt.
            if (_transitionPanel == null || _transitionPanel.IsVisibleContent)
            {
                return;
            }
            // The content exists before IsVisibleContent becomes true, so the transition has
            // something to display.
            this.PrepareContentRoot();
            var source = (IZoomInOutDialogSource)_source;
            // This reports the state as it stands before the change; later states arrive through
            // _transitionPanel_VisibleStateChanged.
            source.NotifyVisibleState(_transitionPanel.VisibleState == VisibleState.Shown);
            // The size is read from the source on every show, hide and abort, so a change made
            // between calls takes effect.
            _transitionPanel.ContentSize = source.ContentSize;
            _transitionPanel.IsVisibleContent = true;
        }

        /// <summary>
        /// HideDialogRequestAsync 通知対するハンドラーデリゲートです。
        /// </summary>
        /// <returns>終了を表す Task オブジェクトを返します。</returns>
        async Task OnHideDialogAsync()
        {
            // When nothing is visible, the returned task completes at once without touching the
            // content.
            if (_transitionPanel != null && _transitionPanel.IsVisibleContent)
            {
                var source = (IZoomInOutDialogSource)_source;
                source.NotifyVisibleState(_transitionPanel.VisibleState == VisibleState.Shown);
                _transitionPanel.ContentSize = source.ContentSize;
                _transitionPanel.IsVisibleContent = false;
                // Completes once _transitionPanel_VisibleStateChanged sees Hidden and sets the
                // event.
                await _hiddenEvent.WaitAsync();
                // A show may arrive during the wait. Example: hide, then show before Hidden is
                // reached; IsVisibleContent is true again, so the content root is kept and reused
                // by PrepareContentRoot.
                if (!_transitionPanel.IsVisibleContent)
                    this.RemoveContentRoot();
            }
        }

        /// <summary>
        /// AbortDialogRequest 通知対するハンドラーデリゲートです。
        /// </summary>
        async void OnAbortDialog()
        {
            // Aborting something that is not visible does nothing.
            if (_transitionPanel == null || !_transitionPanel.IsVisibleContent)
            {
                return;
            }
            // Held true through the whole abort, wait included, and restored in finally even if
            // the wait or the removal throws.
            _transitionPanel.IsAnimationSuspended = true;
            try
            {
                var source = (IZoomInOutDialogSource)_source;
                source.NotifyVisibleState(_transitionPanel.VisibleState == VisibleState.Shown);
                _transitionPanel.ContentSize = source.ContentSize;
                _transitionPanel.IsVisibleContent = false;
                await _hiddenEvent.WaitAsync();
                // Unlike the hide path, there is no re-check of IsVisibleContent here, so the
                // content root is removed unconditionally.
                this.RemoveContentRoot();
            }
            finally
            {
                _transitionPanel.IsAnimationSuspended = false;
            }
        }

        /// <summary>
        /// ContentRoot から装飾情報を取り除きます。
        /// </summary>
        void RemoveContentRoot()
        {
            // Each value that PrepareContentRoot bound is cleared, so the detached ContentControl
            // no longer follows this panel or the source.
            if (this.ContentRoot != null)
            {
                var contentRoot = this.ContentRoot;
                DataContextHelper.UnbindCompletely(contentRoot);
                this.ContentRoot = null;
                // Detaching Loaded keeps a later load of the old element from calling
                // _source.OnLoaded.
                contentRoot.Loaded -= this.contentRoot_Loaded;
                contentRoot.SafeClearValue(ContentControl.ContentTemplateProperty);
                contentRoot.SafeClearValue(ContentControl.ContentTemplateSelectorProperty);
                contentRoot.SafeClearValue(ContentControl.PaddingProperty);
                contentRoot.SafeClearValue(ContentControl.HorizontalContentAlignmentProperty);
                contentRoot.SafeClearValue(ContentControl.VerticalContentAlignmentProperty);
                contentRoot.SafeClearValue(FrameworkElement.DataContextProperty);
            }
            if (_transitionPanel != null)
            {
                // The OriginRect binding to the source is dropped; PrepareContentRoot creates it
                // again on the next show.
                _transitionPanel.SafeClearValue(ZoomInOutPanel.OriginRectProperty);
            }
        }

        /// <summary>
        /// ContentRoot プロパティに値を設定して必要な初期設定をします。
        /// </summary>
        void PrepareContentRoot()
        {
            // An existing root is reused, as happens when a show interrupts a hide that is still
            // waiting.
            if (this.ContentRoot != null)
            {
                return;
            }

            // OriginRect follows the source's OriginRectProxy.Value for as long as the content is
            // prepared.
            _transitionPanel.SetBinding(ZoomInOutPanel.OriginRectProperty, new Binding {
                Source = _source,
                Path = new PropertyPath("OriginRectProxy.Value"),
            });

            // Stretched with no background, border or margin, so only the template's visuals are
            // drawn and the control fills its slot.
            var contentRoot = new ContentControl {
                HorizontalAlignment = HorizontalAlignment.Stretch,
                VerticalAlignment = VerticalAlignment.Stretch,
                Background = null,
                BorderBrush = null,
                BorderThickness = new Thickness(0d),
                Margin = new Thickness(0d),
            };
            // The template's bindings resolve against ContentSource, the same object as _source.
            contentRoot.SetBinding(FrameworkElement.DataContextProperty, new Binding {
                Source = this,
                Path = new PropertyPath("ContentSource"),
            });
            // Padding and both content alignments follow this panel's values, so setting them on
            // the panel reaches the dialog content.
            contentRoot.SetBinding(Control.PaddingProperty, new Binding {
                Source = this,
                Path = new PropertyPath("Padding"),
            });
            contentRoot.SetBinding(Control.HorizontalContentAlignmentProperty, new Binding {
                Source = this,
                Path = new PropertyPath("HorizontalContentAlignment"),
            });
            contentRoot.SetBinding(Control.VerticalContentAlignmentProperty, new Binding {
                Source = this,
                Path = new PropertyPath("VerticalContentAlignment"),
            });
            // The template and selector are bound rather than copied, so changing them on the
            // panel updates the shown content.
            contentRoot.SetBinding(ContentControl.ContentTemplateProperty, new Binding {
                Source = this,
                Path = new PropertyPath("ContentTemplate"),
            });
            contentRoot.SetBinding(ContentControl.ContentTemplateSelectorProperty, new Binding {
                Source = this,
                Path = new PropertyPath("ContentTemplateSelector"),
            });
            // Loaded is attached before ContentRoot is published, so the first load is not missed.
            contentRoot.Loaded += this.contentRoot_Loaded;
            this.ContentRoot = contentRoot;
        }

        /// <summary>
        /// ContentRoot プロパティの値の <see cref="FrameworkElement.Loaded"/> イベントによって呼び出されます。
        /// </summary>
        /// <param name="sender">イベント送信元。</param>
        /// <param name="e">イベント データ。</param>
        void contentRoot_Loaded(object sender, RoutedEventArgs e)
        {
            // After unbinding, _source is null and the load is not forwarded.
            if (_source != null)
            {
                _source.OnLoaded();
            }
        }

        #region オーバーライド メソッド

        /// <summary>
        /// イベント発生元のコントロールで <see cref="UIElement.DoubleTapped"/> イベントが認識されたときに呼び出されます。
        /// </summary>
        /// <param name="e">イベント データ。</param>
        protected override void OnDoubleTapped(Windows.UI.Xaml.Input.DoubleTappedRoutedEventArgs e)
        {
            base.OnDoubleTapped(e);
            // Marking the event handled stops it bubbling to ancestors, so input on the dialog
            // does not act on the page behind it; the overrides below do the same for each tap,
            // pointer and manipulation event.
            e.Handled = true;
        }

        /// <summary>
        /// イベント発生元のコントロールで <see cref="UIElement.Holding"/> イベントが認識されたときに呼び出されます。
        /// </summary>
        /// <param name="e">イベント データ。</param>
        protected override void OnHolding(Windows.UI.Xaml.Input.HoldingRoutedEventArgs e)
        {
            base.OnHolding(e);
            e.Handled = true;
        }

        /// <summary>
        /// イベント発生元のコントロールで <see cref="UIElement.Tapped"/> イベントが認識されたときに呼び出されます。
        /// </summary>
        /// <param name="e">イベント データ。</param>
        protected override void OnTapped(Windows.UI.Xaml.Input.TappedRoutedEventArgs e)
        {
            base.OnTapped(e);
            e.Handled = true;
        }

        /// <summary>
        /// <see cref="UIElement.PointerWheelChanged"/> イベントが認識されたときに呼び出されます。これは、現在オンになっているコントロール内部
        /// では特定デバイスのホイールが変更されます。
        /// </summary>
        /// <param name="e">イベント データ。</param>
        protected override void OnPointerWheelChanged(Windows.UI.Xaml.Input.PointerRoutedEventArgs e)
        {
            base.OnPointerWheelChanged(e);
            e.Handled = true;
        }

        /// <summary>
        /// <see cref="UIElement.PointerReleased"/> イベントが認識されたときに呼び出されます。
        /// </summary>
        /// <param name="e">イベント データ。</param>
        protected override void OnPointerReleased(Windows.UI.Xaml.Input.PointerRoutedEventArgs e)
        {
            base.OnPointerReleased(e);
            e.Handled = true;
        }

        /// <summary>
        /// <see cref="UIElement.PointerPressed"/> イベントが認識されたときに呼び出されます。
        /// </summary>
        /// <param name="e">イベント データ。</param>
        protected override void OnPointerPressed(Windows.UI.Xaml.Input.PointerRoutedEventArgs e)
        {
            base.OnPointerPressed(e);
            // Presses inside the dialog are kept from ancestors, the same as releases and moves.
            e.Handled = true;
        }

        /// <summary>
        /// <see cref="UIElement.PointerMoved"/> イベントが認識されたときに呼び出されます。
        /// </summary>
        /// <param name="e">イベント データ。</param>
        protected override void OnPointerMoved(Windows.UI.Xaml.Input.PointerRoutedEventArgs e)
        {
            base.OnPointerMoved(e);
            e.Handled = true;
        }

        /// <summary>
        /// <see cref="UIElement.PointerExited"/> イベントが認識されたときに呼び出されます。
        /// </summary>
        /// <param name="e">イベント データ。</param>
        protected override void OnPointerExited(Windows.UI.Xaml.Input.PointerRoutedEventArgs e)
        {
            base.OnPointerExited(e);
            e.Handled = true;
        }

        /// <summary>
        /// <see cref="UIElement.PointerEntered"/> イベントが認識されたときに呼び出されます。
        /// </summary>
        /// <param name="e">イベント データ。</param>
        protected override void OnPointerEntered(Windows.UI.Xaml.Input.PointerRoutedEventArgs e)
        {
            base.OnPointerEntered(e);
            e.Handled = true;
        }

        /// <summary>
        /// <see cref="UIElement.PointerCaptureLost"/> イベントが認識されたときに呼び出されます。
        /// </summary>
        /// <param name="e">イベント データ。</param>
        protected override void OnPointerCaptureLost(Windows.UI.Xaml.Input.PointerRoutedEventArgs e)
        {
            base.OnPointerCaptureLost(e);
            e.Handled = true;
        }

        /// <summary>
        /// <see cref="UIElement.PointerCanceled"/> イベントが認識されたときに呼び出されます。
        /// </summary>
        /// <param name="e">イベント データ。</param>
        protected override void OnPointerCanceled(Windows.UI.Xaml.Input.PointerRoutedEventArgs e)
        {
            base.OnPointerCanceled(e);
            e.Handled = true;
        }

        /// <summary>
        /// <see cref="UIElement.ManipulationStarting"/> イベントが認識されたときに呼び出されます。
        /// </summary>
        /// <param name="e">イベント データ。</param>
        protected override void OnManipulationStarting(Windows.UI.Xaml.Input.ManipulationStartingRoutedEventArgs e)
        {
            base.OnManipulationStarting(e);
            // Manipulations are stopped from their start, so ancestors do not receive them.
            e.Handled = true;
        }

        /// <summary>
        /// <see cref="UIElement.ManipulationStarted"/> イベントが認識されたときに呼び出されます。
        /// </summary>
        /// <param name="e">イベント データ。</param>
        protected override void OnManipulationStarted(Windows.UI.Xaml.Input.ManipulationStartedRoutedEventArgs e)
        {
            base.OnManipulationStarted(e);
            e.Handled = true;
        }

        /// <summary>
        /// <see cref="UIElement.ManipulationInertiaStarting"/> イベントが認識されたときに呼び出されます。
        /// </summary>
        /// <param name="e">イベント データ。</param>
        protected override void OnManipulationInertiaStarting(Windows.UI.Xaml.Input.ManipulationInertiaStartingRoutedEventArgs e)
        {
            base.OnManipulationInertiaStarting(e);
            e.Handled = true;
        }

        /// <summary>
        /// <see cref="UIElement.ManipulationDelta"/> イベントが認識されたときに呼び出されます。
        /// </summary>
        /// <param name="e">イベント データ。</param>
        protected override void OnManipulationDelta(Windows.UI.Xaml.Input.ManipulationDeltaRoutedEventArgs e)
        {
            base.OnManipulationDelta(e);
            e.Handled = true;
        }

        /// <summary>
        /// <see cref="UIElement.ManipulationCompleted"/> イベントが認識されたときに呼び出されます。
        /// </summary>
        /// <param name="e">イベント データ。</param>
        protected override void OnManipulationCompleted(Windows.UI.Xaml.Input.ManipulationCompletedRoutedEventArgs e)
        {
            base.OnManipulationCompleted(e);
            // The last manipulation stage is handled too, closing the set of input events kept
            // inside the panel.
            e.Handled = true;
        }

        #endregion

        #endregion
    }
}
