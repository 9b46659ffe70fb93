/*
 * Implements a templated tap-guide panel that only holds state: two visibility flags, guide text,
 * top and bottom padding, an active flag and a tap command, all as dependency properties. No
 * change callbacks are registered, so setting a property just stores the value, and anything that
 * reacts to it must bind to it.
 */
using System.Windows.Input;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;

namespace QuataTix.Views.Controls
{
    /// <summary>
    /// 操作ガイドパネル
    /// </summary>
    public sealed class TapGuidePanel : Control
    {
        /// <summary>
        /// IsVisibleSmallTapGuidePropertyのバッキングストア
        /// </summary>
        public static readonly DependencyProperty IsVisibleSmallTapGuideProperty =
            DependencyProperty.Register("IsVisibleSmallTapGuide", typeof(bool), typeof(TapGuidePanel), new PropertyMetadata(false));

        /// <summary>
        /// IsVisibleLargeTapGuidePropertyのバッキングストア
        /// </summary>
        public static readonly DependencyProperty IsVisibleLargeTapGuideProperty =
            DependencyProperty.Register("IsVisibleLargeTapGuide", typeof(bool), typeof(TapGuidePanel), new PropertyMetadata(false));

        /// <summary>
        /// TapGuideTextPropertyのバッキングストア
        /// </summary>
        public static readonly DependencyProperty TapGuideTextProperty =
            DependencyProperty.Register("TapGuideText", typeof(string), typeof(TapGuidePanel), new PropertyMetadata(null));

        /// <summary>
        /// TopPaddingPropertyのバッキングストア
        /// </summary>
        public static readonly DependencyProperty TopPaddingProperty =
            DependencyProperty.Register("TopPadding", typeof(double), typeof(TapGuidePanel), new PropertyMetadata(0d));

        /// <summary>
        /// BottomPaddingPropertyのバッキングストア
        /// </summary>
        public static readonly DependencyProperty BottomPaddingProperty =
            DependencyProperty.Register("BottomPadding", typeof(double), typeof(TapGuidePanel), new PropertyMetadata(0d));

        /// <summary>
        /// IsActivePropertyのバッキングストア
        /// </summary>
        public static readonly DependencyProperty IsActiveProperty =
            DependencyProperty.Register("IsActive", typeof(bool), typeof(TapGuidePanel), new PropertyMetadata(false));

        /// <summary>
        /// TapCommandPropertyのバッキングストア
        /// </summary>
        public static readonly DependencyProperty TapCommandProperty =
            DependencyProperty.Register("TapCommand", typeof(ICommand), typeof(TapGuidePanel), new PropertyMetadata(null));

        /// <summary>
        /// 操作ガイドの小サイズを表示しているか設定、取得します。
        /// </summary>
        public bool IsVisibleSmallTapGuide
        {
            // The bool properties register false as their default, so these casts return false
            // until a value is set or bound.
            get { return (bool)GetValue(IsVisibleSmallTapGuideProperty); }
            // The small and large flags are separate properties; nothing here keeps them mutually
            // exclusive, so both can be true at once.
            set { SetValue(IsVisibleSmallTapGuideProperty, value); }
        }

        /// <summary>
        /// 操作ガイドの大サイズを表示しているか設定、取得します。
        /// </summary>
        public bool IsVisibleLargeTapGuide
        {
            get { return (bool)GetValue(IsVisibleLargeTapGuideProperty); }
            set { SetValue(IsVisibleLargeTapGuideProperty, value); }
        }

        /// <summary>
        /// 操作ガイド下に表示するテキストを設定、取得します。
        /// </summary>
        public string TapGuideText
        {
            // Null until assigned; this class supplies no fallback text.
            get { return (string)GetValue(TapGuideTextProperty); }
            set { SetValue(TapGuideTextProperty, value); }
        }

        /// <summary>
        /// 上側のパディングを設定、取得します。
        /// </summary>
        public double TopPadding
        {
            // Padding defaults are registered as 0d so the double unboxing casts succeed when
            // nothing has been set; both paddings are plain doubles with no range check, so
            // negative values are stored as given.
            get { return (double)GetValue(TopPaddingProperty); }
            set { SetValue(TopPaddingProperty, value); }
        }

        /// <summary>
        /// 下側のパディングを設定、取得します。
        /// </summary>
        public double BottomPadding
        {
            get { return (double)GetValue(BottomPaddingProperty); }
            set { SetValue(BottomPaddingProperty, value); }
        }

        /// <summary>
        /// 有効状態を設定、取得します。
        /// </summary>
        public bool IsActive
        {
            // IsActive is independent of the two visibility flags; setting it changes neither of
            // them.
            get { return (bool)GetValue(IsActiveProperty); }
            set { SetValue(IsActiveProperty, value); }
        }

        /// <summary>
        /// Tapコマンド
        /// </summary>
        public ICommand TapCommand
        {
            // Defaults to null; reading it before a binding supplies a command yields null, so
            // callers must check before calling Execute.
            get { return (ICommand)GetValue(TapCommandProperty); }
            set { SetValue(TapCommandProperty, value); }
        }

        /// <summary>
        /// クラスの初期化を行います。
        /// </summary>
        public TapGuidePanel()
        {
            // Without this key the control would not pick up the default style for TapGuidePanel
            // and would have no template to display its properties.
            DefaultStyleKey = typeof(TapGuidePanel);
        }
    }
}
