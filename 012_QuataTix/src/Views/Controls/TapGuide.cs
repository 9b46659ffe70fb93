/*
 * Implements a templated tap-guide control whose text, image height and command are dependency
 * properties, and whose XAML element content sets Text through the ContentProperty attribute. The
 * constructor selects the default style for this type and opts the control into translation
 * manipulations. Every tap, double-tap and manipulation override calls the base method and then
 * marks the event handled, so these routed events stop at the guide instead of bubbling to its
 * parents.
 */
using System.Windows.Input;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Input;
using Windows.UI.Xaml.Markup;

namespace QuataTix.Views.Controls
{
    /// <summary>
    /// 操作ガイド
    /// </summary>
    [ContentProperty(Name = "Text")]
    public sealed class TapGuide : Control
    {
        /// <summary>
        /// ImageHeightPropertyのバッキングストア
        /// </summary>
        public static readonly DependencyProperty ImageHeightProperty =
            DependencyProperty.Register("ImageHeight", typeof(double), typeof(TapGuide), new PropertyMetadata(0d));

        /// <summary>
        /// TextPropertyのバッキングストア
        /// </summary>
        public static readonly DependencyProperty TextProperty =
            DependencyProperty.Register("Text", typeof(string), typeof(TapGuide), new PropertyMetadata(null));

        /// <summary>
        /// TapCommandPropertyのバッキングストア
        /// </summary>
        public static readonly DependencyProperty TapCommandProperty =
            DependencyProperty.Register("TapCommand", typeof(ICommand), typeof(TapGuide), new PropertyMetadata(null));

        /// <summary>
        /// 画像部の高さを設定、取得します。
        /// </summary>
        public double ImageHeight
        {
            // The default was registered as 0d, so this unboxing cast succeeds even before a value
            // is set; a boxed int default would throw InvalidCastException here.
            get { return (double)GetValue(ImageHeightProperty); }
            // SetValue stores through the dependency property system, which is what lets bindings
            // and styles observe the change.
            set { SetValue(ImageHeightProperty, value); }
        }

        /// <summary>
        /// 文章を設定、取得します。
        /// </summary>
        public string Text
        {
            // With the null default, this reference cast returns null until text is set, either as
            // an attribute or as element content.
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }

        /// <summary>
        /// タップ時に実行するコマンドを設定、取得します。
        /// </summary>
        public ICommand TapCommand
        {
            get { return (ICommand)GetValue(TapCommandProperty); }
            set { SetValue(TapCommandProperty, value); }
        }

        /// <summary>
        /// クラスの初期化を行います。
        /// </summary>
        public TapGuide()
        {
            // The framework uses this key to find the default style targeting TapGuide, which
            // supplies the control's template.
            DefaultStyleKey = typeof(TapGuide);

            // マニピュレーション操作を無効化
            ManipulationMode
                = ManipulationModes.TranslateX
                | ManipulationModes.TranslateY
                | ManipulationModes.TranslateRailsX
                | ManipulationModes.TranslateRailsY
                | ManipulationModes.TranslateInertia;
        }

        /// <summary>
        /// ダブルタップ時の処理を処理します。
        /// </summary>
        /// <param name="e">イベントパラメータ</param>
        protected override void OnDoubleTapped(DoubleTappedRoutedEventArgs e)
        {
            base.OnDoubleTapped(e);
            // Setting Handled after the base call keeps the base handling but stops the double-tap
            // from bubbling up to ancestor elements.
            e.Handled = true;
        }

        /// <summary>
        /// シングルタップ時の処理を処理します。
        /// </summary>
        /// <param name="e">イベントパラメータ</param>
        protected override void OnTapped(TappedRoutedEventArgs e)
        {
            base.OnTapped(e);
            // The same applies to single taps: containers above the guide do not receive this
            // Tapped event.
            e.Handled = true;
        }

        /// <summary>
        /// マニレプレーション設定時の処理を行います。
        /// </summary>
        /// <param name="e">イベントパラメータ</param>
        protected override void OnManipulationStarting(ManipulationStartingRoutedEventArgs e)
        {
            base.OnManipulationStarting(e);
            // Manipulation events are handled at each stage, from starting through completed, so a
            // drag that begins on the guide is not passed on to parents as their manipulation.
            e.Handled = true;
        }

        /// <summary>
        /// マニビュレーション開始時の処理を行います。
        /// </summary>
        /// <param name="e">イベントパラメータ</param>
        protected override void OnManipulationStarted(ManipulationStartedRoutedEventArgs e)
        {
            base.OnManipulationStarted(e);
            e.Handled = true;
        }

        /// <summary>
        /// 慣性有効化時の処理を行います。
        /// </summary>
        /// <param name="e">イベントパラメータ</param>
        protected override void OnManipulationInertiaStarting(ManipulationInertiaStartingRoutedEventArgs e)
        {
            base.OnManipulationInertiaStarting(e);
            e.Handled = true;
        }

        /// <summary>
        /// マニビュレーションデルタ時の処理を行います。
        /// </summary>
        /// <param name="e">イベントパラメータ</param>
        protected override void OnManipulationDelta(ManipulationDeltaRoutedEventArgs e)
        {
            base.OnManipulationDelta(e);
            e.Handled = true;
        }

        /// <summary>
        /// マニビュレーション完了時の処理を行います。
        /// </summary>
        /// <param name="e">イベントパラメータ</param>
        protected override void OnManipulationCompleted(ManipulationCompletedRoutedEventArgs e)
        {
            base.OnManipulationCompleted(e);
            // Completion is handled too, so ancestors see neither the start nor the end of a
            // manipulation on the guide.
            e.Handled = true;
        }
    }
}
