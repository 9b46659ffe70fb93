/*
 * Runs TapCommand, with a null parameter, on a tap, a double tap or the first movement of a drag.
 * The event is marked handled only when the command actually ran. When TapCommand is null or
 * CanExecute returns false, the events are left unhandled for parent elements.
 */
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Input;
using System.Windows.Input;

namespace DravoNia.UI.Lite
{
    /// <summary>
    /// 単純な境界と背景を持つパネルです。
    /// タップしたばあい、<see cref="TapCommand"/> プロパティに設定されているコマンドが実行されます。
    /// </summary>
    public sealed class TapPanel : Control
    {
        /// <summary>
        /// <see cref="TapCommandProperty"/> の依存関係プロパティを識別します。
        /// </summary>
        public static readonly DependencyProperty TapCommandProperty = DependencyProperty.Register(
            "TapCommand", typeof (ICommand), typeof (TapPanel), new PropertyMetadata(null));

        /// <summary>
        /// 実行するコマンドを取得または設定します。
        /// </summary>
        public ICommand TapCommand
        {
            get { return (ICommand) GetValue(TapCommandProperty); }
            set { SetValue(TapCommandProperty, value); }
        }

        /// <summary>
        /// <see cref="TapPanel"/> クラスのインスタンスを生成します。
        /// </summary>
        public TapPanel()
        {
            DefaultStyleKey = typeof (TapPanel);

            // Enabling X and Y translation makes the control receive manipulation events, which is
            // what lets a drag run the command.
            ManipulationMode = ManipulationModes.TranslateX | ManipulationModes.TranslateY;
        }

        bool TryRunCommand()
        {
            if (TapCommand != null && TapCommand.CanExecute(null))
            {
                TapCommand.Execute(null);
                return true;
            }

            return false;
        }

        protected override void OnTapped(TappedRoutedEventArgs e)
        {
            base.OnTapped(e);

            if (TryRunCommand())
            {
                e.Handled = true;
            }
        }

        /// <summary>
        /// Tapped is also raised for the first tap of a double tap, so a double tap can run the
        /// command twice.
        /// </summary>
        protected override void OnDoubleTapped(DoubleTappedRoutedEventArgs e)
        {
            base.OnDoubleTapped(e);

            if (TryRunCommand())
            {
                e.Handled = true;
            }
        }

        protected override void OnManipulationDelta(ManipulationDeltaRoutedEventArgs e)
        {
            base.OnManipulationDelta(e);

            // Complete ends the manipulation after the first delta, so one drag runs the command
            // once rather than on every delta.
            if (TryRunCommand())
            {
                e.Handled = true;
                e.Complete();
            }
        }
    }
}
