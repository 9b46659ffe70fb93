/*
 * Swaps a FrameworkElement's Style between two styles, based on a bool. Condition, TrueStyle and
 * FalseStyle are dependency properties that share one change callback. Each change re-applies the
 * choice to the attached element, but only while the behavior is attached.
 */
using Windows.System;
using Windows.UI.Xaml;


namespace DravoNia.UI.Behaviors
{
    /// <summary>
    /// This behavior is selectively choosing which Style of the AssociatedObject will be applied
    /// </summary>
    /// <example>
    /// This example applies a disabled style to a button
    /// <code><![CDATA[
    /// <Button Content="Test">
    ///     <interactivity:Interaction.Behaviors>
    ///         <Behaviors:StyleSelector 
    ///                 Condition="{Binding IsEnabled, Mode=OneWay}"
    ///                 TrueStyle="{StaticResource MainButton}"
    ///                 FalseStyle="{StaticResource DisabledMainButton}"
    ///          />
    ///     </interactivity:Interaction.Behaviors>
    /// </Button>
    /// ]]></code>
    /// </example>
    public sealed class StyleSelector : Microsoft.Xaml.Interactivity.Behavior<FrameworkElement>
    {
        #region Dependency Properties

        /// <summary>
        /// Defaults to false, so FalseStyle is the one picked until Condition becomes true. The
        /// callback runs only when the value really changes, so setting false first does nothing.
        /// </summary>
        public static readonly DependencyProperty ConditionProperty =
            DependencyProperty.Register(
                "Condition",
                typeof (bool),
                typeof (StyleSelector),
                new PropertyMetadata(false, OnPropertyChanged)
            );

        public bool Condition
        {
            set { this.SetValue(ConditionProperty, value); }
            get { return (bool) this.GetValue(ConditionProperty); }
        }

        /// <summary>
        /// Null by default. Setting a style back to null is ignored by OnPropertyChanged, so the
        /// element keeps whatever style it last got.
        /// </summary>
        public static readonly DependencyProperty TrueStyleProperty =
            DependencyProperty.Register(
                "TrueStyle",
                typeof (Style),
                typeof (StyleSelector),
                new PropertyMetadata(null, OnPropertyChanged)
            );

        public Style TrueStyle
        {
            set { this.SetValue(TrueStyleProperty, value); }
            get { return (Style) this.GetValue(TrueStyleProperty); }
        }

        public static readonly DependencyProperty FalseStyleProperty =
            DependencyProperty.Register(
                "FalseStyle",
                typeof (Style),
                typeof (StyleSelector),
                new PropertyMetadata(null, OnPropertyChanged)
            );

        public Style FalseStyle
        {
            set { this.SetValue(FalseStyleProperty, value); }
            get { return (Style) this.GetValue(FalseStyleProperty); }
        }

        /// <summary>
        /// All three properties use this callback, so any change re-evaluates the whole choice
        /// rather than looking at which property changed.
        /// </summary>
        private static void OnPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs args)
        {
            // Condition is a boxed bool and never null, so this check only filters out null
            // styles.
            if (args?.NewValue == null)
                return;

            var behavior = d as StyleSelector;

            if (behavior == null)
                return;

            var associatedObject = behavior.AssociatedObject;

            // Before attach there is no element, so changes made before then set nothing.
            if (associatedObject == null)
                return;

            // Example: Condition true with TrueStyle set gives TrueStyle. Setting TrueStyle while
            // Condition is false and FalseStyle is null sets the element's Style to null.
            associatedObject.Style = behavior.Condition ? behavior.TrueStyle : behavior.FalseStyle;
        }

        #endregion Dependency Properties

        #region Public Methods

        /// <summary>
        /// Left empty, so attaching applies no style by itself.
        /// </summary>
        protected override void OnAttached()
        {
        }

        protected override void OnDetached()
        {
        }

        #endregion Public Methods
    }
}
