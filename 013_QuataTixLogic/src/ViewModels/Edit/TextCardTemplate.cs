/*
 * Holds a foreground and a background brush as dependency properties, so both take part in the
 * XAML property system, such as binding and styling; the CLR properties only wrap GetValue and
 * SetValue.
 */
using Windows.UI.Xaml;
using Windows.UI.Xaml.Media;

namespace QuataTix.Logic.ViewModels.Edit
{
	public sealed class TextCardTemplate : DependencyObject
	{
		public SolidColorBrush Foreground
		{
			get
			{
				return (SolidColorBrush)base.GetValue(TextCardTemplate.ForegroundProperty);
			}
			set
			{
				base.SetValue(TextCardTemplate.ForegroundProperty, value);
			}
		}

		public SolidColorBrush Background
		{
			get
			{
				return (SolidColorBrush)base.GetValue(TextCardTemplate.BackgroundProperty);
			}
			set
			{
				base.SetValue(TextCardTemplate.BackgroundProperty, value);
			}
		}

		/// <summary>
		/// Both properties default to null, so the getters return null until a brush is assigned.
		/// </summary>
		public static readonly DependencyProperty ForegroundProperty = DependencyProperty.Register("Foreground", typeof(SolidColorBrush), typeof(TextCardTemplate), new PropertyMetadata(null));

		public static readonly DependencyProperty BackgroundProperty = DependencyProperty.Register("Background", typeof(SolidColorBrush), typeof(TextCardTemplate), new PropertyMetadata(null));
	}
}
