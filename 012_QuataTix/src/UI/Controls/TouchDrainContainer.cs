/*
 * Marks every Tapped event as handled after base handling, so taps inside the content stop
 * bubbling to ancestors.
 */
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Input;


namespace QuataTix.UI.Controls
{
	public sealed class TouchDrainContainer : ContentControl
	{
		public TouchDrainContainer()
		{
			DefaultStyleKey = typeof(TouchDrainContainer);
		}

		protected override void OnTapped(TappedRoutedEventArgs e)
		{
			base.OnTapped(e);
			e.Handled = true;
		}
	}
}
