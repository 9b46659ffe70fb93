/*
 * Swaps the attached element's Style between HighlightStyle and NormalStyle depending on whether
 * PropertyErrors holds any messages. All four dependency properties share one change callback,
 * which recomputes the style from the current values of all of them. OnAttached and OnDetached do
 * nothing, so a style is applied only when a property changes while AssociatedObject is set.
 */
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xaml.Interactivity;
using Windows.UI.Xaml;


namespace QuataTix.UI.Behaviors
{
	public sealed class HighlightFormFieldOnErrors : Behavior<FrameworkElement>
	{
		/// <summary>
		/// The value is read as ICollection&lt;string&gt;; a value of any other type counts as
		/// having no errors.
		/// </summary>
		public static readonly DependencyProperty PropertyErrorsProperty = DependencyProperty.RegisterAttached("PropertyErrors",
			typeof(object), typeof(HighlightFormFieldOnErrors),
			new PropertyMetadata(null, OnPropertyChanged));

		public static readonly DependencyProperty HighlightStyleProperty = DependencyProperty.Register("HighlightStyle",
			typeof(Style), typeof(HighlightFormFieldOnErrors),
			new PropertyMetadata(null, OnPropertyChanged));

		public static readonly DependencyProperty NormalStyleProperty = DependencyProperty.Register("NormalStyle",
			typeof(Style), typeof(HighlightFormFieldOnErrors),
			new PropertyMetadata(null, OnPropertyChanged));

		public static readonly DependencyProperty IsEnabledProperty = DependencyProperty.Register("IsEnabled",
			typeof(bool), typeof(HighlightFormFieldOnErrors),
			new PropertyMetadata(false, OnPropertyChanged));

		public object PropertyErrors
		{
			get { return GetValue(PropertyErrorsProperty); }
			set { SetValue(PropertyErrorsProperty, value); }
		}

		public Style HighlightStyle
		{
			get { return (Style) GetValue(HighlightStyleProperty); }
			set { SetValue(HighlightStyleProperty, value); }
		}

		public Style NormalStyle
		{
			get { return (Style) GetValue(NormalStyleProperty); }
			set { SetValue(NormalStyleProperty, value); }
		}

		public bool IsEnabled
		{
			get { return (bool) GetValue(IsEnabledProperty); }
			set { SetValue(IsEnabledProperty, value); }
		}

		/// <summary>
		/// A value set before attachment finds AssociatedObject null and returns early, so it takes
		/// effect only on a later change.
		/// </summary>
		private static void OnPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs args)
		{
			// A change to null returns here and leaves the current style in place, so setting
			// PropertyErrors to null does not switch back to NormalStyle.
			if (args?.NewValue == null)
				return;
			var behavior = d as HighlightFormFieldOnErrors;
			var obj = behavior?.AssociatedObject;
			if (obj == null)
				return;

			if (behavior.IsEnabled)
			{
				var errors = behavior.PropertyErrors as ICollection<string>;
				// For example, an empty list selects NormalStyle and a list holding one message
				// selects HighlightStyle.
				var err = errors != null && errors.Any();
				obj.Style = err ? behavior.HighlightStyle : behavior.NormalStyle;
			}
			else
			{
				// While disabled, errors are ignored and NormalStyle always applies.
				obj.Style = behavior.NormalStyle;
			}
		}

		protected override void OnAttached()
		{
		}

		protected override void OnDetached()
		{
		}
	}
}
