/*
 * Sets the attached element's Style to TrueStyle or FalseStyle according to Condition, once on
 * attach and again whenever any of the three dependency properties changes. All three share one
 * change callback that reads the current values of all three, so the choice is always recomputed
 * from the full state rather than from the single changed value.
 */
using Microsoft.Xaml.Interactivity;
using Windows.UI.Xaml;
using Microsoft.Xaml.Interactions.Core;

namespace QuataTix.UI.Behaviors
{
    /// <summary>
    /// ビヘイビアサンプル
    /// </summary>
    public sealed class SelectStyleBehavior : Behavior<FrameworkElement>
    {
        /// <summary>
        /// TrueStyleとFalseStyleを切り替えるフラグ。
        /// </summary>
        public bool Condition
        {
            get { return (bool)GetValue(ConditionProperty); }
            set { SetValue(ConditionProperty, value); }
        }

        /// <summary>
        /// ConditionがtrueのときのStyle
        /// </summary>
        public Style TrueStyle
        {
            get { return (Style)GetValue(TrueStyleProperty); }
            set { SetValue(TrueStyleProperty, value); }
        }

        /// <summary>
        /// ConditionがfalseのときのStyle
        /// </summary>
        public Style FalseStyle
        {
            get { return (Style)GetValue(FalseStyleProperty); }
            set { SetValue(FalseStyleProperty, value); }
        }

        #region Condition変更時の挙動（Behaviorインスタンスに変更が入った時のみ動く）

        /// <summary>
        /// Registered with a default of false, so a behavior whose Condition is never set selects
        /// FalseStyle.
        /// </summary>
        public static readonly DependencyProperty ConditionProperty =
            DependencyProperty.Register(nameof(Condition), typeof(bool), typeof(SelectStyleBehavior)
                , new PropertyMetadata(default(bool), OnPropertyChanged));

        public static readonly DependencyProperty TrueStyleProperty =
            DependencyProperty.Register(nameof(TrueStyle), typeof(Style), typeof(SelectStyleBehavior)
                , new PropertyMetadata(default(Style), OnPropertyChanged));

        public static readonly DependencyProperty FalseStyleProperty =
            DependencyProperty.Register(nameof(FalseStyle), typeof(Style), typeof(SelectStyleBehavior)
                , new PropertyMetadata(default(Style), OnPropertyChanged));

        private static void OnPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs args)
        {
            // A change to null is ignored, so setting either style to null leaves the element's
            // current Style in place; Condition is a bool, so its new value is never null.
            if (args?.NewValue == null) return;
            var behavior = d as SelectStyleBehavior;
            var target = behavior?.AssociatedObject;
            // Before attachment there is no target to style, so nothing happens here and
            // OnAttached applies the style later.
            if (target == null) return;

            target.Style = behavior.Condition ? behavior.TrueStyle : behavior.FalseStyle;
        }

        #endregion

        protected override void OnAttached()
        {
            var target = AssociatedObject;
            if (target == null) return;

            // Covers values set before attachment, since the change callback had no target at that
            // time.
            target.Style = Condition ? TrueStyle : FalseStyle;
        }

        protected override void OnDetached()
        {

        }
    }
}
